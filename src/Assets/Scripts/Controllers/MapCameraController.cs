using System;
using UnityEngine;

/// <summary>
/// Камера карты: масштаб, границы, наведение на объекты.
/// </summary>
public class MapCameraController : MonoBehaviour
{
    private const float FOCUS_MOVE_TIME = 0.5f;

    public Camera m_CameraComponent;
    public Color m_HoverColor = new Color(0.8f, 0.8f, 1f, 1f);
    public float m_MinZoom = 0.5f;
    public float m_MaxZoom = 2f;
    public float m_BaseOrthographicSize = 384f;

    private float m_Zoom = 1f;
    private Transform m_FocusTarget;
    private Vector3 m_FocusOffset;
    private Vector3 m_FocusFrom;
    private Vector3 m_FocusPoint;
    private float m_FocusElapsed;
    private float m_FocusDuration;
    private bool m_Focusing;

    public event Action<float> ZoomChange;

    public Rect HardRestrictionBounds { get; set; }

    public float Zoom
    {
        get { return m_Zoom; }
    }

    public float MaxZoom
    {
        get { return m_MaxZoom; }
    }

    public Rect CameraDisplayRect
    {
        get
        {
            float height = m_CameraComponent != null ? m_CameraComponent.orthographicSize * 2f : m_BaseOrthographicSize * 2f / m_Zoom;
            float width = height * Screen.width / Mathf.Max(1f, Screen.height);
            Vector3 pos = transform.position;
            return new Rect(pos.x - width / 2f, pos.y - height / 2f, width, height);
        }
    }

    public void ZoomTo(float zoom)
    {
        float clamped = Mathf.Clamp(zoom, m_MinZoom, m_MaxZoom);
        if (Mathf.Approximately(clamped, m_Zoom))
        {
            return;
        }
        float delta = clamped - m_Zoom;
        m_Zoom = clamped;
        if (m_CameraComponent != null)
        {
            m_CameraComponent.orthographicSize = m_BaseOrthographicSize / m_Zoom;
        }
        SetPosition(transform.position);
        if (ZoomChange != null)
        {
            ZoomChange(delta);
        }
    }

    public void HardUpdateCameraPosition(Vector2 position)
    {
        m_Focusing = false;
        SetPosition(new Vector3(position.x, position.y, transform.position.z));
    }

    public void StartFocusing(Vector3 point)
    {
        m_FocusTarget = null;
        m_FocusPoint = point;
        BeginFocus(float.MaxValue);
    }

    public void StartFocusing(Transform target, Vector3 offset, float focusZoom = 1f, float focusDurationInSeconds = float.MaxValue, bool zoomToTarget = true, bool followTarget = false)
    {
        if (target == null)
        {
            return;
        }
        m_FocusTarget = followTarget ? target : null;
        m_FocusOffset = offset;
        m_FocusPoint = target.position + offset;
        if (zoomToTarget)
        {
            ZoomTo(focusZoom);
        }
        BeginFocus(focusDurationInSeconds);
    }

    public void FinishFocusing()
    {
        m_Focusing = false;
        m_FocusTarget = null;
    }

    // позиция, совпадающая с пикселем экрана при текущем масштабе
    public Vector3 GetClosestPixelPerfectPosition(Vector3 position)
    {
        float pixel = CameraDisplayRect.height / Mathf.Max(1f, Screen.height);
        return new Vector3(Mathf.Round(position.x / pixel) * pixel, Mathf.Round(position.y / pixel) * pixel, position.z);
    }

    private void BeginFocus(float duration)
    {
        m_FocusFrom = transform.position;
        m_FocusElapsed = 0f;
        m_FocusDuration = duration;
        m_Focusing = true;
    }

    private void SetPosition(Vector3 position)
    {
        Rect bounds = HardRestrictionBounds;
        if (bounds.width > 0f && bounds.height > 0f)
        {
            position.x = Mathf.Clamp(position.x, bounds.xMin, bounds.xMax);
            position.y = Mathf.Clamp(position.y, bounds.yMin, bounds.yMax);
        }
        transform.position = position;
    }

    protected virtual void LateUpdate()
    {
        if (!m_Focusing)
        {
            return;
        }
        m_FocusElapsed += Time.deltaTime;
        if (m_FocusTarget != null)
        {
            m_FocusPoint = m_FocusTarget.position + m_FocusOffset;
        }
        Vector3 target = new Vector3(m_FocusPoint.x, m_FocusPoint.y, transform.position.z);
        SetPosition(Vector3.Lerp(m_FocusFrom, target, Mathf.Clamp01(m_FocusElapsed / FOCUS_MOVE_TIME)));
        if (m_FocusElapsed >= m_FocusDuration || (m_FocusTarget == null && m_FocusElapsed >= FOCUS_MOVE_TIME))
        {
            FinishFocusing();
        }
    }
}
