/*
 * Tutorial step that focuses on a working train route of one mine group's active mine without
 * acting on a click. FindTarget takes the first route whose head and tail nodes are available and
 * whose state is Working, keeps it only if it is a TrainRouteLogic with segments, and targets its
 * middle segment. StartAction moves the map camera to the point GetPoint returns for 0.5 on that
 * route. Focus and button sizes are 10, the arrow points down, and ClickAction does nothing.
 */
using System.Linq;
using UnityEngine;

public class PhaseFocusMapTrainRoute : PhaseClick
{
    public PhaseFocusMapTrainRoute(int mineGroupId)
    {
        m_MineGroupId = mineGroupId;
    }

    protected override GameObject FindTarget()
    {
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
        if (mineGroup != null && mineGroup.ActiveMine != null && mineGroup.ActiveMine.Routes != null)
        {
            var mineRoute = mineGroup.ActiveMine.Routes.FirstOrDefault(r => r.HeadNode.IsAvailable && r.TailNode.IsAvailable && r.State == RouteState.Working) as TrainRouteLogic;
            if (mineRoute != null && mineRoute.Segments.Length > 0)
            {
                // Integer halving picks the middle segment: 5 segments give index 2, and 4
                // segments also give index 2.
                int segmentIndex = mineRoute.Segments.Length / 2;
                return mineRoute.Segments[segmentIndex].gameObject;
            }
        }

        return null;
    }

    protected override void StartAction()
    {
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(m_MineGroupId);
        if (mineGroup != null && mineGroup.ActiveMine != null && mineGroup.ActiveMine.Routes != null)
        {
            var mineRoute = mineGroup.ActiveMine.Routes.FirstOrDefault(r => r.HeadNode.IsAvailable && r.TailNode.IsAvailable && r.State == RouteState.Working);
            if (mineRoute != null)
            {
                GameManager.Instance.m_MapCamera.StartFocusing(mineRoute.GetPoint(0.5f, false).m_Position);
            }
        }
    }

    protected override Camera FindCamera()
    {
        return GameManager.Instance.m_MapCamera.m_CameraComponent;
    }

    protected override void ClickAction()
    {
    }

    protected override float GetFocusSize()
    {
        return 10.0f;
    }

    protected override float GetButtonSize()
    {
        return 10.0f;
    }

    protected override TutorialArrowStyle GetArrowStyle()
    {
        return TutorialArrowStyle.Down;
    }

    private int m_MineGroupId;
}
