/*
 * Keeps the registry of route nodes, routes and route views, each in a list for ordered iteration
 * and a dictionary for lookup by id, and drives route ticking and saving. Registration ignores
 * nulls and duplicate ids, so each list and its lookup stay in step. It also runs a route
 * selection mode. ActivateSelectionMode highlights the candidate routes. The mode ends through
 * DeactivateSelectionMode, a click in LateUpdate, or ProcessRouteSelection, which then opens the
 * window that matches the chosen route's state. Only routes that are not Available are saved,
 * while Restore hands data to every registered route.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class RouteManager : BaseManager, IStorable, ITickable
{
	public event Action SelectionModeActivated;
	public event Action SelectionModeDeactivated;

    private List<IRouteNode> m_Nodes = new List<IRouteNode>();
    private List<RouteLogic> m_Routes = new List<RouteLogic>();
	private List<RouteView> m_RouteViews = new List<RouteView>();
    private Dictionary<int, IRouteNode> m_NodesLookup = new Dictionary<int, IRouteNode>();
    private Dictionary<int, RouteLogic> m_RoutesLookup = new Dictionary<int, RouteLogic>();
	private Dictionary<int, RouteView> m_RouteViewsLookup = new Dictionary<int, RouteView>();
	/// <summary>
	/// When false, LateUpdate no longer ends selection mode on a click, and only an explicit
	/// DeactivateSelectionMode call does.
	/// </summary>
	private bool m_DeactivateSelectionModeOnClickEnabled = true;

    public static RouteManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<RouteManager>() : null; }
    }

	/*
	 * properties
	 */

    public IEnumerable<RouteLogic> Routes
    {
        get { return m_Routes; }
    }

	public IEnumerable<RouteView> RouteViews
	{
		get { return m_RouteViews; }
	}

	public IEnumerable<IRouteNode> RouteNodes
	{
		get { return m_Nodes; }
	}

	public bool DeactivateSelectionModeOnClickEnabled
	{
		get
		{
			return m_DeactivateSelectionModeOnClickEnabled;
		}
		set
		{
			m_DeactivateSelectionModeOnClickEnabled = value;
		}
	}

	/*
	 * methods
	 */

    public override void Init()
    {
        base.Init();

		SelectionModeActive = false;
    }

	protected virtual void LateUpdate()
	{
		if (SelectionModeActive && DeactivateSelectionModeOnClickEnabled)
		{
			// if mouse click and timer expired
			if (SelectionModeActiveElapsed > 0.5f && FrameInputTrigger.ClickTriggered)
			{
				DeactivateSelectionMode();
			}
		}
	}
	
	public void RegisterNode(IRouteNode node)
    {
		if (node != null && !m_NodesLookup.ContainsKey(node.Id))
		{
			m_Nodes.Add (node);
			m_NodesLookup[node.Id] = node;
		}	
    }

    public void RegisterRoute(RouteLogic route)
	{
		if (route != null && !m_RoutesLookup.ContainsKey(route.Id))
		{
			// Routes without control points are never registered. GetRoute returns null for them,
			// and they are neither ticked nor saved.
			if (route.RouteProfile.m_ControlPoints.Count > 0) {
				m_Routes.Add (route);
				m_RoutesLookup [route.Id] = route;
			}
		}
    }

	/// <summary>
	/// Running counter for route view depth. It starts at -1000 and grows by one per registered
	/// view.
	/// </summary>
	private float m_RouteDisplayLayer = -1000f;
	
	public void RegisterRouteView(RouteView view)
	{
		if (view != null && !m_RouteViewsLookup.ContainsKey(view.RouteLogic.Id))
		{
			// cascade all routes, so that no z buffer clashes are possible
			view.m_RouteDisplayLayer = 0.3f * m_RouteDisplayLayer;
			// The first view gets 0.3 * -1000 = -300, the second -299.7, the third -299.4, so
			// consecutive views sit 0.3 apart.
			m_RouteDisplayLayer += 1f;

			m_RouteViews.Add(view);
			// Views are keyed by their route's id, so FindRouteView takes a route id, not a view
			// id.
			m_RouteViewsLookup[view.RouteLogic.Id] = view;
		}
	}
	
	public RouteLogic GetRoute(int id)
	{
		RouteLogic route;
		if (m_RoutesLookup.TryGetValue(id, out route))
		{
			return route;
		}

		return null;
	}

	public IRouteNode GetRouteNode(int id)
	{
		IRouteNode node;
		if (m_NodesLookup.TryGetValue(id, out node))
		{
			return node;
		}
		
		return null;
	}
	
	public RouteView FindRouteView(int routeId)
	{
		RouteView routeView;
		if (m_RouteViewsLookup.TryGetValue(routeId, out routeView))
		{
			return routeView;
		}
		
		return null; 
	}

    public void Tick(float deltaTime)
    {
        // Count is read once, so a route registered during a tick is first ticked on the next
        // call.
        for (int i = 0, imax = m_Routes.Count; i < imax; i++)
            m_Routes[i].Tick(deltaTime);
    }

    #region IStorable Members

    public void Store(Dictionary<string, object> gameData)
	{
		if (gameData == null) 
		{
			return;
		}

		var routes = new Dictionary<string, object>();

        foreach(var route in Routes)
        {
            // Available routes are not written. On Restore they receive whatever GetData returns
            // for an id that is not in the save.
            if(route.State != RouteState.Available)
            {
                var routeData = new Dictionary<string, object>();
                route.Store(routeData);

                routes[route.Id.ToString()] = routeData;
            }
        }

        gameData["routes"] = routes;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		// A null argument is treated as an empty save, so every route is still restored, from
		// whatever GetData yields for missing keys.
		if(gameData == null)
		    gameData = new Dictionary<string, object>();

        var routesData = gameData.GetData("routes");
		foreach(var route in Routes)
		{
            var routeData = routesData.GetData(route.Id.ToString());
			route.Restore(routeData);
		}

		return true;
	}

	#endregion

	/*
	 * selection mode
	 */

	public bool SelectionModeActive { get; private set; }
	public float SelectionModeActivationTime { get; private set; }
	/// <summary>
	/// Uses unscaled real time, matching how SelectionModeActivationTime is set.
	/// </summary>
	public float SelectionModeActiveElapsed { get { return Time.realtimeSinceStartup - SelectionModeActivationTime; }}

	public void ActivateSelectionMode(List<RouteLogic> routes)
	{
		// Does nothing if the mode is already on or there are no candidates, so the events fire
		// once per activation.
		if (!SelectionModeActive && routes.Count > 0) 
		{
			// reset all routes
			foreach (var routeView in RouteViews)
				routeView.DisplayMode = RouteDisplayMode.Normal;

			// activate possible routes
			foreach (var route in routes)
			{
				var routeView = FindRouteView(route.Id);
				routeView.DisplayMode = RouteDisplayMode.MapSelecting;
			}

			// hide all info windows
			var layerSplitter = GUIManager.Instance.GetLayer(InterfaceLayer.InfoLayer).GetComponent<UILayerSplitter>();
			if (layerSplitter != null)
			{
				layerSplitter.SplitChildren();
			}

			// The state is set before SelectionModeActivated fires, so handlers already see the
			// mode as active.
			SelectionModeActive = true;
			SelectionModeActivationTime = Time.realtimeSinceStartup;

			if (SelectionModeActivated != null)
			{
				SelectionModeActivated();
			}

			GlobalEventManager.Instance.RiseEvent(GlobalEvent.ActivateSelectionRoute);
		}
	}

	public void DeactivateSelectionMode()
	{
		if (SelectionModeActive)
		{
			// Clearing the flag first makes a nested call from an event handler return at once.
			SelectionModeActive = false;

			// show all routes
			foreach (var routeView in RouteViews)
				routeView.DisplayMode = RouteDisplayMode.Normal;

			if (SelectionModeDeactivated != null)
			{
				SelectionModeDeactivated();
			}

			GlobalEventManager.Instance.RiseEvent(GlobalEvent.ShowGlobalMap);
		}
	}

	/*
	 * selection mode route managing
	 */
	
	public void ProcessRouteSelection(RouteLogic route)
	{
		// Selection mode ends before any window opens, whatever the route's state.
		DeactivateSelectionMode();

		// [StateCheck] from this point route is free or works
		if(route.State == RouteState.Available)
		{
			RequestStartBuilding(route);
		}
		else if(route.State == RouteState.Working)
		{
			// if have no fully upgrades, show upgrade window
			if (route.Level < route.GetMaxLevel() )		// can upgrade further?
			{
				RequestStartUpgrading(route);			// upgrade!
			}
			else if (route.TransportType == TransportType.Train)	// if not a caravan, downgrade!
			{
				// A working route at its maximum level that is not a train opens no window at all.
				RequestDowngrade(route);
			}
		}
		else if(route.State == RouteState.Building)
		{
			// [StateCheck]
			RequestFinishBuilding(route);
		}
		else if(route.State == RouteState.Upgrading)
		{
			// [StateCheck]
			RequestFinishUpgrading(route);
		}
	}
	
	public void RequestStartBuilding(RouteLogic route)
	{
		// The check result converts to bool for success. On failure, its message and fix action
		// fill the info window.
		var checkResult = route.CheckStartBuilding();

		if ((bool)checkResult)
		{
			// [StateCheck]
			Vector3 focusPoint = route.GetPoint(0.5f).m_Position; 
			
			// The camera focuses on the route point at parameter 0.5 before the build window
			// opens.
			GameManager.Instance.m_MapCamera.StartFocusing(focusPoint);
			
			WindowsManager.Instance.OpenWindow("UIRouteBuildWindow", route);
		}
		else	// if we don't have free slots, we can't start building a new route
		{
			// [StateCheck]
			var infoWindowData = new UIInfoWindow.ContextData()
			{
				m_Message = checkResult.m_Message,
				m_ButtonText = checkResult.m_FixActionMessage,
				m_ButtonAction = checkResult.m_FixAction,
			};
			WindowsManager.Instance.OpenWindow("UIInfoWindow", infoWindowData);
		}
	}
	
	/// <summary>
	/// Finishing a build and finishing an upgrade open the same window, with the route as context.
	/// </summary>
	public void RequestFinishBuilding(RouteLogic route)
	{
		// [StateCheck]
		WindowsManager.Instance.OpenWindow("UIRapidWindow", route);
    }
	
	public void RequestStartUpgrading(RouteLogic route)
	{
		// [StateCheck]
		var contextData = new UIUpgradeRouteWindow.ContextData
		{
			m_Route = route
		};
		
		WindowsManager.Instance.OpenWindow("UIUpgradeRouteWindow", contextData);
    }

	public void RequestDowngrade(RouteLogic route)
	{
		WindowsManager.Instance.OpenWindow("UIRouteDestroyWindow", route);
	}
	
	public void RequestFinishUpgrading(RouteLogic route)
	{
		WindowsManager.Instance.OpenWindow("UIRapidWindow", route);
	}

    public RouteLogic[] FindAdjacentRoutes(RouteLogic route)
    {
        // Only routes that end in a mine have neighbours. These are routes that share this route's
        // head node and end in a mine of the same group, excluding the route itself. Any other
        // tail gives an empty array.
        if (route.TailNode is MineLogic)
        {
            int mineGroupId = (route.TailNode as MineLogic).GroupId;
            return Routes.Where(arg => arg != route && arg.HeadNode == route.HeadNode && arg.TailNode is MineLogic && (arg.TailNode as MineLogic).GroupId == mineGroupId).ToArray();
        }
        else
        {
            return new RouteLogic[0];
        }
    }
}
