/*
 * Tutorial click step on one map quarter, found by id through the quarters manager and seen
 * through the map camera. The arrow and button go to the quarter view's ShieldPosition object, and
 * StartAction moves the map camera there. FindMessageTarget returns the quarter's own object. In
 * wait-for-click mode, button and focus sizes become 10 and the base click action is skipped;
 * otherwise both are 0.08. In either mode the arrow is raised by 0.04 of the viewport.
 */
using UnityEngine;

public class PhaseClickMapQuarter : PhaseClick
{
    public PhaseClickMapQuarter(int quarterId, bool waitForClickMode = false)
    {
        m_QuarterId = quarterId;
        m_WaitForClickMode = waitForClickMode;
    }

    protected override GameObject FindTarget()
    {
        MapQuarterLogic mapQuarter = MapQuartersManager.Instance.GetMapQuarter(m_QuarterId);
        if (mapQuarter != null)
        {
            MapQuarterView mapQuarterView = mapQuarter.GetComponent<MapQuarterView>();
            if (mapQuarterView != null)
            {
                return mapQuarterView.ShieldPosition;
            }
        }

        return null;
    }

    protected override GameObject FindMessageTarget()
    {
        MapQuarterLogic mapQuarter = MapQuartersManager.Instance.GetMapQuarter(m_QuarterId);
        if (mapQuarter != null)
        {
            return mapQuarter.gameObject;
        }
        return null;
    }

    protected override Camera FindCamera()
    {
        return GameManager.Instance.m_MapCamera.m_CameraComponent;
    }

    protected override void StartAction()
    {
        GameObject objectToFocus = FindTarget();
        if (objectToFocus != null)
        {
            GameManager.Instance.m_MapCamera.StartFocusing(objectToFocus.transform.position);
        }
    }

    protected override float GetButtonSize()
    {
        return m_WaitForClickMode ? 10.0f : 0.08f;
    }

    protected override float GetFocusSize()
    {
        return m_WaitForClickMode ? 10.0f : 0.08f;
    }

    protected override Vector2 GetArrowViewportOffset()
    {
        return new Vector2(0, 0.04f);
    }

    protected override void ClickAction()
    {
        if (!m_WaitForClickMode)
            base.ClickAction();
    }

    private int m_QuarterId;
    private bool m_WaitForClickMode;
}
