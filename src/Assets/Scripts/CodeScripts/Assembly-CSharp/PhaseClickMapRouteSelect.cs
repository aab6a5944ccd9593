/*
 * Tutorial click step that points at the selecting panel of a route from one mine group's active
 * mine. It picks the first route whose head and tail nodes are both available and whose state is
 * not Working. StartAction runs the same search and moves the map camera to the point GetPoint
 * returns for 0.5 on that route. The target is looked up through the interface camera, not the map
 * camera.
 */
using System.Linq;
using UnityEngine;

public class PhaseClickMapRouteSelect : PhaseClick
{
    public PhaseClickMapRouteSelect(int mineGroupId)
    {
        m_MineGroupId = mineGroupId;
    }

    protected override GameObject FindTarget()
    {
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
        if (mineGroup != null && mineGroup.ActiveMine != null && mineGroup.ActiveMine.Routes != null)
        {
            var mineRoute = mineGroup.ActiveMine.Routes.FirstOrDefault(r => r.HeadNode.IsAvailable && r.TailNode.IsAvailable && r.State != RouteState.Working);
            if (mineRoute != null)
            {
                RouteView mineRouteView = mineRoute.GetComponent<RouteView>();
                if (mineRouteView != null)
                {
                    return mineRouteView.SelectingPanel.gameObject;
                }
            }
        }

        // Null when the group, its active mine, its route list, a matching route or that route's
        // RouteView is missing.
        return null;
    }

    protected override void StartAction()
    {
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
        if (mineGroup != null && mineGroup.ActiveMine != null && mineGroup.ActiveMine.Routes != null)
        {
            var mineRoute = mineGroup.ActiveMine.Routes.FirstOrDefault(r => r.HeadNode.IsAvailable && r.TailNode.IsAvailable && r.State != RouteState.Working);
            if (mineRoute != null)
            {
                GameManager.Instance.m_MapCamera.StartFocusing(mineRoute.GetPoint(0.5f, false).m_Position);
            }
        }
    }

    protected override Camera FindCamera()
    {
        return GUIManager.Instance.m_InterfaceCamera;
    }

    private int m_MineGroupId;
}
