/*
 * Draws a full-screen quad with the Custom/ViewportFocus shader to mark a circle that follows a
 * target. Each frame, LateUpdate projects the target into viewport coordinates and passes the
 * position, squared radius, edge band, fade and aspect to the material. Update rebuilds the quad
 * whenever the screen size changes. Show sets the target and enables drawing; Hide disables both
 * the renderer and this component, which stops the per-frame work.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class TutorialFocus : MonoBehaviour
{
    private const float FADE_FACTOR = 0.35f;
    private const float EXTENT_WIDTH = 0.01f;
    private const float DEFAULT_FOCUS_SIZE = 2.0f;

    private Mesh m_Mesh;
    private Material m_Material;

    private Transform m_TrackingObject;
    private Camera m_TrackingCamera;

    private float m_Size;
    private Vector2 m_ViewportOffset;

    private int m_CurrentScreenWidth;
    private int m_CurrentScreenHeight;

    #region MonoBehaviour
    void Start()
    {
        // инициализация меша
        m_Mesh = new Mesh();
        // Four placeholder vertices exist before the triangles are set, because triangle indices
        // must point at existing vertices; RefreshMeshVertices later fills in the real positions.
        m_Mesh.vertices = new Vector3[4];
        m_Mesh.uv = new[]
        {
            new Vector2(0, 0),
            new Vector2(0, 1),
            new Vector2(1, 0),
            new Vector2(1, 1),
        };
        m_Mesh.triangles = new[]
        {
            0, 1, 2,
            2, 1, 3
        };

        m_Material = new Material(Shader.Find("Custom/ViewportFocus"));

        GetComponent<MeshFilter>().sharedMesh = m_Mesh;
        GetComponent<MeshRenderer>().sharedMaterial = m_Material;

        RefreshMeshVertices();
        // Start ends hidden, so a Show call made before Start has run is undone.
        Hide();
    }

    void Update()
    {
        if (m_CurrentScreenWidth != Screen.width || m_CurrentScreenHeight != Screen.height)
        {
            RefreshMeshVertices();
        }
    }

    void LateUpdate()
    {
        Vector2 viewportPosition;
        if (m_TrackingObject != null && m_TrackingCamera != null)
        {
            Vector2 screenPosition = m_TrackingCamera.WorldToScreenPoint(m_TrackingObject.position);
            // Viewport coordinates run from 0 to 1 across the screen, so a target at pixel (960,
            // 540) on a 1920x1080 screen gives (0.5, 0.5) before the offset is added. Without a
            // target or camera, the circle sits at (0, 0).
            viewportPosition = new Vector2(screenPosition.x / Screen.width, screenPosition.y / Screen.height) +
                               m_ViewportOffset;
        }
        else
        {
            viewportPosition = Vector2.zero;
        }

        // Negative sizes clamp to 0. The extent value is a difference of squares for the edge
        // band, so a size of 0.2 gives 0.21 squared minus 0.04, about 0.0041.
        float radius = (m_Size > 0) ? m_Size : 0;
        float radiusExtent = radius + EXTENT_WIDTH;

        float sqrRadius = radius * radius;
        float sqrRadiusExtent = radiusExtent * radiusExtent - radius * radius;

        m_Material.SetVector("_position", viewportPosition);
        m_Material.SetFloat("_sqrRadius", sqrRadius);
        m_Material.SetFloat("_sqrRadiusExtent", sqrRadiusExtent);
        m_Material.SetFloat("_fadeFactor", FADE_FACTOR);
        m_Material.SetFloat("_aspect", (float)Screen.width / Screen.height);
    }
    #endregion

    #region Показать скрыть

    public void Show(Transform trackingObject, Camera trackingCamera, float size, Vector2 viewportOffset = default(Vector2))
    {
        m_TrackingObject = trackingObject;
        m_TrackingCamera = trackingCamera;
        m_Size = size;
        m_ViewportOffset = viewportOffset;
        GetComponent<Renderer>().enabled = true;
        this.enabled = true;
    }

    public void Hide()
    {
        GetComponent<Renderer>().enabled = false;
        this.enabled = false;
    }
    #endregion

    #region Private & Protected
    private void RefreshMeshVertices()
    {
        m_CurrentScreenWidth = Screen.width;
        m_CurrentScreenHeight = Screen.height;
        float halfWidth = ScreenSize.width * 0.5f;
        float halfHeight = ScreenSize.height * 0.5f;
        var vertices = new Vector3[]
        {
            new Vector2 (-halfWidth, -halfHeight),
            new Vector2 (-halfWidth, halfHeight),
            new Vector2 (halfWidth, -halfHeight),
            new Vector2 (halfWidth, halfHeight),
        };
        m_Mesh.vertices = vertices;
        m_Mesh.RecalculateBounds();
        m_Mesh.RecalculateNormals();
    }
    #endregion
}
