/*
 * Wires the bottom-right HUD buttons (depot, road building, contracts, events and the global map)
 * and keeps their sprites in step with route and city-screen selection modes. Whether the default
 * location is loaded decides what the global map and events buttons do. Once the game starts,
 * transport and contract events only mark the panel dirty. Update then runs Refresh at most once
 * per frame to show or hide the broken-transport warning icon. CallEvent forwards named UI events
 * from a test script to the buttons.
 */
using System.Linq;

using LorvoRiaUtils.Enumerations;

using UnityEngine;

public class BottomRightPanel : MonoBehaviour, ITestScriptEntity
{
	/// <summary>
	/// Id of the quarter looked up to offer building the control center from the contracts button.
	/// </summary>
	public const int CONTRACT_ICON_UNLOCK_QUARTER_ID = 2576;

	public UIBaseButton m_ContractsButton;
	public UIBaseButton m_GlobalMapButton;
	public UIBaseButton m_BuildRoadButton;
	public UIBaseButton m_InstanceButton;
	public UIBaseButton m_DepoButton;
	public GameObject m_WarningIcon;
	public GameObject m_TntButtonSprite;
	public GameObject m_RoadButtonSprite;
	public GameObject m_RouteButtonActiveSprite;
	public GameObject m_RouteButtonInactiveSprite;
	public GameObject m_ToMapSprite;
	public GameObject m_ToLocationSprite;

	/// <summary>
	/// Dirty flag set by transport and contract events and cleared by Refresh, so a burst of events
	/// costs one update.
	/// </summary>
	private bool m_RefreshFlag = false;

	/// <summary>
	/// Optional tooltip on the road button, re-keyed when the city screen opens or closes.
	/// </summary>
	private UITextTooltip m_RoadTooltip;

	private void Awake()
	{
		m_DepoButton.OnButtonClick += OnDepoButtonClick;
		m_BuildRoadButton.OnButtonClick += OnBuildRoadButtonClick;
		m_ContractsButton.OnButtonClick += OnContractButtonClick;

		// Initial sprites follow the route manager's current selection mode; the road sprite is
		// shown rather than the TNT one.
		m_RouteButtonInactiveSprite.SetActive(!RouteManager.Instance.SelectionModeActive);
		m_RouteButtonActiveSprite.SetActive(RouteManager.Instance.SelectionModeActive);
		m_RoadButtonSprite.SetActive(true);
		m_TntButtonSprite.SetActive(false);

		RouteManager.Instance.SelectionModeActivated += OnRouteSelectionModeActivated;
		RouteManager.Instance.SelectionModeDeactivated += OnRouteSelectionModeDeactivated;
		CityScreenManager.Instance.OnSelectionModeChanged += OnSelectionModeChanged;
		CityScreenManager.Instance.OnEnableCityScreen += OnEnableCityScreen;

		m_RoadTooltip = m_BuildRoadButton.gameObject.GetComponent<UITextTooltip>();

		// In the default location the events and global map buttons have separate handlers.
		if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
		{
			m_InstanceButton.OnButtonClick += OnInstanceButtonClick;
			m_GlobalMapButton.OnButtonClick += OnGlobalMapButtonClick;
		}
		else
		{
			// Outside the default location the global map button runs the events handler, which
			// then loads the default location. The events button loses its highlight and has its
			// sprites greyed, and it gets no click handler.
			m_GlobalMapButton.OnButtonClick += OnInstanceButtonClick;
			var button = m_InstanceButton.gameObject.GetComponent<UIButtonHighlight>();
			button.enabled = false;
			var sprites = m_InstanceButton.gameObject.GetComponentsInChildren<UISprite>().ToList();

			foreach (var sprite in sprites)
			{
				sprite.color = Color.gray;
			}
		}
	}

	private void OnDepoButtonClick(UIBaseControl obj)
	{
		WindowsManager.Instance.OpenWindow("UIDepoWindow", null, true);
	}

	private void OnRouteSelectionModeActivated()
	{
		m_RouteButtonActiveSprite.SetActiveAndUpdateWidgets(true);
		m_RouteButtonInactiveSprite.SetActiveAndUpdateWidgets(false);
	}

	private void OnRouteSelectionModeDeactivated()
	{
		m_RouteButtonInactiveSprite.SetActiveAndUpdateWidgets(true);
		m_RouteButtonActiveSprite.SetActiveAndUpdateWidgets(false);
	}

	/// <summary>
	/// On the city screen the road button shows the TNT sprite and the quarter-destroy tooltip; on
	/// the map it shows the road sprite and tooltip.
	/// </summary>
	private void OnEnableCityScreen(CityScreenLogic arg1, bool EnableCS)
	{
		if (EnableCS)
		{
			m_TntButtonSprite.SetActiveAndUpdateWidgets(true);
			m_RoadButtonSprite.SetActiveAndUpdateWidgets(false);
		}
		else
		{
			m_RoadButtonSprite.SetActiveAndUpdateWidgets(true);
			m_TntButtonSprite.SetActiveAndUpdateWidgets(false);
		}

		if (m_RoadTooltip != null)
			m_RoadTooltip.m_LocalizationKey = EnableCS ? "quarter_destroy_window_caption" : "gui_road";
	}

	/// <summary>
	/// City-screen selection mode reuses the route handlers, so one pair of active and inactive
	/// sprites shows either mode.
	/// </summary>
	private void OnSelectionModeChanged(bool selection)
	{
		if (selection)
		{
			OnRouteSelectionModeActivated();
		}
		else
		{
			OnRouteSelectionModeDeactivated();
		}
	}

	private void OnInstanceButtonClick(UIBaseControl obj)
	{
		if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
		{
			// Prefers the first working multi-location and opens its start window with snow off;
			// with none, it opens the locations list.
			var location = LocationManager.Instance.Locations.FirstOrDefault(l => l.State == LocationState.Working && l.Item.m_LocationType == LocationType.Multi);

			if (location != null)
			{
				WindowsManager.Instance.OpenWindow(
					"UILocationStartWindow",
					new UILocationStartWindow.ContextData
					{
						m_Location = location,
						m_UseSnow = false
					},
					true);
			}
			else
			{
				WindowsManager.Instance.OpenWindow("UILocationsWindow", null, true);
			}
		}
		else
		{
			GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
		}
	}

	private void OnBuildRoadButtonClick(UIBaseControl obj)
	{
		// With no city screen open, the button toggles route selection. Inside a city it toggles
		// the city screen's own selection mode.
		if (CityScreenManager.Instance.m_cityScreen == null)
		{
			if (RouteManager.Instance.SelectionModeActive)
			{
				RouteManager.Instance.DeactivateSelectionMode();
			}
			else
			{
				var routes = new System.Collections.Generic.List<RouteLogic>();
				foreach (var route in RouteManager.Instance.Routes)
				{
					// Air routes are never offered for selection.
					if (route.RouteProfile.m_Type == RouteType.AirRoute)
						continue;

					// A route qualifies if it is working, not occupied, has a max level above 0
					// and its level is at most that max. It also qualifies if it is building or
					// upgrading. Example: a working route at level 2 with max 3 that is free is
					// added; the same route with max 0 is not.
					if ((route.State == RouteState.Working && !route.Occupied && route.Level <= route.GetMaxLevel() && route.GetMaxLevel() > 0) ||
						(route.State == RouteState.Building || route.State == RouteState.Upgrading))
					{
						routes.Add(route);
					}
					else if (route.State == RouteState.Planed && route.HeadNode.IsAvailable && route.TailNode.IsAvailable)
					{
						routes.Add(route);
					}
				}

				RouteManager.Instance.ActivateSelectionMode(routes);
			}
		}
		else
		{
			if (CityScreenManager.Instance.SelectionModeActive)
			{
				CityScreenManager.Instance.DeactivateSelectionMode();
			}
			else
			{
				CityScreenManager.Instance.ActivateSelectionMode();
			}
		}
	}

	private void OnContractButtonClick(UIBaseControl obj)
	{
		// Contracts only open once the control center is built; otherwise the player is pointed
		// toward building it.
		if (PlayerProfileManager.Instance.ControlCenterBuilded)
		{
			WindowsManager.Instance.OpenWindow("UIContractsWindow", string.Empty, true);
		}
		else
		{
			if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
			{
				BaseQuarterLogic controlCenterLogic = CityScreenManager.Instance.FindQuarter(CONTRACT_ICON_UNLOCK_QUARTER_ID);

				// If the quarter is not found, the click does nothing.
				if (controlCenterLogic != null)
				{
					UIInfoWindowEx.ContextData context = new UIInfoWindowEx.ContextData();
					context.m_Message = LocMan.GetStr("require_control_center");
					context.m_Buttons.Add(new UIInfoWindowExButton.ButtonData()
					{
						m_ButtonText = LocMan.GetStr("start_build"),
						m_ButtonAction = () =>
						{
							// The build guide is scheduled as a delayed action rather than run
							// inside the info window's button callback.
							DelayedActionController.Instance.SetDelayedAction(() => Guide.BuildQuarter(controlCenterLogic));
						}
					});
					WindowsManager.Instance.OpenWindow("UIInfoWindowEx", context);
				}
			}
			else
			{
				UIInfoWindowEx.ContextData context = new UIInfoWindowEx.ContextData();
				context.m_Message = LocMan.GetStr("require_control_center");
				context.m_Buttons.Add(new UIInfoWindowExButton.ButtonData()
				{
					m_ButtonText = LocMan.GetStr("start_build"),
					m_ButtonAction = () =>
					{
						// Outside the default location, the info window's button highlights the
						// global map button, which is this location's way back to the default
						// location.
						var destroyQueue = ActionQueue.CreateActionQueue();

						var highlightQueveeAction = BaseAction.CreateAction<ActionHighlightGuiButton>();
						highlightQueveeAction.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
						destroyQueue.AddAction(highlightQueveeAction);

						destroyQueue.StartQueue();
					}
				});
				WindowsManager.Instance.OpenWindow("UIInfoWindowEx", context);
			}
		}
	}

	private void Start()
	{
		GameManager.Instance.Started += OnGameStarted;
	}

	private void OnGameStarted()
	{
		var transportManager = TransportManager.Instance;

		// Unity's bool conversion on the manager skips these subscriptions when there is no live
		// instance.
		if (transportManager)
		{
			transportManager.ExploitController.Change += OnTransportSlotsChanged;
			transportManager.OnTransportRegister += OnTransportChanged;
			transportManager.OnTransportUnRegister += OnTransportChanged;

			transportManager.EngineBraked += OnTransportBrokenStateChanged;

			transportManager.OnWagonRepairStateChange += HandleOnWagonRepairStateChange;
			transportManager.RepairFinished += OnRepairFinished;
			transportManager.OnEngineRepairStarted += HandleOnEngineRepairStarted;
		}


		var contractManager = ContractManager.Instance;

		if (contractManager)
		{
			contractManager.OnContractExecuted += OnContractChanged;
			contractManager.OnContractCompleted += OnContractChanged;
			contractManager.OnContractRegister += OnContractChanged;
			contractManager.OnContractUnregister += OnContractChanged;
		}

		// Forces one refresh on the next frame so the warning icon is correct from the start.
		m_RefreshFlag = true;
	}

	private void HandleOnEngineRepairStarted(TransportEngine obj)
	{
		m_RefreshFlag = true;
	}

	private void HandleOnWagonRepairStateChange(IRepairableItem arg1, RepairState arg2)
	{
		m_RefreshFlag = true;
	}

	private void OnRepairFinished(IRepairableItem obj)
	{
		m_RefreshFlag = true;
	}

	private void OnTransportBrokenStateChanged(TransportEngine sender)
	{
		m_RefreshFlag = true;
	}

	private void OnContractChanged(ContractManager sender, Contract contract)
	{
		m_RefreshFlag = true;
	}

	private void OnTransportChanged(TransportLogic transport)
	{
		m_RefreshFlag = true;
	}

	private void OnTransportSlotsChanged()
	{
		m_RefreshFlag = true;
	}

	private void Update()
	{
		if (m_RefreshFlag)
		{
			Refresh();
		}
	}

	public void Refresh()
	{
		// The flag is cleared before updating, so an event raised during the update still triggers
		// a further refresh.
		m_RefreshFlag = false;

		UpdateBrokenIcons();
	}

	private void UpdateBrokenIcons()
	{
		// The warning shows if any engine is broken or any wagon is waiting for repair. Both empty
		// lists give false.
		bool needToShowWarningIcon =
			TransportManager.Instance.Engines.Any((arg) => arg.State == TransportEngineState.Broken) ||
			TransportManager.Instance.Wagons.Any((arg) => arg.RepairState == RepairState.WaitingForRepair);

		m_WarningIcon.SetActive(needToShowWarningIcon);
	}

	private void OnGlobalMapButtonClick(UIBaseControl obj)
	{
		// In the default location the global map button leaves the city screen; elsewhere it loads
		// the default location.
		if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
		{
			GameManager.Instance.HideCityScreen();
		}
		else
		{
			GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
		}
	}

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		bool result = false;

		// Maps each handled component id to its button and sends the event's string value as a
		// SendMessage name. Unmatched ids return false.
		switch (componentIdentifier)
		{
			case ComponentId.ReturnToMap:
				m_GlobalMapButton.SendMessage(eventIdentifier.GetStringValue());
				result = true;
				break;
			case ComponentId.HudTrains:
				m_DepoButton.SendMessage(eventIdentifier.GetStringValue());
				result = true;
				break;
			case ComponentId.HudBuildRoad:
				m_BuildRoadButton.SendMessage(eventIdentifier.GetStringValue());
				result = true;
				break;
			case ComponentId.HudEvents:
				m_InstanceButton.SendMessage(eventIdentifier.GetStringValue());
				result = true;
				break;
		}

		return result;
	}
}
