/*
 * Tracks a quest goal of getting the routes attached to one mine group into the Working state, and
 * walks the player towards building the next one. The constructor gathers the routes once.
 * Activation subscribes to each route's state changes and recounts on every change, and completion
 * unsubscribes. The guide picks one route that can be built, then queues highlight and
 * window-message actions for it.
 */
using System.Collections.Generic;
using System.Linq;

public class BuildRouteByMineGroupTask : QuestTask
{
    /// <summary>
    /// Routes of every mine in the target group, with duplicates removed; it stays empty when the
    /// group id is not found.
    /// </summary>
    private List<RouteLogic> m_Routes = new List<RouteLogic>();
    private MineGroupLogic m_mineGroup;

    public BuildRouteByMineGroupTask(BuildRouteByMineGroupTaskItem item)
        : base(item)
    {
        MineGroupLogic mineGroup = MineManager.Instance.GetMineGroup(item.m_TargetMineGroupId);
        if (mineGroup != null)
        {
            this.m_mineGroup = mineGroup;
            foreach (MineLogic logic2 in this.m_mineGroup.Mines)
            {
                this.m_Routes.AddRange(logic2.Routes);
            }
            // Two mines in the group can share a route, so Distinct keeps that route from being
            // watched or counted twice.
            this.m_Routes = new List<RouteLogic>(this.m_Routes.Distinct());
        }
    }

    /// <summary>
    /// Progress is the number of Working routes, recounted from scratch. The delta to the current
    /// Value is passed, and it is negative when a route leaves Working. Example: 3 routes working
    /// while Value is 1 passes 2.
    /// </summary>
    private void CheckCondition()
    {
        int num = this.m_Routes.Count<RouteLogic>(r => (r.State == RouteState.Working));
        base.IncreaseValue(num - base.Value);
    }

    protected override void OnActivated()
    {
        foreach (RouteLogic logic in this.m_Routes)
        {
            logic.StateChanged += new System.Action<RouteLogic, RouteState>(this.OnRouteStateChanged);
        }
        // Counts right away, so routes that were already working before activation are included
        // without waiting for a state change.
        this.CheckCondition();
    }

    protected override void OnCompleted()
    {
        foreach (RouteLogic logic in this.m_Routes)
        {
            // A new delegate over the same instance and method compares equal, so this removes the
            // handler added in OnActivated.
            logic.StateChanged -= new System.Action<RouteLogic, RouteState>(this.OnRouteStateChanged);
        }
    }

    public override void OnShowGuide()
    {
        // No guide is built while any window is open.
        if (WindowsManager.Instance.ActiveWindow != null)
        {
            return;
        }
        List<RouteLogic> list = new List<RouteLogic>();
        foreach (MineLogic logic in this.m_mineGroup.Mines)
        {
            // Routes of mines still in Preview are left out, so the guide never points at a route
            // for a mine the player cannot see yet.
            if (logic.State != MineState.Preview)
            {
                list.AddRange(logic.Routes);
            }
        }
        list = new List<RouteLogic>(list.Distinct());
        RouteLogic routeToBuild = null;
        foreach (RouteLogic logic2 in list)
        {
            // An end node that is null counts as available. A Preview route ends the search at
            // once. The first Building route is kept only as a fallback, and it also ends the
            // search when the target is a single route. Example: with [Building A, Preview B] and
            // TargetValue 2, A is kept, then B replaces it and the loop stops.
            if ((((logic2.HeadNode == null) || logic2.HeadNode.IsAvailable) && ((logic2.TailNode == null) || logic2.TailNode.IsAvailable)) && ((logic2.State == RouteState.Preview) || (logic2.State == RouteState.Building)))
            {
                if (logic2.State == RouteState.Preview)
                {
                    routeToBuild = logic2;
                    break;
                }
                if ((logic2.State == RouteState.Building) && (routeToBuild == null))
                {
                    routeToBuild = logic2;
                    if (base.TargetValue == 1)
                    {
                        break;
                    }
                }
            }
        }
        if (routeToBuild != null)
        {
            RouteView routeView = RouteManager.Instance.FindRouteView(routeToBuild.Id);
            UnityEngine.GameObject objectToHighlight = null;
            if (routeView != null)
            {
                // If the route has a service transport view, the guide points the player at that
                // transport rather than at building.
                objectToHighlight = routeView.ServiceTransport;
            }
            ActionQueue queue = ActionQueue.CreateActionQueue();
            if (CityScreenManager.Instance.m_cityScreen != null)
            {
                ActionHighlightGuiButton action = BaseAction.CreateAction<ActionHighlightGuiButton>();
                action.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
                queue.AddAction(action);
            }
            if (objectToHighlight != null)
            {
                if (WindowsManager.Instance.ActiveWindow == null)
                {
                    ActionHighlightObjects objects = BaseAction.CreateAction<ActionHighlightObjects>();
                    objects.m_HighlightObjercts = new UnityEngine.GameObject[] { objectToHighlight };
                    queue.AddAction(objects);
                }
                ActionSendMessageToWindow window = BaseAction.CreateAction<ActionSendMessageToWindow>();
                window.m_WindowTypeNames.Add("UIRapidWindow");
                window.m_Messages.Add("ShowRapidGuide");
                for (int i = 0; i < list.Count; i++)
                {
                    // Every candidate route's ID is sent, not only the chosen route's.
                    window.m_ItemIDs.Add(list[i].ID);
                }
                queue.AddAction(window);
                queue.StartQueue();
            }
            else
            {
                if (WindowsManager.Instance.ActiveWindow == null)
                {
                    // The build-road button is only highlighted when route selection mode is not
                    // already on.
                    if (!RouteManager.Instance.SelectionModeActive)
                    {
                        ActionHighlightGuiButton button2 = BaseAction.CreateAction<ActionHighlightGuiButton>();
                        button2.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_BuildRoadButton;
                        queue.AddAction(button2);
                    }
                    ActionHighlightRoadShield shield = BaseAction.CreateAction<ActionHighlightRoadShield>();
                    shield.Routes = new RouteLogic[] { routeToBuild };
                    queue.AddAction(shield);
                    ActionDummy dummy = BaseAction.CreateAction<ActionDummy>();
                    dummy.GlobalEvent = global::GlobalEvent.ShowGlobalMap;
                    queue.AddAction(dummy);
                }
                ActionSendMessageToWindow window2 = BaseAction.CreateAction<ActionSendMessageToWindow>();
                window2.m_WindowTypeNames.Add("UIRouteBuildWindow");
                window2.m_Messages.Add("ShowBuildGuide");
                for (int j = 0; j < list.Count; j++)
                {
                    window2.m_ItemIDs.Add(list[j].ID);
                }
                queue.AddAction(window2);
                // Only this build branch re-queues the task to show its guide again afterwards.
                ActionShowAgain action = BaseAction.CreateAction<ActionShowAgain>();
                action.m_Task = this;
                queue.AddAction(action);
                queue.StartQueue();
            }
        }
    }

    public override void ShowGuide()
    {
        // Existing guide pointers are cleared first, so the new highlights are not drawn next to
        // old ones.
        GUIManager.Instance.m_Pointer.RemoveAllGuide();
        this.OnShowGuide();
    }

    private void OnRouteStateChanged(RouteLogic route, RouteState state)
    {
        this.CheckCondition();
    }
}
