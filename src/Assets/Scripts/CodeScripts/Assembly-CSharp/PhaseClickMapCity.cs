/*
 * Tutorial click step on a map city, looked up by id in the city map container and seen through
 * the map camera. StartAction moves the map camera to the city and does not call the base. With
 * supressClickAction set, focus and button sizes become 10, the arrow and focus offsets are zero,
 * and the base click action is skipped. Otherwise both sizes are 0.1 and both offsets move up by
 * 0.05 of the viewport.
 */
using UnityEngine;

public class PhaseClickMapCity : PhaseClick
{
    public PhaseClickMapCity(int cityId, bool supressClickAction = false)
    {
        m_CityId = cityId;
        m_SupressClickAction = supressClickAction;
    }

    protected override GameObject FindTarget()
    {
        var city = GameManager.Instance.m_cityMapContainer.GetCity(m_CityId);
        if (city != null)
        {
            return city.gameObject;
        }

        return null;
    }

    protected override Camera FindCamera()
    {
        return GameManager.Instance.m_MapCamera.m_CameraComponent;
    }

    protected override float GetFocusSize()
    {
        return m_SupressClickAction ? 10 : 0.1f;
    }

    protected override float GetButtonSize()
    {
        return m_SupressClickAction ? 10 : 0.1f;
    }

    protected override Vector2 GetArrowViewportOffset()
    {
        return m_SupressClickAction ? Vector2.zero : new Vector2(0.0f, 0.05f);
    }

    protected override Vector2 GetFocusViewportOffset()
    {
        return m_SupressClickAction ? Vector2.zero : new Vector2(0.0f, 0.05f);
    }

    protected override void StartAction()
    {
        GameObject objectToFocus = FindTarget();
        if (objectToFocus != null)
        {
            GameManager.Instance.m_MapCamera.StartFocusing(objectToFocus.transform.position);
        }
    }

    protected override void ClickAction()
    {
        if (!m_SupressClickAction)
            base.ClickAction();
    }

    private int m_CityId;
    private bool m_SupressClickAction;
}
