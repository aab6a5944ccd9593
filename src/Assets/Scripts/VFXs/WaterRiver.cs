/*
 * Builds a river strip mesh from the ordered m_points list, one quad for each consecutive pair of
 * points. Each point sets the strip's half-width through m_size and the direction across the
 * stream through m_angle. The second UV channel carries flow direction times speed, and Update
 * scrolls the material's _Offset with time. AddSegment and RemoveLastSegment edit the m_segments
 * list and then call Rebuild.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
[RequireComponent (typeof(MeshFilter))]
public class WaterRiver : MonoBehaviour
{
	protected Mesh mesh;
	private Vector3[] meshVertices;
	private Color32[] meshColors;
	private Vector2[] meshUvs;
	private Vector2[] meshUvs2;
	private int[] m_indices;
	private Material m_Material;

	public List<RiverSegment> m_segments = new List<RiverSegment>();
	public List<RiverPoint> m_points = new List<RiverPoint>();

	void Awake()
	{
		mesh = new Mesh();
		mesh.hideFlags = HideFlags.DontSave ;
		if (GetComponent<MeshFilter>() == null)
			gameObject.AddComponent<MeshFilter>();
		GetComponent<MeshFilter>().mesh = mesh;
		// Because this is sharedMaterial, the _Offset set in Update applies to every renderer that
		// shares the material.
		m_Material = GetComponent<Renderer>().sharedMaterial;
		Rebuild();
	}

	void OnDestroy()
	{
		Drameren.Tools.Destroy(mesh);
	}

	/// <summary>
	/// The first segment gets a fixed 50-unit upward start. Each later segment starts at the
	/// previous end and continues 50 units in the previous direction, so (50,0)-&gt;(50,50) is
	/// followed by (50,50)-&gt;(50,100).
	/// </summary>
	public RiverSegment AddSegment()
	{
		RiverSegment seg = new RiverSegment();
		if (m_segments.Count == 0)
		{
			seg.m_firstPoint = new Vector3(50, 0, 0);
			seg.m_secondPoint = new Vector3(50, 50, 0);
		}
		else
		{
			RiverSegment prev_seg = m_segments[m_segments.Count - 1];
			seg.m_firstPoint = prev_seg.m_secondPoint;
			Vector3 dir = (prev_seg.m_secondPoint - prev_seg.m_firstPoint).normalized;
			seg.m_secondPoint = seg.m_firstPoint + dir * 50.0f;
		}
		m_segments.Add(seg);

		Rebuild();

		return seg;
	}
	public void RemoveLastSegment()
	{
		if (m_segments.Count > 0)
		{
			m_segments.RemoveAt(m_segments.Count - 1);
			Rebuild();
		}
	}

	public void Rebuild()
	{
		// Fewer than two points form no quad, so the mesh is emptied.
		if (m_points.Count < 2)
		{
			mesh.Clear();
			return;
		}

		// Each pair of points uses four vertices and six indices, so 5 points give 4 quads, 16
		// vertices and 24 indices.
		meshVertices = new Vector3[(m_points.Count - 1) * 4];
		meshColors = new Color32[(m_points.Count - 1) * 4];
		meshUvs = new Vector2[(m_points.Count - 1) * 4];
		meshUvs2 = new Vector2[(m_points.Count - 1) * 4];
		m_indices = new int[(m_points.Count - 1) * 6];

		for (int i = 0; i < m_points.Count - 1; i++)
		{
			RiverPoint first = m_points[i];
			RiverPoint second = m_points[i + 1];

			Vector3 firstPos = first.m_position;
			Vector3 secondPos = second.m_position;

			Vector3 dir = (secondPos - firstPos).normalized;

			Quaternion q = Quaternion.Euler(0, 0, first.m_angle);
			Quaternion q2 = Quaternion.Euler(0, 0, second.m_angle);

			// This across-stream direction comes from the point's angle alone and does not depend
			// on the flow direction. At angle 0 the width lies along x.
			Vector3 rotdir = q * Vector3.right;
			Vector3 rotdir2 = q2 * Vector3.right;

			// Corners run first+side, second+side, second-side, first-side, so each point's full
			// width is twice m_size.
			meshVertices[i * 4 + 0] = firstPos + (rotdir * first.m_size);
			meshVertices[i * 4 + 1] = secondPos + (rotdir2 * second.m_size);
			meshVertices[i * 4 + 2] = secondPos - (rotdir2 * second.m_size);
			meshVertices[i * 4 + 3] = firstPos - (rotdir * first.m_size);

			// The edge at the first point is half transparent and the edge at the second point is
			// opaque.
			meshColors[i * 4 + 0] = new Color(1f, 1f, 1f, 0.5f); ;
			meshColors[i * 4 + 1] = Color.white;
			meshColors[i * 4 + 2] = Color.white;
			meshColors[i * 4 + 3] = new Color(1f, 1f, 1f, 0.5f);

			// uv is scaled with 1/512 for quads seem to be 1024 pixles in texture
			// as quad is about 30 unites it shold be scaled accordingly

			float firstScale = first.m_size * 1.0f / 512.0f*2.0f;
			float secondScale = second.m_size * 1.0f / 512.0f * 2.0f;

			// U runs from 0 up to size*2/512 across the strip, and V grows with segment
			// length/512, starting again at 0 for every quad. Example: size 10 gives U 0.039, and
			// a 256-unit segment gives V 0.5.
			float weight = (secondPos - firstPos).magnitude * 1.0f / 512.0f;

			meshUvs[i * 4 + 0] = new Vector2(firstScale, 0.0f);
			meshUvs[i * 4 + 1] = new Vector2(secondScale, weight);
			meshUvs[i * 4 + 2] = new Vector2(0, weight);
			meshUvs[i * 4 + 3] = new Vector2(0, 0);

			// All four vertices take the first point's speed, so the speed changes in steps at
			// each point rather than blending.
			meshUvs2[i * 4 + 0] = dir * first.m_speed;
			meshUvs2[i * 4 + 1] = dir * first.m_speed;
			meshUvs2[i * 4 + 2] = dir * first.m_speed;
			meshUvs2[i * 4 + 3] = dir * first.m_speed;

			// Triangles 0-1-2 and 2-3-0 cover the quad.
			m_indices[i * 6 + 0] = i * 4 + 0;
			m_indices[i * 6 + 1] = i * 4 + 1;
			m_indices[i * 6 + 2] = i * 4 + 2;
			m_indices[i * 6 + 3] = i * 4 + 2;
			m_indices[i * 6 + 4] = i * 4 + 3;
			m_indices[i * 6 + 5] = i * 4 + 0;
		}

		// Recreates the mesh when none exists yet.
		if (mesh == null)
		{
			mesh = new Mesh();
			mesh.hideFlags = HideFlags.DontSave ;
			GetComponent<MeshFilter>().mesh = mesh;
		}

		mesh.Clear();
		mesh.vertices = meshVertices;
		mesh.colors32 = meshColors;
		mesh.uv = meshUvs;
		mesh.uv2 = meshUvs2;
		mesh.triangles = m_indices;
	}

	void Update()
	{
		if (m_Material != null)
		{
			// The offset grows by 0.025 per second and wraps at 100, which is every 4000 seconds.
			m_Material.SetFloat("_Offset", (Time.time * 0.025f) % 100.0f);
		}
	}
}

[Serializable]
public class RiverSegment
{
	public Vector3 m_firstPoint;
	public Vector3 m_secondPoint;

	public float m_firstBorder;
	public float m_secondBorder;

	public float m_firstScale = 10.0f;
	public float m_secondScale = 20.0f;

	public float m_speed = 1.0f;
}

/// <summary>
/// One control point of the strip: position, across-stream angle in degrees about z, half-width and
/// flow speed.
/// </summary>
[Serializable]
public class RiverPoint
{
	public Vector3 m_position;
	public float m_angle = 0;

	public float m_size = 10.0f;
	public float m_speed = 1.0f;
}
