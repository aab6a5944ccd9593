/*
 * Draws a named texture on one quad whose size comes from TextureScale and whose local origin sits
 * at the chosen anchor point. Setting Anchor or TextureScale rebuilds the quad and then reapplies
 * the texture. Setting TextureName or Shader only reapplies texture and material, and setting
 * m_TextureColor repaints the vertex colours and the material tint. Awake creates the mesh that
 * the later steps write into. Textures are borrowed from ImageManager by name and given back when
 * replaced or on destroy, and the object deactivates itself whenever no texture was obtained.
 */
using UnityEngine;
using System;
using DG.Tweening;

/// <summary>
/// Texture with anchor
/// replacement for UITexture with support for texture anchor
/// </summary>

[ExecuteInEditMode]
[RequireComponent (typeof(MeshFilter))]
[RequireComponent (typeof(MeshRenderer))]
public class UITexturePlus : MonoBehaviour {
	
	public enum AnchorPos {
		LeftTop,
		LeftBottom,
		LeftCenter,
		RightTop,
		RightBottom,
		RightCenter,
		CenterTop,
		CenterBottom,
		CenterCenter
	};
	public AnchorPos m_anchorPos = AnchorPos.CenterCenter;
	public Vector2 m_textureScale = Vector2.zero;
	public Shader m_Shader;
	
	private Mesh mesh;
	private Vector3[] meshVertices;
	private Color32[] meshColors;
	private Vector2[] meshUvs;
	private int[] meshIndices;
	
	public string m_TextureName;
	private Texture m_Texture;
	private Material m_Material;

	private Color TextureColor = Color.white;
	
	public Color m_TextureColor {
		get { 
			return TextureColor;
		}
		set {
			TextureColor = value;
			UpdateColor();
		}
	}

	public Shader Shader {
		get {
			return m_Shader;
		}
		set {
			m_Shader = value;
			UpdateTexture();
		}
	}

	public AnchorPos Anchor {
		get {
			return m_anchorPos;
		}
		set {
			m_anchorPos = value;
			CreateMesh();
			UpdateTexture();	
		}
	}
	
	public Vector2 TextureScale {
		get {
			return m_textureScale;
		}
		
		set {
			m_textureScale = value;
			CreateMesh();
			UpdateTexture();	
		}
	}

	/// <summary>
	/// Writes the colour into both the vertex colours and the material tint. It does nothing until
	/// Awake has made the mesh and CreateMesh has filled meshColors.
	/// </summary>
	private void UpdateColor() {
		if (meshColors == null || mesh == null)
		{
			return;
		}
		for (int i = 0; i < meshColors.Length; i++) meshColors[i] = TextureColor;
		mesh.colors32 = meshColors;

		if (m_Material != null)
			m_Material.color = TextureColor;
	}

	// Use this for initialization
	void Awake() {
		// DontSave keeps this runtime mesh out of the saved scene, and OnDestroy destroys it
		// explicitly.
		mesh = new Mesh();
		mesh.hideFlags = HideFlags.DontSave ;
		GetComponent<MeshFilter>().mesh = mesh;
		CreateMesh();
		UpdateTexture();
	}

	void CreateMesh()
	{
		meshVertices = new Vector3[4];
		meshUvs = new Vector2[4];
		meshIndices = new int[6];
		meshColors = new Color32[4];
		
		if (mesh != null)
			mesh.Clear();
		
		// x and y are the offsets from the anchor to the quad's top-left corner, and that corner
		// is placed at (-x, y), so the anchor lands on the local origin. Example: CenterCenter
		// with scale (100, 60) gives x=50 and y=30, so the quad spans -50..50 and -30..30. The int
		// casts truncate, so width 101 spans -50..51.
		int x = 0;
		int y = 0;
		switch(m_anchorPos)
		{	
		case AnchorPos.CenterCenter:
			x = (int)(m_textureScale.x/2);
			y = (int)(m_textureScale.y/2);
			break;
		case AnchorPos.CenterBottom:
			x = (int)(m_textureScale.x/2);
			y = (int)(m_textureScale.y);
			break;
		case AnchorPos.CenterTop:
			x = (int)(m_textureScale.x/2);
			y = (int)0;
			break;
		case AnchorPos.RightBottom:
			x = (int)m_textureScale.x;
			y = (int)m_textureScale.y;
			break;
		case AnchorPos.RightCenter:
			x = (int)m_textureScale.x;
			y = (int)(m_textureScale.y/2);
			break;
		case AnchorPos.RightTop:
			x = (int)m_textureScale.x;
			y = (int)0;
			break;
		case AnchorPos.LeftBottom:
			x = (int)0;
			y = (int)m_textureScale.y;
			break;
		case AnchorPos.LeftTop:
			x = (int)0;
			y = (int)0;
			break;
		case AnchorPos.LeftCenter:
			x = (int)0;
			y = (int)(m_textureScale.y/2);
			break;
		}
		
		// Vertices run top-left, top-right, bottom-left, bottom-right, matching the UVs below and
		// the triangles 0-1-2 and 2-1-3.
		meshVertices[0] = new Vector3(-x, y, 0);
		meshVertices[1] = new Vector3(m_textureScale.x-x, y, 0);
		meshVertices[2] = new Vector3(-x, y-m_textureScale.y, 0);
		meshVertices[3] = new Vector3(m_textureScale.x-x, y-m_textureScale.y, 0);
		

		meshUvs[0] = new Vector2(0f, 1f);
		meshUvs[1] = new Vector2(1f, 1f);
		meshUvs[2] = new Vector2(0f, 0f);
		meshUvs[3] = new Vector2(1f, 0f);
		
		meshColors[0] = TextureColor; 
		meshColors[1] = TextureColor;
		meshColors[2] = TextureColor;
		meshColors[3] = TextureColor;
		
		meshIndices[0] = 0;
		meshIndices[1] = 1;
		meshIndices[2] = 2;
		meshIndices[3] = 2;
		meshIndices[4] = 1;
		meshIndices[5] = 3;
        // When a setter runs before Awake there is no mesh yet, and only the arrays are filled.
        // Awake calls CreateMesh again once the mesh exists.
        if (mesh != null)
        {
            mesh.vertices = meshVertices;
            mesh.triangles = meshIndices;
            mesh.uv = meshUvs;
            mesh.colors32 = meshColors;
        }
    }
	
	void UpdateTexture()
	{
		// A material is built only when none exists or the shader changed. A null shader falls
		// back to the one looked up by name.
		if (m_Material == null || m_Material.shader != m_Shader)
		{
			if (m_Shader == null)
			{
				m_Shader = Shader.Find("Custom/TransparentColor");
			}
			m_Material = new Material (m_Shader);
			m_Material.hideFlags = HideFlags.DontSave ;
			GetComponent<Renderer>().material = m_Material;
		}
		
		// Release old texture
		if (m_Texture != null)
		{
			ImageManager.Instance.ReleaseDynTexture(m_Texture);
			m_Texture = null;
		}
		
		if (!String.IsNullOrEmpty(m_TextureName))
		{
			// If the lookup fails, mainTexture keeps its old value, but the object is deactivated
			// below.
			m_Texture = ImageManager.Instance.GetDynTexture(m_TextureName);
			
			if (m_Texture != null)
				m_Material.mainTexture = m_Texture;
		}
		else
		{
			m_Material.mainTexture = null;
		}
		
		m_Material.color = TextureColor;

		// An empty name also leaves m_Texture null, so the object is hidden in that case too.
		gameObject.SetActive(m_Texture != null);
	}

	/// <summary>
	/// Texture name
	/// </summary>
	public string TextureName {
		get {
			return m_TextureName;
		}
		set {
			m_TextureName = value;
			UpdateTexture();	
		}
	}

	/// <summary>
	/// Releases the texture
	/// </summary>
	void OnDestroy()
	{
		ReleaseTexture();
		Drameren.Tools.Destroy(mesh);
		Drameren.Tools.Destroy(m_Material);
	}
		
	public void ReleaseTexture()
	{
		// When ImageManager reports it did not release the texture, the texture is unloaded as an
		// asset instead. The name is cleared too, so a later UpdateTexture leaves the object
		// hidden unless a new name is set.
		if (m_Texture != null && !ImageManager.Instance.ReleaseDynTexture(m_Texture))
			Resources.UnloadAsset(m_Texture);
		m_Texture = null;
		m_TextureName = string.Empty;
	}
}
