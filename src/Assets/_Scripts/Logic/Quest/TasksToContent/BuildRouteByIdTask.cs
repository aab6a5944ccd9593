/*
 * Tracks a quest goal of getting one route, found by id, into the working state, and guides the
 * player toward it. OnActivated subscribes to that route's state changes when the route exists and
 * checks at once. Each change re-runs CheckCondition until OnCompleted looks the route up again
 * and unsubscribes. OnShowGuide first sends the player to a closed map zone at either end of the
 * route. Otherwise it queues either a rapid-completion guide, for a route whose view has a service
 * transport, or a build guide, and starts the queue.
 */
using UnityEngine;

public class BuildRouteByIdTask : QuestTask
{
    int m_TargetRouteId;

    public BuildRouteByIdTask(BuildRouteByIdTaskItem item)
        : base(item)
    {
        m_TargetRouteId = item.m_TargetRouteId;
    }

    protected override void OnActivated()
    {
        // A route missing at activation gets no subscription, so only this first check runs for
        // it.
        RouteLogic route = RouteManager.Instance.GetRoute(m_TargetRouteId);
        if (route != null)
            route.StateChanged += OnRouteStateChanged;

        CheckCondition();
    }

    protected override void OnCompleted()
    {
        RouteLogic route = RouteManager.Instance.GetRoute(m_TargetRouteId);
        if (route != null)
            route.StateChanged -= OnRouteStateChanged;
    }

    void OnRouteStateChanged(RouteLogic route, RouteState state)
    {
        CheckCondition();
    }

    void CheckCondition()
    {
        RouteLogic route = RouteManager.Instance.GetRoute(m_TargetRouteId);
        // Progress is all or nothing: a working route reports the full TargetValue at once.
        if (route != null && route.State == RouteState.Working)
            IncreaseValue(TargetValue);
    }

   /// <summary>
   /// Показывает гайд по квесту сразу, удаляя все предыдущие
   /// </summary>
   public override void ShowGuide()
   {
       // Existing guides are cleared before OnShowGuide queues new ones, so the new steps are not
       // removed along with them.
       GUIManager.Instance.m_Pointer.RemoveAllGuide();
       OnShowGuide();
   }

	/// <summary>
    /// Запускает последователбность экшенов, подсвечивая необходимые объекты одни за другими, чтобы помочь игроку выполнить квест
    /// </summary>
   public override void OnShowGuide()
   {
       RouteLogic route = RouteManager.Instance.GetRoute(m_TargetRouteId);
       if (route == null)
           return;

       GlobalMapZone headMapZone = ExtractGlobalMapZone(route.HeadNode);
       GlobalMapZone tailMapZone = ExtractGlobalMapZone(route.TailNode);

	   // An end that is neither a city nor a mine has no zone and counts as open.
	   bool isHeadGlobalZoneClosed = (headMapZone != null) && (!headMapZone.Opened);
       bool isTailGlobalZoneClosed = (tailMapZone != null) && (!tailMapZone.Opened);

	   if (isHeadGlobalZoneClosed || isTailGlobalZoneClosed)
       {
            // The head zone is tried first. When neither closed end has an opened neighbour, no
            // guide is given, and in either case the method returns without building the action
            // queue.
            if ((isHeadGlobalZoneClosed) && (headMapZone.AnyNeighbourZoneOpened()))
            {
                Guide.FindGlobalMapZone(headMapZone);
            }
            else if ((isTailGlobalZoneClosed) && (tailMapZone.AnyNeighbourZoneOpened()))
            {
                Guide.FindGlobalMapZone(tailMapZone);
            }
	
			return;
	   }

       ActionQueue queue = ActionQueue.CreateActionQueue();

       if (CityScreenManager.Instance.m_cityScreen != null)
       {
           ActionHighlightGuiButton actionHighlightGuiButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
           actionHighlightGuiButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
           queue.AddAction(actionHighlightGuiButton);
       }

       RouteView routeView = RouteManager.Instance.FindRouteView(route.Id);
       // A route view with a service transport gets the transport highlighted and the rapid guide,
       // keyed by the route id, with no ShowAgain step.
       if (routeView != null && routeView.ServiceTransport != null)
       {
           if (WindowsManager.Instance.ActiveWindow == null)
           {
               ActionHighlightObjects actionHighlightObj = BaseAction.CreateAction<ActionHighlightObjects>();
               actionHighlightObj.m_HighlightObjercts = new[] { routeView.ServiceTransport };
               queue.AddAction(actionHighlightObj);
           }

           ActionSendMessageToWindow actionRapidBuild = BaseAction.CreateAction<ActionSendMessageToWindow>();
           actionRapidBuild.m_WindowTypeNames.Add("UIRapidWindow");
           actionRapidBuild.m_Messages.Add("ShowRapidGuide");
           actionRapidBuild.m_ItemIDs.Add(m_TargetRouteId);
           queue.AddAction(actionRapidBuild);

           queue.StartQueue();
       }
       else
       {
           if (WindowsManager.Instance.ActiveWindow == null)
           {
               // The build-road button is highlighted only when route selection mode is not
               // already on.
               if (!RouteManager.Instance.SelectionModeActive)
               {
                   ActionHighlightGuiButton actionHighlightBuildRouteBtn = BaseAction.CreateAction<ActionHighlightGuiButton>();
                   actionHighlightBuildRouteBtn.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_BuildRoadButton;
                   queue.AddAction(actionHighlightBuildRouteBtn);
               }

               ActionHighlightRoadShield actionHighlightRoad = BaseAction.CreateAction<ActionHighlightRoadShield>();
               actionHighlightRoad.Routes = new[] { route };
               queue.AddAction(actionHighlightRoad);

               // The map-side steps end with a dummy step tied to GlobalEvent.ShowGlobalMap. All
               // of them are skipped while a window is open, which leaves only the window steps.
               ActionDummy action = BaseAction.CreateAction<ActionDummy>();
               action.GlobalEvent = GlobalEvent.ShowGlobalMap;
               queue.AddAction(action);
           }

           ActionSendMessageToWindow actionRoadBuild = BaseAction.CreateAction<ActionSendMessageToWindow>();
           actionRoadBuild.m_WindowTypeNames.Add("UIRouteBuildWindow");
           actionRoadBuild.m_Messages.Add("ShowBuildGuide");
           actionRoadBuild.m_ItemIDs.Add(m_TargetRouteId);
           queue.AddAction(actionRoadBuild);

           ActionShowAgain actionShowAgain = BaseAction.CreateAction<ActionShowAgain>();
           actionShowAgain.m_Task = this;
           queue.AddAction(actionShowAgain);

           queue.StartQueue();
       }
   }

   /// <summary>
   /// Maps a route end to its global map zone for cities and mines. Any other object, or null,
   /// gives null because the type checks fail.
   /// </summary>
   private static GlobalMapZone ExtractGlobalMapZone(object obj)
   {
       if (obj is CityLogic)
           return ((CityLogic)obj).MapZone;

       if (obj is MineLogic)
           return ((MineLogic) obj).MapZone;

       return null;
   }
}
