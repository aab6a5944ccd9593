/*
 * Draws an atlas sprite as a mesh owned by this component. The sprite can be a single quad, a
 * nine-slice grid, repeated tiles, or a filled shape. Setters for atlas, sprite name, type, size,
 * pivot, color and highlight each update the cached sprite or rebuild part of the mesh.
 * UpdateGeometry picks the builder for the current type. Builders first fill the cached vertex,
 * UV, UV2, color and index arrays, then push them into the mesh, then refresh material, UVs and
 * colors. The Simple and Sliced builders reuse their arrays until a length check shows the type
 * has changed.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
public partial class  UISpritePlus : MonoBehaviour
{
    /// <summary>
    /// Procedural mesh created in Awake or Build and assigned to the MeshFilter; the arrays below
    /// mirror its channels and are rewritten in place before each upload.
    /// </summary>
    private Mesh mesh;
    private Vector3[] meshVertices;
    private Color32[] meshColors;
    private Vector2[] meshUvs;
    private Vector2[] meshUvs2;
    private int[] meshIndices;

        /// <summary>
        /// Source of the sprite material, sprite rects, pixelSize and premultiplied-alpha setting;
        /// most update paths return early or skip work while this is null.
        /// </summary>
        [SerializeField]
    private UIAtlas m_atlas;

    [SerializeField]
    private string m_spriteName;
    [SerializeField] 
    private Vector2 m_dimension = new Vector2(50,50);
    [SerializeField] private Type m_spriteType;
    [SerializeField]
    private Pivot mPivot;
    [SerializeField] private Color m_color = Color.white;

    /// <summary>
    /// Sprite resolved from m_atlas by m_spriteName; it stays null until Build, a setter or
    /// GetAtlasSprite looks it up.
    /// </summary>
    protected UIAtlas.Sprite mSprite;
    /// <summary>
    /// mInner and mOuter are the sprite's inner (border-excluded) and outer rects as the atlas
    /// stores them; the UV versions are the same rects converted to 0-1 texture coordinates when
    /// the atlas uses pixels.
    /// </summary>
    protected Rect mInner;
    protected Rect mInnerUV;
    protected Rect mOuter;
    protected Rect mOuterUV;
    /// <summary>
    /// Written into uv2.x of every vertex, so each vertex of the mesh carries the same value; 0.5
    /// by default.
    /// </summary>
    private float m_highlight=0.5f;

    public bool rebuild; // so there is a way to force a rebuild
    /// <summary>
    /// With ExecuteInEditMode this also runs in the editor, so ticking rebuild in the inspector
    /// triggers exactly one Build and then clears the flag.
    /// </summary>
    private void Update()
    {
        if (rebuild)
        {
            Build();
            rebuild = false;
        }
    }

    void Awake()
    {
        // DontSave keeps the generated mesh out of the saved scene; it is rebuilt from the
        // serialized fields instead.
        mesh = new Mesh();
        mesh.hideFlags = HideFlags.DontSave;
        GetComponent<MeshFilter>().mesh = mesh;

        Build();
    }

    protected void OnDestroy()
    {
        // The bool cast uses Unity's object test, so a mesh that has already been destroyed is
        // skipped.
        if ((bool)mesh)
            Destroy(mesh);
    }

    /// <summary>
    /// Resolves the sprite by name, makes sure a mesh exists (it can be missing if Build runs
    /// before Awake), then regenerates geometry for the current type.
    /// </summary>
    void Build()
    {
        if (m_atlas != null && !string.IsNullOrEmpty(m_spriteName))
        {
            mSprite = m_atlas.GetSprite(m_spriteName);
        }
        if (mesh == null)
        {
            mesh = new Mesh();
            mesh.hideFlags = HideFlags.DontSave;
            GetComponent<MeshFilter>().mesh = mesh;
        }
        UpdateGeometry();
    }

    public Type SpriteType
    {
        get
        {
            return m_spriteType;
        }
        set
        {
            m_spriteType = value;
            // Unlike the other setters this rebuilds even when the value is unchanged; Build also
            // re-resolves the sprite.
            Build();
        }
    }

    public void SetAlpha(float alpha)
    {
        Color color = this.color;
        color.a = alpha;
        // Routed through the color setter so the vertex colors are rewritten at once.
        this.color = color;
    }

    public Texture mainTexture  
    {
        get
        {
            // Returns null when the renderer has no shared material, which the builders treat as
            // no texture and skip their UV work.
            if (GetComponent<Renderer>().sharedMaterial == null)
            {
                return null;
            }
            return GetComponent<Renderer>().sharedMaterial.mainTexture;
        }
    } 

    /// <summary>
    /// Covers the quad with copies of the sprite's inner rect. Each copy is one four-vertex cell,
    /// and the last column and row are cut short at the edge. Positions are first built in a 0..1
    /// by 0..-1 unit square; pivot and size are applied afterwards.
    /// </summary>
    private void UpdateTiledGeometry()
    {
        UpdateMaterial();
        UpdateUVs(true);

        Texture tex = mainTexture; 

        if (m_atlas == null || tex == null)
            return;


        Rect rect = mInner;

        if (m_atlas.coordinates == UIAtlas.Coordinates.TexCoords)
        {
            // The tile math below works in pixels, so texture-space rects are converted first.
            rect = NGUIMath.ConvertToPixels(rect, tex.width, tex.height, true);
        }

        Vector2 size = m_dimension;
        float invDistance = m_atlas.pixelSize;
        // u and v are the fractions of the quad that one tile covers: an inner rect 32 pixels wide
        // with dimension 128 and pixelSize 1 gives u = 0.25, so four columns.
        float u = Mathf.Abs(rect.width / size.x) * invDistance;
        float v = Mathf.Abs(rect.height / size.y) * invDistance;

        // Clamping to 0.01 caps the grid at about 100 by 100 cells, so a tiny sprite on a huge
        // quad cannot produce an unbounded vertex count.
        if (u < 0.01f || v < 0.01f)
        {
            Debug.LogWarning("The tiled sprite (" + NGUITools.GetHierarchy(gameObject) +
                ") is too small.\nConsider using a bigger one.");
            u = 0.01f;
            v = 0.01f;
        }

        // min and max are the inner rect in 0-1 UVs; uvSize holds the right/top UV of the current
        // cell and is reduced only for the clipped last cell.
        Vector2 min = new Vector2(rect.xMin / tex.width, rect.yMin / tex.height);
        Vector2 max = new Vector2(rect.xMax / tex.width, rect.yMax / tex.height);
        Vector2 uvSize = max;

        List<Vector3> verts = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<Vector2> uv2s = new List<Vector2>();
        

        for (float y = 0f; y < 1f; )
        {
            float x = 0f;

            uvSize.x = max.x;

            for (float fy = y + v; x < 1f; )
            {
                float fx = x + u;

                if (fx > 1f)
                {
                    // Clipped cells sample the matching share of the tile: with u = 0.32 the
                    // fourth column starts at x = 0.96, so fx = 1.28 is cut to 1 and uvSize.x
                    // covers 0.04 / 0.32 = 12.5% of the tile width.
                    uvSize.x = min.x + (max.x - min.x) * (1f - x) / (fx - x);
                    fx = 1f;
                }

                if (fy > 1f)
                {
                    uvSize.y = min.y + (max.y - min.y) * (1f - y) / (fy - y);
                    fy = 1f;
                }

                // Each cell adds vertices in the order top-right, bottom-right, bottom-left,
                // top-left; y grows downward as negative values, and V is flipped with 1 - value.
                verts.Add(new Vector3(fx, -y));
                verts.Add(new Vector3(fx, -fy));
                verts.Add(new Vector3(x, -fy));
                verts.Add(new Vector3(x, -y));

                uvs.Add(new Vector2(uvSize.x, 1f - min.y));
                uvs.Add(new Vector2(uvSize.x, 1f - uvSize.y));
                uvs.Add(new Vector2(min.x, 1f - uvSize.y));
                uvs.Add(new Vector2(min.x, 1f - min.y));

                uv2s.Add(new Vector2(highlight,0));
                uv2s.Add(new Vector2(highlight,0));
                uv2s.Add(new Vector2(highlight,0));
                uv2s.Add(new Vector2(highlight,0));

                x += u;
            }
            y += v;
        }



        // apply pivot
        Pivot pivot = this.pivot;
        for (int i = 0; i < verts.Count; i++)
        {
            Vector3 vert = verts[i];

            if (pivot == Pivot.BottomRight || pivot == Pivot.Right || pivot == Pivot.TopRight)
                vert.x = vert.x - 1;
            else if (pivot == Pivot.TopLeft || pivot == Pivot.BottomLeft || pivot == Pivot.Left)
                vert.x = vert.x;
            else
                vert.x = vert.x - .5f;

            if (pivot == Pivot.BottomRight || pivot == Pivot.Bottom || pivot == Pivot.BottomLeft)
                vert.y = vert.y + 1;
            else if (pivot == Pivot.TopLeft || pivot == Pivot.Top || pivot == Pivot.TopRight)
                vert.y = vert.y;
            else
                vert.y = vert.y + .5f;

            vert.x *= m_dimension.x;
            vert.y *= m_dimension.y;

            verts[i] = vert;
        }
        meshVertices = verts.ToArray();
        meshUvs = uvs.ToArray();
        meshUvs2 = uv2s.ToArray();
        // A zeroed color array of matching length is allocated here and filled by UpdateColors at
        // the end of this method.
        meshColors = new Color32[meshVertices.Length];
        int q = 0;
        // Every group of four vertices becomes two triangles (0,1,2) and (2,3,0), so the index
        // count is vertices / 4 * 6.
        meshIndices = new int[meshVertices.Length / 4 * 6];
        for (int y = 0; y < meshIndices.Length / 6; y++)
        {
            meshIndices[y * 6] = 0+q;
            meshIndices[y * 6 + 1] = 1+q;
            meshIndices[y * 6 + 2] = 2+q;
            meshIndices[y * 6 + 3] = 2+q;
            meshIndices[y * 6 + 4] = 3+q;
            meshIndices[y * 6 + 5] = 0+q;
            q += 4;
        }
        mesh.Clear();
        mesh.vertices = meshVertices;
        mesh.triangles = meshIndices;
        mesh.uv = meshUvs;
        mesh.uv2 = meshUvs2;

        UpdateColors();
    }

    /// <summary>
    /// Builds a nine-slice mesh. A 4 by 4 vertex grid is laid out so that the corner cells keep the
    /// sprite's border size in units, while the middle row and column stretch to fill the
    /// dimension.
    /// </summary>
    void UpdateSlicedGeometry()
    {
        // A missing or wrong-length array (for example after switching from Simple) means the
        // 16-vertex layout has to be allocated first.
        if (meshVertices == null || meshVertices.Length != 16 || meshIndices == null)
        {
            BuildSlicedGeometry();
        }
        
        UpdateMaterial();
        UpdateUVs(true);
        SetSlicedIndices();


        // Four column x values and four row y values of the grid in unit space (x 0..1, y 0..-1),
        // plus the four matching texture coordinates; with no texture the defaults give only the
        // outer frame.
        var uv_image_border = new Vector2[4];
        var uv_tex_border = new Vector2[4];

        uv_image_border[0] = Vector2.zero;
        uv_image_border[1] = Vector2.zero;
        uv_image_border[2] = new Vector2(1, -1);
        uv_image_border[3] = new Vector2(1, -1);

        Texture tex = mainTexture;
        if (tex != null)
        {
            float pixelSize = m_atlas.pixelSize;
            // Border widths in UV units, multiplied by pixelSize.
            float border_left = (mInnerUV.xMin - mOuterUV.xMin) * pixelSize;
            float border_right = (mOuterUV.xMax - mInnerUV.xMax) * pixelSize;
            float border_bottom = (mInnerUV.yMax - mOuterUV.yMax) * pixelSize;
            float border_top = (mOuterUV.yMin - mInnerUV.yMin) * pixelSize;
            // Dividing each border by dimension / texture size turns it into a fraction of the
            // quad: an 8 pixel border on a 256 wide texture with dimension 100 gives 0.03125 /
            // 0.390625 = 0.08, so 8 units.
            var size = new Vector2(m_dimension.x / tex.width, m_dimension.y / tex.height);
            var tbl = new Vector2(border_left / size.x, border_bottom / size.y);
            var trb = new Vector2(border_right / size.x, border_top / size.y);

            Pivot pivot = this.pivot;

            uv_image_border[1].x = tbl.x;
            // The Max calls keep the inner right line from crossing the left one; if both borders
            // together exceed the width, the outer edge is pushed out past 1 instead. The Min
            // calls do the same on the negative y axis.
            uv_image_border[2].x = Mathf.Max(tbl.x, 1 - trb.x);
            uv_image_border[3].x = Mathf.Max(tbl.x + trb.x, 1);
            uv_image_border[1].y = tbl.y;
            uv_image_border[2].y = Mathf.Min(tbl.y, -1 - trb.y);
            uv_image_border[3].y = Mathf.Min(tbl.y + trb.y, -1);

            // Same pivot offsets as the simple quad, applied to the grid lines rather than to each
            // vertex.
            if (pivot == Pivot.BottomRight || pivot == Pivot.Right || pivot == Pivot.TopRight)
            {
                uv_image_border[0].x = uv_image_border[0].x - 1;
                uv_image_border[1].x = uv_image_border[1].x - 1;
                uv_image_border[2].x = uv_image_border[2].x - 1;
                uv_image_border[3].x = uv_image_border[3].x - 1;
            }
            else if (!(pivot == Pivot.TopLeft || pivot == Pivot.BottomLeft || pivot == Pivot.Left))
            {
                uv_image_border[0].x = uv_image_border[0].x - .5f;
                uv_image_border[1].x = uv_image_border[1].x - .5f;
                uv_image_border[2].x = uv_image_border[2].x - .5f;
                uv_image_border[3].x = uv_image_border[3].x - .5f;
            }

            if (pivot == Pivot.BottomRight || pivot == Pivot.Bottom || pivot == Pivot.BottomLeft)
            {
                uv_image_border[0].y = uv_image_border[0].y + 1;
                uv_image_border[1].y = uv_image_border[1].y + 1;
                uv_image_border[2].y = uv_image_border[2].y + 1;
                uv_image_border[3].y = uv_image_border[3].y + 1;
            }
            else if (!(pivot == Pivot.TopLeft || pivot == Pivot.Top || pivot == Pivot.TopRight))
            {
                uv_image_border[0].y = uv_image_border[0].y + .5f;
                uv_image_border[1].y = uv_image_border[1].y + .5f;
                uv_image_border[2].y = uv_image_border[2].y + .5f;
                uv_image_border[3].y = uv_image_border[3].y + .5f;
            }



            // Texture grid lines: outer left, inner left, inner right, outer right, paired with
            // the outer and inner rect edges on the vertical axis.
            uv_tex_border[0] = new Vector2(mOuterUV.xMin, mOuterUV.yMax);
            uv_tex_border[1] = new Vector2(mInnerUV.xMin, mInnerUV.yMax);
            uv_tex_border[2] = new Vector2(mInnerUV.xMax, mInnerUV.yMin);
            uv_tex_border[3] = new Vector2(mOuterUV.xMax, mOuterUV.yMin);

            // Vertices are numbered row by row: index = row * 4 + column, each taking its x from
            // the column line and y from the row line; the UVs below follow the same numbering.
            meshVertices[0] = new Vector3(uv_image_border[0].x, uv_image_border[0].y, 0);
            meshVertices[1] = new Vector3(uv_image_border[1].x, uv_image_border[0].y, 0);
            meshVertices[2] = new Vector3(uv_image_border[2].x, uv_image_border[0].y, 0);
            meshVertices[3] = new Vector3(uv_image_border[3].x, uv_image_border[0].y, 0);
            meshVertices[4] = new Vector3(uv_image_border[0].x, uv_image_border[1].y, 0);
            meshVertices[5] = new Vector3(uv_image_border[1].x, uv_image_border[1].y, 0);
            meshVertices[6] = new Vector3(uv_image_border[2].x, uv_image_border[1].y, 0);
            meshVertices[7] = new Vector3(uv_image_border[3].x, uv_image_border[1].y, 0);
            meshVertices[8] = new Vector3(uv_image_border[0].x, uv_image_border[2].y, 0);
            meshVertices[9] = new Vector3(uv_image_border[1].x, uv_image_border[2].y, 0);
            meshVertices[10] = new Vector3(uv_image_border[2].x, uv_image_border[2].y, 0);
            meshVertices[11] = new Vector3(uv_image_border[3].x, uv_image_border[2].y, 0);
            meshVertices[12] = new Vector3(uv_image_border[0].x, uv_image_border[3].y, 0);
            meshVertices[13] = new Vector3(uv_image_border[1].x, uv_image_border[3].y, 0);
            meshVertices[14] = new Vector3(uv_image_border[2].x, uv_image_border[3].y, 0);
            meshVertices[15] = new Vector3(uv_image_border[3].x, uv_image_border[3].y, 0);

            meshUvs[0] = new Vector2(uv_tex_border[0].x, uv_tex_border[0].y);
            meshUvs[1] = new Vector2(uv_tex_border[1].x, uv_tex_border[0].y);
            meshUvs[2] = new Vector2(uv_tex_border[2].x, uv_tex_border[0].y); 
            meshUvs[3] = new Vector2(uv_tex_border[3].x, uv_tex_border[0].y);
            meshUvs[4] = new Vector2(uv_tex_border[0].x, uv_tex_border[1].y);
            meshUvs[5] = new Vector2(uv_tex_border[1].x, uv_tex_border[1].y);
            meshUvs[6] = new Vector2(uv_tex_border[2].x, uv_tex_border[1].y); 
            meshUvs[7] = new Vector2(uv_tex_border[3].x, uv_tex_border[1].y);
            meshUvs[8] = new Vector2(uv_tex_border[0].x, uv_tex_border[2].y);
            meshUvs[9] = new Vector2(uv_tex_border[1].x, uv_tex_border[2].y);
            meshUvs[10] = new Vector2(uv_tex_border[2].x, uv_tex_border[2].y); 
            meshUvs[11] = new Vector2(uv_tex_border[3].x, uv_tex_border[2].y);
            meshUvs[12] = new Vector2(uv_tex_border[0].x, uv_tex_border[3].y);
            meshUvs[13] = new Vector2(uv_tex_border[1].x, uv_tex_border[3].y);
            meshUvs[14] = new Vector2(uv_tex_border[2].x, uv_tex_border[3].y); 
            meshUvs[15] = new Vector2(uv_tex_border[3].x, uv_tex_border[3].y);

            // Scaling happens only now, so the border fractions computed above become the same
            // absolute size at any dimension.
            for (int i = 0; i < meshVertices.Length; i++)
            {
                meshVertices[i].x *= m_dimension.x;
                meshVertices[i].y *= m_dimension.y;
            }
        }


        // Writes the highlight into all 16 vertices, including when no texture is set.
        for (int i = 0; i < 16; i++)
        {
            meshUvs2[i] = new Vector2(highlight,0);
        }


        mesh.Clear();
        mesh.vertices = meshVertices;
        mesh.triangles = meshIndices;
        mesh.uv = meshUvs;
        mesh.uv2 = meshUvs2;

        UpdateColors();
    }


    /// <summary>
    /// The enum value picks the builder in UpdateGeometry and which UV routine UpdateUVs calls.
    /// </summary>
    public enum Type
    {
        Simple, Sliced, Tiled, Filled
    }
    /// <summary>
    /// Order is row by row from the top; the builders test membership in the left, centre and right
    /// columns and in the top, middle and bottom rows rather than the numeric values.
    /// </summary>
    public enum Pivot
    {
        TopLeft, Top, TopRight,
        Left, Center, Right,
        BottomLeft, Bottom, BottomRight,
    }


    /// <summary>
    /// Builds a single quad: unit square from (0,0) to (1,-1), shifted for the pivot and scaled by
    /// dimension. Material, UVs and colors are refreshed at the end, after the new vertices are in
    /// the mesh.
    /// </summary>
    void UpdateSimpleGeometry()
    { 

        // Length 4 marks the simple layout; any other length, such as after Sliced, reallocates
        // the arrays.
        if (meshVertices == null || 
            meshVertices.Length != 4 || 
            meshIndices == null)
        {
            BuildSimpleGeometry();
        }

        // Vertex order is top-right, bottom-right, bottom-left, top-left, which UpdateSimpleUV
        // relies on when assigning corners.
        meshVertices[0] = new Vector3(1, 0, 0);
        meshVertices[1] = new Vector3(1, -1, 0);
        meshVertices[2] = new Vector3(0, -1, 0);
        meshVertices[3] = new Vector3(0, 0, 0);

        Pivot pivot = this.pivot;
        if (pivot == Pivot.BottomRight || pivot == Pivot.Right || pivot == Pivot.TopRight)
        {
            meshVertices[0].x = meshVertices[0].x - 1;
            meshVertices[1].x = meshVertices[1].x - 1;
            meshVertices[2].x = meshVertices[2].x - 1;
            meshVertices[3].x = meshVertices[3].x - 1;
        }
        else if (pivot == Pivot.TopLeft || pivot == Pivot.BottomLeft || pivot == Pivot.Left)
        {
            meshVertices[0].x = meshVertices[0].x;
            meshVertices[1].x = meshVertices[1].x;
            meshVertices[2].x = meshVertices[2].x;
            meshVertices[3].x = meshVertices[3].x;
        }
        else
        {
            meshVertices[0].x = meshVertices[0].x - .5f;
            meshVertices[1].x = meshVertices[1].x - .5f;
            meshVertices[2].x = meshVertices[2].x - .5f;
            meshVertices[3].x = meshVertices[3].x - .5f;
        }

        if (pivot == Pivot.BottomRight || pivot == Pivot.Bottom || pivot == Pivot.BottomLeft)
        {
            meshVertices[0].y = meshVertices[0].y + 1;
            meshVertices[1].y = meshVertices[1].y + 1;
            meshVertices[2].y = meshVertices[2].y + 1;
            meshVertices[3].y = meshVertices[3].y + 1;
        }
        else if (pivot == Pivot.TopLeft || pivot == Pivot.Top || pivot == Pivot.TopRight)
        {
            meshVertices[0].y = meshVertices[0].y;
            meshVertices[1].y = meshVertices[1].y;
            meshVertices[2].y = meshVertices[2].y;
            meshVertices[3].y = meshVertices[3].y;
        }
        else
        {
            meshVertices[0].y = meshVertices[0].y + .5f;
            meshVertices[1].y = meshVertices[1].y + .5f;
            meshVertices[2].y = meshVertices[2].y + .5f;
            meshVertices[3].y = meshVertices[3].y + .5f;
        }


        // Example: Center pivot with 50x50 gives corners at ±25 on both axes.
        for (int i = 0; i < meshVertices.Length; i++)
        {
            meshVertices[i].x *= m_dimension.x;
            meshVertices[i].y *= m_dimension.y;
        }

        meshIndices = new int[]
        {
            0, 1, 2, 2, 3, 0
        };

        mesh.Clear();
        mesh.vertices = meshVertices;
        mesh.triangles = meshIndices;

        UpdateMaterial();
        UpdateUVs(true);
        UpdateColors();
    }



    /// <summary>
    /// Allocates per-vertex arrays only; the indices are assigned by the caller.
    /// </summary>
    void BuildSimpleGeometry()
    {
        meshVertices = new Vector3[4];
        meshColors = new Color32[4];
        meshUvs = new Vector2[4];
        meshUvs2 = new Vector2[4];
    }
    /// <summary>
    /// Allocates the 16-vertex arrays and the nine-slice index list together, so the null check on
    /// meshIndices passes afterwards.
    /// </summary>
    void BuildSlicedGeometry()
    {
        meshVertices = new Vector3[16];
        meshColors = new Color32[16];
        meshUvs = new Vector2[16];
        meshUvs2 = new Vector2[16];
        SetSlicedIndices();
    }
    /// <summary>
    /// Nine quads of the 4 by 4 grid, two triangles each; the first line covers vertices 0, 1, 4,
    /// 5, the top-left corner cell.
    /// </summary>
    void SetSlicedIndices()
    {
        meshIndices = new int[]
        {
            1, 5, 4, 4, 0, 1,
            2, 6, 5, 5, 1, 2,
            3, 7, 6, 6, 2, 3,
            5, 9, 8, 8, 4, 5,
            6, 10, 9, 9, 5, 6,
            7, 11, 10, 10, 6, 7,
            9, 13, 12, 12, 8, 9,
            10, 14, 13, 13, 9, 10,
            11, 15, 14, 14, 10, 11
        };
    }

    public Vector2 Dimension
    {
        get
        {
            return m_dimension;
        }
        set
        {
            // Rebuilds only on an actual change, avoiding a full mesh regeneration when the same
            // size is assigned.
            if (value != m_dimension)
            {
                m_dimension = value;
                UpdateGeometry();
            }
        }
    }

    public Color color
    {
        get
        {
            return m_color;
        }
        set
        {
            // No change check here; colors are rewritten on every assignment.
            m_color = value;
            UpdateColors();
        }
    }

    public float highlight
    {
        get
        {
            return m_highlight;
        }
        set
        {
            // Only uv2 is rewritten; positions and UVs stay as they are.
            m_highlight = value;
            UpdateHighlight();
        }
    }

    public Pivot pivot
    {
        get
        {
            return mPivot;
        }
        set
        {
            // Pivot changes move every vertex, so the whole geometry is rebuilt.
            if (mPivot != value)
            {
                mPivot = value;
                UpdateGeometry();
            }
        }
    }

    public UIAtlas Atlas
    {
        get
        {
            return m_atlas;
        }
        // Changing the atlas drops the cached sprite and swaps the material. With no sprite name
        // set, the first sprite of the new atlas is chosen. Geometry is rebuilt only when an atlas
        // and a name are both present afterwards.
        set
        {
            if (m_atlas != value)
            {
                m_atlas = value;
                mSprite = null;
                UpdateMaterial();
                if (string.IsNullOrEmpty(m_spriteName) && m_atlas != null && m_atlas.spriteList.Count > 0)
                {
                    SetAtlasSprite(m_atlas.spriteList[0]);
                    m_spriteName = mSprite.name;
                }

                if (m_atlas != null && !string.IsNullOrEmpty(m_spriteName))
                {
                    string s = m_spriteName;
                    m_spriteName = s;
                    mSprite = m_atlas.GetSprite(s);
                    UpdateGeometry();
                }
            }
        }
    }

    public string SpriteName
    {
        get
        {
            return m_spriteName;
        }
        // An empty value clears the name and sprite but leaves the current mesh untouched. A new
        // name is looked up in the atlas, giving null with no atlas, and the geometry is rebuilt.
        set
        {
            if (string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(m_spriteName))
                    return;

                m_spriteName = "";
                mSprite = null;
            }
            else if (m_spriteName != value)
            {
                m_spriteName = value;
                mSprite = m_atlas != null ? m_atlas.GetSprite(m_spriteName) : null;
                UpdateGeometry();
            }
        }
    }

    /// <summary>
    /// Resolves the sprite lazily: by name first, returning null if the name is not in the atlas.
    /// With no name it falls back to the atlas's first sprite and records that name. Once a sprite
    /// is found, material and UVs are refreshed.
    /// </summary>
    public UIAtlas.Sprite GetAtlasSprite()
    {
        if (mSprite == null && m_atlas != null)
        {
            if (!string.IsNullOrEmpty(m_spriteName))
            {
                UIAtlas.Sprite sp = m_atlas.GetSprite(m_spriteName);
                if (sp == null) return null;
                SetAtlasSprite(sp);
            }

            if (mSprite == null && m_atlas.spriteList.Count > 0)
            {
                UIAtlas.Sprite sp = m_atlas.spriteList[0];
                if (sp == null) return null;
                SetAtlasSprite(sp);

                if (mSprite == null)
                {
                    Debug.LogError(m_atlas.name + " seems to have a null sprite!");
                    return null;
                }
                m_spriteName = mSprite.name;
            }

            if (mSprite != null)
            {
                UpdateMaterial();
                UpdateUVs(true);
            }
        }
        return mSprite;
    }

    /// <summary>
    /// A non-null sprite sets both sprite and name; null clears the sprite but keeps the previous
    /// sprite's name, or an empty one.
    /// </summary>
    protected void SetAtlasSprite (UIAtlas.Sprite sp)
    {
        if (sp != null)
        {
            mSprite = sp;
            m_spriteName = mSprite.name;
        }
        else
        {
            m_spriteName = (mSprite != null) ? mSprite.name : "";
            mSprite = sp;
        }
    }

    /// <summary>
    /// Copies the sprite rects and converts them to 0-1 coordinates when the atlas stores pixels.
    /// It then writes the per-type UVs. Nothing happens without a textured material and a resolved
    /// sprite, and only Simple and Sliced have cases here, with sliced UVs written by
    /// UpdateSlicedGeometry itself.
    /// </summary>
    public virtual void UpdateUVs(bool force)
    {
        if (GetComponent<Renderer>().sharedMaterial != null && GetComponent<Renderer>().sharedMaterial.mainTexture && mSprite != null)
        {
            Texture tex = GetComponent<Renderer>().sharedMaterial.mainTexture;
            mInner = mSprite.inner;
            mOuter = mSprite.outer;
            mInnerUV = mInner;
            mOuterUV = mOuter;

            if (m_atlas.coordinates == UIAtlas.Coordinates.Pixels)
            {
                mOuterUV = NGUIMath.ConvertToTexCoords(mOuterUV, tex.width, tex.height);
                mInnerUV = NGUIMath.ConvertToTexCoords(mInnerUV, tex.width, tex.height);
            }

            switch (m_spriteType)
            {
            case Type.Simple:
                UpdateSimpleUV();
                break;
            case Type.Sliced:
                UpdateSlicedUV();
                break;
            }
        }
    }

    /// <summary>
    /// Corners match the vertex order of the simple quad; texture V grows upward, so the top-right
    /// vertex gets the outer rect's max.
    /// </summary>
    private void UpdateSimpleUV ()
    {
        Vector2 uv_min = new Vector2(mOuterUV.xMin, mOuterUV.yMin);
        Vector2 uv_max = new Vector2(mOuterUV.xMax, mOuterUV.yMax);

        meshUvs[0] = uv_max;
        meshUvs[1] = new Vector2(uv_max.x, uv_min.y);
        meshUvs[2] = uv_min;
        meshUvs[3] = new Vector2(uv_min.x, uv_max.y);

        meshUvs2[0] = new Vector2(highlight, 0);
        meshUvs2[1] = new Vector2(highlight, 0);
        meshUvs2[2] = new Vector2(highlight, 0);
        meshUvs2[3] = new Vector2(highlight, 0);

        mesh.uv = meshUvs;
        mesh.uv2 = meshUvs2;
    }
    void UpdateSlicedUV()
    {

    }

    void UpdateCollider()
    {

    }



    /// <summary>
    /// Dispatches on the sprite type; a value outside the enum, such as an unchecked cast, throws.
    /// </summary>
    void UpdateGeometry(){
        switch (m_spriteType)
        {
        case Type.Simple:
            UpdateSimpleGeometry();
            break;
        case Type.Sliced:
            UpdateSlicedGeometry();
            break;
        case Type.Tiled:
            UpdateTiledGeometry();
            break;
        case Type.Filled:
            UpdateFilledGeometry();
            break;
        default:
            throw new System.ArgumentOutOfRangeException();
        }
    }

    protected void UpdateColors()
    {
        // Skips the upload when the color array was sized for a different vertex layout, since the
        // mesh would reject a mismatched color count.
        if (mesh == null || meshColors == null || meshColors.Length == 0 || m_atlas == null)
        {
            return;
        }

        if (meshColors.Length != meshVertices.Length)
        {
            return;
        }

        Color c = color;
        // Premultiplied-alpha atlases get the color converted by NGUITools.ApplyPMA before it is
        // stored as Color32.
        Color32 col32 = m_atlas.premultipliedAlpha ? NGUITools.ApplyPMA(c) : c;

        for (int i = 0; i < meshColors.Length; i++)
        {
            meshColors[i] = col32;
        }

        mesh.colors32 = meshColors;
    }

    protected void UpdateHighlight()
    {
        if (mesh == null || meshColors == null || meshColors.Length == 0 || m_atlas == null)
        {
            return;
        }

        // Same length guard as UpdateColors, applied to the uv2 array.
        if (meshUvs2.Length != meshVertices.Length)
        {
            return;
        }
        for (int i = 0; i < meshColors.Length; i++)
        {
            meshUvs2[i] = new Vector2(highlight, 0);
        }
        mesh.uv2 = meshUvs2;
    }

    private void UpdateMaterial()
    {
        // Compares against sharedMaterial so the renderer is only reassigned when the atlas
        // material really differs.
        if (m_atlas != null && GetComponent<Renderer>().sharedMaterial != m_atlas.spriteMaterial)
        {
            GetComponent<Renderer>().material = m_atlas.spriteMaterial;
        }
    } 

    /// <summary>
    /// Snaps the transform and dimension so the sprite maps to whole pixels, then rebuilds the
    /// geometry. Sliced sprites keep their chosen size, rounded to even values. Other types take
    /// their size from the sprite's outer rect.
    /// </summary>
    public void MakePixelPerfect()
    {
        Type type = m_spriteType;

        if (type == Type.Sliced)
        {
            Vector3 v = transform.localPosition;
            v.x = Mathf.RoundToInt(v.x);
            v.y = Mathf.RoundToInt(v.y);
            v.z = Mathf.RoundToInt(v.z);
            transform.localPosition = v;

            Vector2 size = m_dimension;
            // Halving, rounding and shifting left by one rounds to an even size: 50.6 becomes 25,
            // then 50.
            size.x = Mathf.RoundToInt(size.x * .5f) << 1;
            size.y = Mathf.RoundToInt(size.y * .5f) << 1;
            m_dimension = size;
        }
        else
        {
            Texture tex = mainTexture;
            Vector2 size = m_dimension;

            if (tex != null)
            {
                Rect inner = NGUIMath.ConvertToPixels(mOuterUV, tex.width, tex.height, true);
                float pixelSize = m_atlas.pixelSize;

                // Size becomes the outer rect's pixel size times pixelSize, with the old sign kept
                // so a mirrored (negative) dimension stays mirrored.
                size.x = Mathf.RoundToInt(inner.width * pixelSize) * Mathf.Sign(size.x);
                size.y = Mathf.RoundToInt(inner.height * pixelSize) * Mathf.Sign(size.y);
                m_dimension = size;
            }

            // x and y are the rounded sizes including the sprite's padding fractions; only their
            // parity is used below.
            int x = Mathf.RoundToInt(Mathf.Abs(size.x) * (1f + mSprite.paddingLeft + mSprite.paddingRight));
            int y = Mathf.RoundToInt(Mathf.Abs(size.y) * (1f + mSprite.paddingTop + mSprite.paddingBottom));

            Vector3 v = transform.localPosition;
            // Multiplying by 4, taking the ceiling and shifting right by 2 gives an integer
            // position: 3.3 becomes 13.2, then 14, then 3.
            v.x = (Mathf.CeilToInt(v.x * 4)) >> 2;
            v.y = (Mathf.CeilToInt(v.y * 4)) >> 2;
            v.z = Mathf.RoundToInt(v.z);

            // A centered pivot on an odd pixel width would put the edges on half pixels, so the
            // position moves by half a unit; the same holds vertically for odd heights with
            // middle-row pivots.
            if (x % 2 == 1)
            {
                if (pivot == Pivot.Top || pivot == Pivot.Center || pivot == Pivot.Bottom)
                    v.x += 0.5f;
            }

            if (y % 2 == 1)
            {
                if (pivot == Pivot.Left || pivot == Pivot.Center || pivot == Pivot.Right)
                    v.y += 0.5f;
            }

            transform.localPosition = v;
        }

        UpdateGeometry();
    }

}
