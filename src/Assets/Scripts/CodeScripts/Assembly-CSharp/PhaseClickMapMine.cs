/*
 * Tutorial click step on the active mine of one mine group on the map. The arrow and button sit on
 * the mine sprite's shield position, while FindMessageTarget returns the mine's own object.
 * StartAction moves the map camera to the shield position. In wait-for-click mode, button and
 * focus sizes grow to 10 and no click is forwarded. Otherwise they are 0.14 and 0.08.
 */
using UnityEngine;

public class PhaseClickMapMine : PhaseClick
{
    public PhaseClickMapMine(int mineGroupId, bool waitForClickMode = false)
    {
        m_MineGroupId = mineGroupId;
        m_WaitForClickMode = waitForClickMode;
    }

    protected override GameObject FindTarget()
    {
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
        if (mineGroup != null && mineGroup.ActiveMine != null)
        {
            MineMapSprite mineMapSprite = mineGroup.ActiveMine.GetComponent<MineMapSprite>();
            if (mineMapSprite != null)
            {
                return mineMapSprite.ShieldPosition.gameObject;
            }
        }

        return null;
    }

    protected override GameObject FindMessageTarget()
    {
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
        if (mineGroup != null && mineGroup.ActiveMine != null)
        {
            return mineGroup.ActiveMine.gameObject;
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
        return m_WaitForClickMode ? 10.0f : 0.14f;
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
        // The click is passed on by SendMessage to the mine object, not through the base click
        // action. If the group or its active mine is gone, nothing is sent.
        GameObject mine = FindMessageTarget();
        if (!m_WaitForClickMode && mine != null)
            mine.SendMessage("OnClick");
    }

    private int m_MineGroupId;
    private bool m_WaitForClickMode;
}
