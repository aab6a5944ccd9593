/*
 * Shows one background tile as a textured quad whose texture follows the renderer's visibility.
 * Initialize stores the location id and file name, adds the mesh components, and builds the
 * material and mesh. When the tile becomes visible, a low-resolution texture is loaded at once and
 * an SD or HD texture is requested asynchronously to replace it. When it becomes invisible, the
 * pending request is cancelled and both textures are unloaded.
 */
using UnityEngine;

[ExecuteInEditMode]
public class BackgroundTile : MonoBehaviour
{
    private const string PATH_HD = "/HD/";
    private const string PATH_SD = "/SD/";
    private const string PATH_LD = "/LD/";
    public const int TEXTURE_BORDER_SIZE = 4;
    public const int TILE_TEXTURE_SIZE = 512;
    /// <summary>
    /// 504 is 512 minus 4 texels on each of two sides; BackgroundManager also spaces tiles 504
    /// units apart.
    /// </summary>
    public const int TILE_SIZE = 504;
	/// <summary>
	/// With the constants above, U = 4/512 = 0.0078125 and V = 0.9921875.
	/// </summary>
	public const float U = TEXTURE_BORDER_SIZE/(float)TILE_TEXTURE_SIZE;
	public const float V = 1f-U;

	public int m_TileIndex;

	[SerializeField]
	private string m_texturePath;
	private int m_LocationId;

	private Renderer m_CachedRenderer;
	private Material m_CachedMaterial;

	private Texture m_LowresTexture;
	private Texture m_HiresTexture;
    private string m_LoadTextureRequestId;

	void Start()
	{
		// If Initialize has not run on this instance, the material is made here; CreateMaterial
		// also looks up the renderer that the check below reads.
		if (m_CachedMaterial == null)
		{
			CreateMaterial();
		}
		// Let's check visibility because OnBecameVisible calls only before Start.
		if (m_CachedRenderer.isVisible == false)
		{
			// Let's clear memory, if tile is not visible.
			Resources.UnloadAsset(m_CachedMaterial.mainTexture);
			// Cleared so the material no longer points at the unloaded texture.
			m_CachedMaterial.mainTexture = null;
		}
    }

	void OnDestroy()
	{
		Drameren.Tools.Destroy(m_CachedMaterial);
	}

	private void CreateMaterial()
	{
		Material material = new Material(Shader.Find("Unlit/Texture"));
		material.color = Color.white;
		// DontSave keeps this runtime material out of saved scenes, which matters because the
		// component also runs in edit mode.
		material.hideFlags = HideFlags.DontSave;

		if (m_CachedRenderer == null)
		{
			m_CachedRenderer = GetComponent<Renderer>();
		}
		m_CachedRenderer.material = material;
		m_CachedMaterial = material;
	}

	private void LoadTexture()
	{
		// Shows the low-resolution texture at once while the full one loads; this call also
		// unloads any textures held before.
		LoadLowresTexture();

        // An earlier request that is still pending is cancelled, so the field only tracks the
        // newest one.
        if (m_LoadTextureRequestId != null)
        {
            DynamicContentProvider.CancelLoadAsync(m_LoadTextureRequestId, true);
            m_LoadTextureRequestId = null;
        }

		// Only SD quality uses the SD folder; every other quality uses HD. For location 3 and path
		// 05_02, the SD request is Textures/Background/Location_3/SD/05_02.
		if (Quality.Current == Quality.QualityType.SD)
		{
			m_LoadTextureRequestId = DynamicContentProvider.LoadAsync("Textures/Background/Location_" + m_LocationId.ToString() + PATH_SD + m_texturePath, FullSizeTextureLoadedCallback);
		}
		else
		{
			m_LoadTextureRequestId = DynamicContentProvider.LoadAsync("Textures/Background/Location_" + m_LocationId.ToString() + PATH_HD + m_texturePath, FullSizeTextureLoadedCallback);
		}
	}

	private void FullSizeTextureLoadedCallback(Object texture)
    {
        // The request has finished, so OnBecameInvisible has nothing left to cancel.
        m_LoadTextureRequestId = null;
        // A null result keeps the low-resolution texture on screen.
        if (texture != null)
		{
			UnloadTexture();

			if (m_CachedMaterial == null)
			{
				CreateMaterial();
			}
			m_HiresTexture = texture as Texture2D;
			m_CachedMaterial.mainTexture = m_HiresTexture;
		}
	}

	private void LoadLowresTexture()
	{
		UnloadTexture();

		m_LowresTexture = DynamicContentProvider.Load("Textures/Background/Location_" + m_LocationId.ToString() + PATH_LD + m_texturePath) as Texture2D;

		if (m_CachedMaterial == null)
		{
			CreateMaterial();
		}
		m_CachedMaterial.mainTexture = m_LowresTexture;
	}

	private void UnloadTexture()
	{
		if (m_LowresTexture != null)
		{
			Resources.UnloadAsset(m_LowresTexture);
			m_LowresTexture = null;
		}
		
		if (m_HiresTexture != null)
		{
			Resources.UnloadAsset(m_HiresTexture);
			m_HiresTexture = null;
		}

		if (m_CachedMaterial == null)
		{
			CreateMaterial();
		}
		m_CachedMaterial.mainTexture = null;
	}

	public void Initialize(int locationId, string texturePath)
	{
		m_texturePath = texturePath;
		m_LocationId = locationId;

		if (GetComponent<MeshFilter>() == null)
		{
			gameObject.AddComponent<MeshFilter>();
		}

		if (GetComponent<MeshRenderer>() == null)
		{
			// When a MeshRenderer already exists, the field stays unset here and CreateMaterial
			// finds it.
			m_CachedRenderer = gameObject.AddComponent<MeshRenderer>();
		}

		CreateMaterial();
		RecreateMesh();
	}

	private void RecreateMesh()
	{
		Mesh m_BackgroundMesh = new Mesh();
		
		Vector3[] vertices = new Vector3[4];
		
		Vector2[] uv  = new Vector2[4];
		
		int[] triangles =  new int[6];

		// The quad spans x from -4 to 504 and y from 0 to -508, so it is 508 units on each side.
		var leftPosition = -BackgroundTile.TEXTURE_BORDER_SIZE;
		var rightPosition = BackgroundTile.TILE_SIZE;
		var topPosition = 0;
		var bottomPosition = -BackgroundTile.TILE_SIZE - BackgroundTile.TEXTURE_BORDER_SIZE;

		vertices[0] = new Vector3(leftPosition, topPosition, 0);
		vertices[1] = new Vector3(rightPosition, topPosition, 0);
		vertices[2] = new Vector3(leftPosition, bottomPosition, 0);
		vertices[3] = new Vector3(rightPosition, bottomPosition, 0);

		// UV
		const float borderPercentage = 1f / BackgroundTile.TILE_TEXTURE_SIZE;
		const float startUV = 0;
		// endUV = 1 - 4/512 = 0.9921875, so the quad samples 508 of the 512 texels, one texel per
		// unit.
		const float endUV = 1f - borderPercentage * 4f;

		uv[0] = new Vector2(startUV, endUV);
		uv[1] = new Vector2(endUV, endUV);
		uv[2] = new Vector2(startUV, startUV);
		uv[3] = new Vector2(endUV, startUV);

		// Triangles
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 2;
		triangles[4] = 1;
		triangles[5] = 3;
		
		m_BackgroundMesh.vertices = vertices;
		m_BackgroundMesh.uv = uv;
		m_BackgroundMesh.triangles = triangles;

		if (GetComponent<MeshFilter>() == null)
		{
			gameObject.AddComponent<MeshFilter>();
		}
		GetComponent<MeshFilter>().mesh = m_BackgroundMesh;
	}

    private void OnBecameVisible()
	{
        LoadTexture();
    }

    private void OnBecameInvisible()
	{
        if (m_LoadTextureRequestId != null)
        {
            DynamicContentProvider.CancelLoadAsync(m_LoadTextureRequestId, true);
            m_LoadTextureRequestId = null;
        }
        UnloadTexture();
    }
}
