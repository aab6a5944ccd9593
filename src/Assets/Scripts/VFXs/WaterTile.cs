/*
 * Builds a single trapezoid quad whose top edge lies on the local x axis and which extends
 * m_Dimmension.y units below it. The top width is scaled by m_ScaleX.x and the bottom width by
 * m_ScaleX.y. The second UV channel carries m_Direction on every vertex. Awake builds the mesh
 * once, and setting m_rebuild makes the next Update rebuild it and clear the flag.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class WaterTile : MonoBehaviour
{
	protected Mesh mesh;
	public bool m_rebuild = false;
	public Vector2 m_Dimmension = new Vector2(128, 128);
	public Vector2 m_Direction = new Vector2(1, 1);
	public Vector2 m_ScaleX = new Vector2(1, 1);

	void Awake()
	{
		mesh = new Mesh();
		mesh.hideFlags = HideFlags.DontSave ;
		if (GetComponent<MeshFilter>() == null)
			gameObject.AddComponent<MeshFilter>();
		GetComponent<MeshFilter>().mesh = mesh;
		Build();
	}

	void OnDestroy()
	{
		Drameren.Tools.Destroy(mesh);
	}

	void Build()
	{
		Vector3[] VETICES = new Vector3[4];
		Color32[] COLOR = new Color32[4];
		Vector2[] TEXCORD = new Vector2[4];
		Vector2[] TEXCORD2 = new Vector2[4];

		// Example: dimension (128,128) with scale (1, 0.5) gives a top edge from -64 to 64 at y=0
		// and a bottom edge from -32 to 32 at y=-128.
		VETICES[0] = new Vector3(-m_Dimmension.x / 2.0f * m_ScaleX.x, 0, 0);
		VETICES[1] = new Vector3(-m_Dimmension.x / 2.0f * m_ScaleX.y, -m_Dimmension.y, 0);
		VETICES[2] = new Vector3(m_Dimmension.x / 2.0f * m_ScaleX.y, -m_Dimmension.y, 0);
		VETICES[3] = new Vector3(m_Dimmension.x / 2.0f * m_ScaleX.x, 0, 0);

		TEXCORD[0] = new Vector2(0, 1);
		TEXCORD[1] = new Vector2(0, 0);
		TEXCORD[2] = new Vector2(1, 0);
		TEXCORD[3] = new Vector2(1, 1);

		TEXCORD2[0] = m_Direction;
		TEXCORD2[1] = m_Direction;
		TEXCORD2[2] = m_Direction;
		TEXCORD2[3] = m_Direction;

		// Corners run top-left, bottom-left, bottom-right, top-right, and the two triangles are
		// 0-1-2 and 2-3-0.
		int[] INDICES = { 0, 1, 2, 2, 3, 0 };

		if (mesh == null)
		{
			mesh = new Mesh();
			mesh.hideFlags = HideFlags.DontSave ;
			GetComponent<MeshFilter>().mesh = mesh;
		}

		mesh.Clear();
		mesh.vertices = VETICES;
		mesh.colors32 = COLOR;
		mesh.uv = TEXCORD;
		mesh.uv2 = TEXCORD2;
		mesh.triangles = INDICES;
	}

	void Update()
	{
		if (m_rebuild)
		{
			Build();
			m_rebuild = false;
		}
	}
}
