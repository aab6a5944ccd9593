/*
 * Renders a single textured quad through a MeshRenderer, building both the mesh and a lazily
 * created material in code and fetching the texture by numeric id from ImageManager. Awake creates
 * the mesh, runs Build to lay out the four vertices around the chosen pivot, then binds the
 * current texture to the material. Setting TextureId, or enabling the component with a nonzero id,
 * calls UpdateTexture. UpdateTexture either keeps the outgoing texture in a per-id cache or hands
 * it back to ImageManager, then requests the new one. Disabling releases the current and all
 * cached textures, and destruction force-releases the current one.
 */
using System.Collections.Generic;
using UnityEngine;


[RequireComponent (typeof (MeshRenderer))]
[RequireComponent (typeof (MeshFilter))]
[ExecuteInEditMode]
public class UIBaseImagePlus : MonoBehaviour
{
    private Mesh mesh;
    private Vector3[] meshVertices;
    private Color32[] meshColors;
    private Vector2[] meshUvs;
    private int[] meshIndices;
    private Material m_material;
    [SerializeField] private bool m_CacheTextures;

    [SerializeField] private UISpritePlus.Pivot m_pivot;
    [SerializeField, HideInInspector] private Shader m_Shader;
    private Texture m_Texture;
    /// <summary>
    /// Textures kept alive while m_CacheTextures is set, keyed by texture id; created on first use
    /// and emptied by ReleaseCachedTextures.
    /// </summary>
    private Dictionary<int, Texture> m_CachedTextures;
    [SerializeField] private int m_TextureId;
    [SerializeField] private TextureType m_TextureType = TextureType._64;

    [SerializeField] private Color m_color = Color.white;
    
    private void Awake()
    {
        mesh = new Mesh();
        // DontSave keeps the mesh built at runtime out of the saved scene, which matters because
        // the component also runs in edit mode.
        mesh.hideFlags = HideFlags.DontSave;
        GetComponent<MeshFilter>().mesh = mesh;
        Build();
        // Reading material here creates it on first access and assigns it to the renderer.
        material.mainTexture = m_Texture;
        // A color with all four channels at zero is treated as unset and replaced by white, so the
        // quad does not start as fully transparent black.
        if(0f == m_color.a && 0f == m_color.r && 0f == m_color.g && 0f == m_color.b)
        {
            m_color = Color.white;
            UpdateColors();
        }
    }


    void Build() {
        // meshIndices is null before the first Build, so the first call always allocates; later
        // calls from the pivot setter reuse the existing four-element arrays.
        if (meshVertices == null || meshVertices.Length != 4 || meshIndices == null) {
            meshVertices = new Vector3[4];
            meshColors = new Color32[4];
            meshUvs = new Vector2[4];
        }
        mesh.Clear();

        // The base quad is a 1x1 square with the origin at its top-left: vertex 0 top-right, 1
        // bottom-right, 2 bottom-left, 3 top-left, extending right and down.
        meshVertices [0] = new Vector3 (1, 0);
        meshVertices [1] = new Vector3 (1, -1);
        meshVertices [2] = new Vector3 (0, -1);
        meshVertices [3] = new Vector3 (0, 0);
        var pivot = m_pivot;
        // The shifts move the pivot point onto the origin; for Center, x loses 0.5 and y gains
        // 0.5, giving corners (0.5,0.5), (0.5,-0.5), (-0.5,-0.5), (-0.5,0.5).
        if (pivot == UISpritePlus.Pivot.BottomRight ||
          pivot == UISpritePlus.Pivot.Right ||
          pivot == UISpritePlus.Pivot.TopRight) {
            meshVertices [0].x--;
            meshVertices [1].x--;
            meshVertices [2].x--;
            meshVertices [3].x--;
        }
        else if (pivot == UISpritePlus.Pivot.Top ||
          pivot == UISpritePlus.Pivot.Center ||
          pivot == UISpritePlus.Pivot.Bottom) {
            meshVertices [0].x -= .5f;
            meshVertices [1].x -= .5f;
            meshVertices [2].x -= .5f;
            meshVertices [3].x -= .5f;
        }
        // The vertical shift is independent of the horizontal one: bottom pivots raise the quad a
        // full unit, middle-row pivots half a unit, top pivots not at all.
        if (pivot == UISpritePlus.Pivot.BottomRight ||
          pivot == UISpritePlus.Pivot.Bottom ||
          pivot == UISpritePlus.Pivot.BottomLeft) {
            meshVertices [0].y++;
            meshVertices [1].y++;
            meshVertices [2].y++;
            meshVertices [3].y++;
        }
        else if (pivot == UISpritePlus.Pivot.Left ||
          pivot == UISpritePlus.Pivot.Center ||
          pivot == UISpritePlus.Pivot.Right) {
            meshVertices [0].y += .5f;
            meshVertices [1].y += .5f;
            meshVertices [2].y += .5f;
            meshVertices [3].y += .5f;
        }


        // Two triangles, 0-1-2 and 2-3-0, split the quad along the diagonal from vertex 0 to
        // vertex 2.
        meshIndices = new [] {0, 1, 2, 2, 3, 0};

        Vector2 uv_bottom_left = new Vector2 (0.0f, 0.0f);
        Vector2 uv_top_right = new Vector2 (1.0f, 1.0f);
        // UVs follow the vertex corners so the whole texture maps upright: the top-right vertex
        // gets (1,1) and the bottom-left gets (0,0).
        meshUvs [0] = uv_top_right;
        meshUvs [1] = new Vector2 (uv_top_right.x, uv_bottom_left.y);
        meshUvs [2] = uv_bottom_left;
        meshUvs [3] = new Vector2 (uv_bottom_left.x, uv_top_right.y);

        // Vertices go in before triangles so every index is in range when the triangles are
        // assigned to the just-cleared mesh.
        mesh.vertices = meshVertices;
        mesh.triangles = meshIndices;
        mesh.uv = meshUvs;

        // Colors come last because UpdateColors needs a color array the same length as the vertex
        // array.
        UpdateColors();
    }


    protected void UpdateColors ()
    {
        // Returns quietly before Awake has made the mesh or Build has allocated the arrays, so the
        // color setter can be called at any time.
        if (mesh == null || meshColors == null || meshColors.Length == 0) {
            return;
        }

        if(meshColors.Length != meshVertices.Length)
        {
            return;
        }
        
        for (int i = 0; i < meshColors.Length; i++) {
            // The same tint goes to all four vertices; Color converts implicitly to Color32, so
            // each channel becomes a 0-255 byte.
            meshColors [i]	= color;
        }

        mesh.colors32	= meshColors;
    }


    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="UIBaseImagePlus"/> cache textures.
    /// </summary>
    public bool CacheTextures {
        get {
            return m_CacheTextures;
        }
        // Turning caching off returns every cached texture to ImageManager; turning it on caches
        // nothing until the next UpdateTexture.
        set {
            if (m_CacheTextures != value) {
                if (m_CacheTextures) {
                    ReleaseCachedTextures();
                }
                m_CacheTextures = value;
            }
        }
    }

    /// <summary>
    /// Texture type.
    /// </summary>
    public TextureType TextureType {
        get {
            return m_TextureType;
        }
        set
        {
            m_TextureType = value;
        }
    }

    public Shader shader {
        get {
            // Resolves lazily, first from the material's shader, then from the Unlit/Texture
            // shader, and keeps the result so later reads skip the lookup.
            if (m_Shader == null) {
                if (m_material != null) {
                    m_Shader = m_material.shader;
                }
                if (m_Shader == null) {
                    m_Shader = Shader.Find ("Unlit/Texture");
                }
            }
            return m_Shader;
        }
        set {
            if (m_Shader != value) {
                m_Shader = value;
                // Reading material creates one if needed, built from the newly stored shader.
                if (material != null) {
                    material.shader = value;
                }
            }
        }
    }

    public Material material {
        get {
            // The first access builds a material from the shader, gives it the current texture and
            // attaches it to the Renderer.
            if (m_material == null) {
                if (m_Shader == null) {
                    m_Shader = Shader.Find ("Unlit/Texture");
                }
                m_material = new Material (shader);
                m_material.hideFlags = HideFlags.DontSave;
                m_material.mainTexture = mainTexture;
                GetComponent<Renderer>().material = m_material;
            }
            return m_material;
        }
        set {
            // A replaced material is destroyed, so a material passed in is destroyed in turn on
            // the next replacement; assigning null leaves the renderer without one until the
            // getter next creates one.
            if (m_material != value) {
                Drameren.Tools.Destroy(m_material);
                m_material = null;
            }
            m_material = value;
            GetComponent<Renderer>().material = m_material;
        }
    }

    public Texture mainTexture {
        get {
            return m_Texture;
        }
        set {
            m_Texture = value;
            // Writing through material creates the material on first use.
            material.mainTexture = value;
        }
    }
    
    public Color color {
        get {
            return m_color;
        }
        set {
            m_color	= value;
            UpdateColors();
        }
    }

    /// <summary>
    /// 画像のTextureID。
    /// ImageManagerから画像を取得する。
    /// </summary>
    public int TextureId {
        get {
            return m_TextureId;
        }
        set {
            // Every assignment reloads, even when the id is unchanged.
            m_TextureId = value;
            UpdateTexture();
        }
    }

    public UISpritePlus.Pivot pivot {
        get {
            return m_pivot;
        }
        set {
            // Only a real change rebuilds the mesh.
            if(m_pivot != value) {
                m_pivot = value;
                Build();
            }
        }
    }
    
    private void UpdateTexture () {
        
        
        // An id of 0 leaves the current texture untouched, and so does a missing ImageManager
        // instance.
        if (m_TextureId != 0) {
            var imageManager = ImageManager.Instance;
            if(imageManager == null)
            {
                return;
            }
            // The outgoing texture is cached under the current m_TextureId, which the TextureId
            // setter has already changed, or else returned to ImageManager.
            if (m_CacheTextures) {
                CacheTexture();
            }
            else {
                ReleaseTexture();
            }
            // The request uses both the id and TextureType, so a new TextureType takes effect only
            // at the next UpdateTexture.
            mainTexture = imageManager.GetTexture(m_TextureId, this.TextureType);
        }
    }

    void OnEnable() {
        if (TextureId != 0) {
            UpdateTexture();
        }
    }

    void OnDisable() {
        // OnEnable requests the texture again for a nonzero id, so releasing everything here is
        // undone on re-enable.
        ReleaseTexture();
        ReleaseCachedTextures();
    }
    
    void OnDestroy() {
        // force releases the current texture even when the id is 0.
        ReleaseTexture(true);
    }

    /// <summary>
    /// 画像をキャッシュする。
    /// </summary>
    void CacheTexture() {
        if (m_Texture != null) {
            if (m_CachedTextures == null) {
                m_CachedTextures = new Dictionary<int, Texture>(1);
            }
            // Storing under an id that is already present replaces the earlier entry.
            m_CachedTextures[m_TextureId] = m_Texture;
        }
    }

    /// <summary>
    /// 現在の画像を開放する。
    /// </summary>
    /// <param name="force">TextureIDが0でも開放する。</param>
    void ReleaseTexture(bool force = false) {
        
        if (m_Texture == null) {
            return;
        }
        
        // With id 0 the texture is left alone unless force is set.
        if (m_TextureId != 0 || force){
            var imageManager = ImageManager.Instance;
            if(imageManager == null)
            {
                return;
            }
            imageManager.ReleaseTexture(m_Texture);
            m_Texture = null;
            // Going through the mainTexture setter also clears the material's texture.
            mainTexture = null;
        }
    }

    void ReleaseCachedTextures() {
        
        if (m_CachedTextures == null) {
            return;
        }
        // If ImageManager is missing, the cache is kept rather than cleared.
        var imageManager = ImageManager.Instance;
        if(imageManager == null)
        {
            return;
        }
        foreach (var value in m_CachedTextures.Values) {
            imageManager.ReleaseTexture(value);
        }
        // Clearing after the loop avoids modifying the dictionary while its values are being
        // enumerated.
        m_CachedTextures.Clear();
    }
}
