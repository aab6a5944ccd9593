/*
 * Shows the delivery contracts a residential quarter can run from its city to neighbouring cities,
 * and starts them. OnOpened reads the quarter from the open context, focuses the map camera on its
 * city and keeps only routes whose two ends are both cities. It then creates one shield per
 * neighbouring city, picks a starting shield and fills the contract container from that shield's
 * route. Shield clicks either select a route and rebuild the panels, or open windows about the
 * route or the contract running on it. A start click either sends the player to upgrade or build a
 * quarter, or pays, creates transport, registers the contract and closes the window. The handlers
 * share m_CurrentCityShield and m_contractPanelsItemData, so OnOpened must have run before any of
 * them.
 */
using LorvoRiaUtils.Enumerations;
using Drameren;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The ITestScriptEntity side is CallEvent, which lets scripts press the window's buttons by
/// component id and item id.
/// </summary>
public class UIResidentialWindowEx : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
	/// <summary>
	/// Always null, so this window offers no default button to its container.
	/// </summary>
	public UIBaseButton DefaultButton
	{
		get
		{
			return null;
		}
	}

	public UIContractContainer ContractContainer
	{
		get
		{
			return this.m_contractContainer;
		}
	}

	/// <summary>
	/// Set in OnOpened from the open context. UpdateQuarterInfo and GetContractsData fall back to
	/// DefaultQuarter when it is null.
	/// </summary>
	public ResidentialQuarterLogic ResidentialQuarter { get; private set; }

	/// <summary>
	/// The first residential quarter of the city screen, or null if the city has none. Used only
	/// for the label and contract list when ResidentialQuarter is null.
	/// </summary>
	public ResidentialQuarterLogic DefaultQuarter { get; private set; }

	/// <summary>
	/// Filled in OnOpened. The shields, the contract subscriptions and the route display reset in
	/// OnClosed are all built from this array.
	/// </summary>
	public RouteLogic[] Routes { get; private set; }

	public CityScreenLogic CityScreen { get; private set; }

	/// <summary>
	/// Binds the container and button handlers once per component. OnClosed unbinds the upgrade and
	/// close button handlers.
	/// </summary>
	private void Awake()
	{
		this.m_contractContainer.OnStartButtonClicked += this.OnStartButtonClicked;
		this.m_contractContainer.OnTransportButtonClicked += this.OnTransportButtonClicked;
		this.m_upgradeButton.OnButtonClick += this.OnUpgradeButton;
		this.m_closeButton.OnButtonClick += this.OnCloseButtonPressed;
	}

	/// <summary>
	/// The order of steps matters here. The quarter and city screen are read first because every
	/// later step uses them. Routes must be filled before InitializeCityConnections, which builds
	/// the shields from them. Unsubscribing before subscribing keeps a reopened window from adding
	/// the same contract handlers twice, because C# events allow duplicate handlers.
	/// </summary>
	protected override void OnOpened(object context)
	{
		this.ResidentialQuarter = (context as ResidentialQuarterLogic);
		this.CityScreen = this.ResidentialQuarter.CityScreenLogic;
		GameManager.Instance.m_MapCamera.StartFocusing(this.CityScreen.CityLogic.transform, Vector3.zero, 0.75f, 3.40282347E+38f, true, false);
		// Routes that end at a node that is not a CityLogic are left out. Such routes get no
		// shield and no contract subscription.
		this.Routes = (from r in this.CityScreen.CityLogic.Routes
		where r.HeadNode is CityLogic && r.TailNode is CityLogic
		select r).ToArray<RouteLogic>();
		this.DefaultQuarter = this.CityScreen.ResidentialQuarters.FirstOrDefault<ResidentialQuarterLogic>();
		this.m_iconResourceType.TextureId = 990010;
		// The map shield stays forced hidden while the window is open. OnClosed releases it by
		// passing false.
		GUIManager.Instance.ForceHideMapShield(true);
		this.InitializeCityConnections();
		this.UnsubscribeFromContracts();
		this.SubscribeToActiveContracts();
	}

	/// <summary>
	/// Runs when the window regains focus, for example after a route, transport or upgrade window
	/// on top of it closes. It refreshes the shields and label but keeps the existing panels
	/// (false), then refreshes the container. It closes the window if the quarter is no longer
	/// Working.
	/// </summary>
	protected override void OnFocused()
	{
		base.OnFocused();
		foreach (UICityShield uicityShield in this.m_CityShields)
		{
			uicityShield.Refresh();
		}
		this.UpdateQuarterInfo(false);
		if (this.ContractContainer != null)
		{
			this.ContractContainer.Refresh();
		}
		if (this.ResidentialQuarter.State != QuarterState.Working)
		{
			base.Close();
		}
	}

	/// <summary>
	/// Contracts are looked up by route id. The execute methods give a contract whose Id is -1 the
	/// id of its route, so a route id finds the contract running on that route.
	/// </summary>
	private void SubscribeToActiveContracts()
	{
		foreach (RouteLogic route in this.Routes)
		{
			Contract contract = ContractManager.Instance.GetContract(route.Id);
			if (contract != null)
			{
				contract.OnClose += this.OnCloseContract;
				contract.OnComplete += this.OnContractComplete;
			}
		}
	}

	private void UnsubscribeFromContracts()
	{
		foreach (RouteLogic route in this.Routes)
		{
			Contract contract = ContractManager.Instance.GetContract(route.Id);
			if (contract != null)
			{
				contract.OnClose -= this.OnCloseContract;
				contract.OnComplete -= this.OnContractComplete;
			}
		}
	}

	/// <summary>
	/// A contract that completes while this window is subscribed has its reward collected at once,
	/// through the same path as a manual collect.
	/// </summary>
	private void OnContractComplete(Contract contract)
	{
		this.CollectContract(contract);
	}

	/// <summary>
	/// Removes both handlers from the closing contract, so the window keeps no subscriptions to
	/// contracts that are gone.
	/// </summary>
	private void OnCloseContract(Contract contract)
	{
		contract.OnClose -= this.OnCloseContract;
		contract.OnComplete -= this.OnContractComplete;
	}

	/// <summary>
	/// Returns the destination city's free Working quarter with the highest level. Example: free
	/// quarters at levels 1, 3 and 2 give the level-3 quarter. It returns null when the destination
	/// is not a city or no quarter is free.
	/// </summary>
	private ResidentialQuarterLogic GetResidentialByShield(UICityShield shield)
	{
		CityLogic cityLogic = shield.Destination as CityLogic;
		if (cityLogic != null)
		{
			List<ResidentialQuarterLogic> list = (from x in cityLogic.CityScreenLogic.ResidentialQuarters
			where x.State == QuarterState.Working && x.ActiveContract == null
			select x).ToList<ResidentialQuarterLogic>();
			if (list.Count > 0)
			{
				return (from x in list
				orderby x.m_item.m_itemLevel descending
				select x).FirstOrDefault<ResidentialQuarterLogic>();
			}
		}
		return null;
	}

	/// <summary>
	/// Rebuilds every shield from Routes, then selects one. If a contract on the chosen route is
	/// waiting to close, its reward is collected before the panels are rebuilt for that route.
	/// </summary>
	private void InitializeCityConnections()
	{
		this.DestroyCityShields();
		this.CreateCityShields();
		this.m_CurrentCityShield = this.GetSelectableCityShield();
		if (this.m_CurrentCityShield != null)
		{
			this.m_CurrentCityShield.IsOn = true;
		}
		Contract contract = ContractManager.Instance.GetContract(this.m_CurrentCityShield.Route.Id);
		if (contract != null && contract.State == ContractState.WaitingForClose)
		{
			this.CollectContract(contract);
		}
		this.UpdateQuarterInfo(true);
	}

	/// <summary>
	/// Destroys each shield's GameObject, then clears the list, so the list never holds destroyed
	/// shields.
	/// </summary>
	private void DestroyCityShields()
	{
		foreach (UICityShield uicityShield in this.m_CityShields)
		{
			UnityEngine.Object.Destroy(uicityShield.gameObject);
		}
		this.m_CityShields.Clear();
	}

	/// <summary>
	/// Creates one shield per route, pointing at the route end that is not this city. If that end
	/// is not a CityLogic, no shield is made.
	/// </summary>
	private void CreateCityShields()
	{
		foreach (RouteLogic routeLogic in this.Routes)
		{
			IRouteNode destinationNode;
			if (routeLogic.HeadNode == this.CityScreen.CityLogic)
			{
				destinationNode = routeLogic.TailNode;
			}
			else
			{
				destinationNode = routeLogic.HeadNode;
			}
			CityLogic cityLogic = destinationNode as CityLogic;
			if (cityLogic != null)
			{
				UICityShield uicityShield = UnityEngine.Object.Instantiate<UICityShield>(this.m_CityShieldPrefab);
				uicityShield.transform.parent = base.transform;
				// Arrow 0 when this city lies further right on x than the destination, otherwise
				// 1. Example: this city at x=10 and destination at x=4 gives 0.
				UICityShield.ArrowDirection direction = (UICityShield.ArrowDirection)((this.CityScreen.CityLogic.transform.position.x > cityLogic.transform.position.x) ? 0 : 1);
				uicityShield.Departure = this.CityScreen.CityLogic;
				uicityShield.Destination = cityLogic;
				// The label shows the route level plus one, so a route at Level 0 reads as level
				// 1.
				string text = LocMan.GetStrFormat("route_arrow_level_text", new object[]
				{
					routeLogic.Level + 1,
					LocMan.GetStr(cityLogic.ItemData.m_itemNameKey)
				});
				uicityShield.Initialize(direction, text, routeLogic);
				uicityShield.WindowCamera = this.WindowCamera;
				uicityShield.GameCamera = GameManager.Instance.m_MapCamera.m_CameraComponent;
				uicityShield.OnCityButtonClicked += this.OnCityButtonClick;
				uicityShield.OnRoadButtonClicked += this.OnRoadButtonClick;
				this.m_CityShields.Add(uicityShield);
			}
		}
	}

	/// <summary>
	/// Picks a shield in three tiers. First choice is a Working, unoccupied route with no contract
	/// whose destination has a free quarter; among these the highest free-quarter level wins.
	/// Second choice is the first Working, unoccupied route with no contract. Otherwise it takes
	/// the first shield, or null when there are no shields.
	/// </summary>
	private UICityShield GetSelectableCityShield()
	{
		ContractManager instance = ContractManager.Instance;
		// Each entry records the shield's current contract and the best free destination quarter,
		// so both tier loops compare the same values.
		List<UIResidentialWindowEx.UICityShieldCompareData> list = new List<UIResidentialWindowEx.UICityShieldCompareData>(this.m_CityShields.Count);
		foreach (UICityShield uicityShield in this.m_CityShields)
		{
			UIResidentialWindowEx.UICityShieldCompareData compareData = new UIResidentialWindowEx.UICityShieldCompareData();
			compareData.m_Shield = uicityShield;
			compareData.m_Contract = instance.GetContract(uicityShield.Route.Id);
			compareData.m_Quarter = this.GetResidentialByShield(uicityShield);
			list.Add(compareData);
		}
		UIResidentialWindowEx.UICityShieldCompareData bestData = null;
		foreach (UIResidentialWindowEx.UICityShieldCompareData data in list)
		{
			// Uses a strict less-than, so among shields with equal quarter levels the first in
			// list order is kept. bestData.m_Quarter is never null here, because an entry is
			// chosen only when its m_Quarter is non-null.
			if (data.m_Shield.Route.State == RouteState.Working && !data.m_Shield.Route.Occupied && data.m_Contract == null && data.m_Quarter != null && (bestData == null || bestData.m_Quarter.m_item.m_itemLevel < data.m_Quarter.m_item.m_itemLevel))
			{
				bestData = data;
			}
		}
		if (bestData != null)
		{
			return bestData.m_Shield;
		}
		foreach (UIResidentialWindowEx.UICityShieldCompareData data in list)
		{
			if (data.m_Shield.Route.State == RouteState.Working && !data.m_Shield.Route.Occupied && data.m_Contract == null)
			{
				return data.m_Shield;
			}
		}
		// The last fallback: the loop returns on its first pass, which gives the first shield.
		foreach (UIResidentialWindowEx.UICityShieldCompareData data in list)
		{
			return data.m_Shield;
		}
		return null;
	}

	/// <summary>
	/// With a quarter, the panels are rebuilt only when reInitContracts is true. Without a quarter,
	/// they are always rebuilt, the label shows DefaultQuarter's name, and the upgrade sprite is
	/// always the inactive one.
	/// </summary>
	private void UpdateQuarterInfo(bool reInitContracts = true)
	{
		if (this.ResidentialQuarter != null)
		{
			if (reInitContracts)
			{
				this.m_contractPanelsItemData = this.GetContractPanelsData();
				this.m_contractContainer.Initialize(this.m_contractPanelsItemData);
			}
			if (this.m_windowLabel != null)
			{
				// The label reads as the name followed by the level in brackets, for example "Name
				// (3)".
				this.m_windowLabel.text = string.Format("{0} ({1})", LocMan.GetStr(this.ResidentialQuarter.m_item.m_itemNameKey), this.ResidentialQuarter.m_item.m_itemLevel);
			}
			UISprite componentInChildren = this.m_upgradeButton.GetComponentInChildren<UISprite>();
			if (componentInChildren != null)
			{
				// A null next-upgrade item means the quarter cannot go higher, so the button shows
				// the inactive sprite.
				if (this.ResidentialQuarter.m_itemNextUpgrade == null)
				{
					componentInChildren.spriteName = "upgrade_unactive";
				}
				else
				{
					componentInChildren.spriteName = "upgrade";
				}
			}
		}
		else
		{
			this.m_contractPanelsItemData = this.GetContractPanelsData();
			this.m_contractContainer.Initialize(this.m_contractPanelsItemData);
			if (this.m_windowLabel != null)
			{
				this.m_windowLabel.text = string.Format("{0}", LocMan.GetStr(this.DefaultQuarter.m_item.m_itemNameKey));
			}
			UISprite componentInChildren2 = this.m_upgradeButton.GetComponentInChildren<UISprite>();
			if (componentInChildren2 != null)
			{
				componentInChildren2.spriteName = "upgrade_unactive";
			}
		}
	}

	/// <summary>
	/// Handles the road button by route state. An Undefined route is checked and then either the
	/// build window opens or the failure is explained. A route that is Building or Upgrading opens
	/// the rapid window. Any other state does nothing.
	/// </summary>
	private void OnRoadButtonClick(UICityShield shield)
	{
		if (shield.Route.State == RouteState.Undefined)
		{
			CheckResult checkResult = shield.Route.CheckStartBuilding();
			// CheckResult is tested as a bool; a false result carries the message and an optional
			// fix action.
			if (!checkResult)
			{
				UIInfoWindow.ContextData contextData = new UIInfoWindow.ContextData();
				contextData.m_Message = checkResult.m_Message;
				if (!string.IsNullOrEmpty(checkResult.m_FixActionMessage))
				{
					contextData.m_ButtonText = checkResult.m_FixActionMessage;
					// The fix button closes this window before running the fix action, so the fix
					// starts with the window already gone.
					contextData.m_ButtonAction = delegate()
					{
						this.Close();
						checkResult.m_FixAction();
					};
				}
				WindowsManager.Instance.OpenWindow("UIInfoWindow", contextData, false, false);
				return;
			}
			WindowsManager.Instance.OpenWindow("UIRouteBuildWindow", shield.Route, false, false);
		}
		else if (shield.Route.State == RouteState.Building)
		{
			WindowsManager.Instance.OpenWindow("UIRapidWindow", shield.Route, false, false);
		}
		else if (shield.Route.State == RouteState.Upgrading)
		{
			WindowsManager.Instance.OpenWindow("UIRapidWindow", shield.Route, false, false);
		}
	}

	/// <summary>
	/// If the route already has a contract, an Active one opens the rapid contract window and a
	/// WaitingForClose one is collected; any other state does nothing. Without a contract, the
	/// shield becomes current and is the only one switched on, then the panels are rebuilt for its
	/// route.
	/// </summary>
	private void OnCityButtonClick(UICityShield shield)
	{
		Contract contract = ContractManager.Instance.GetContract(shield.Route.Id);
		if (contract != null)
		{
			if (contract.State == ContractState.Active)
			{
				WindowsManager.Instance.OpenWindow("UIRapidContractWindow", contract, false, false);
				return;
			}
			if (contract.State == ContractState.WaitingForClose)
			{
				this.CollectContract(contract);
				return;
			}
		}
		else
		{
			this.m_CurrentCityShield = shield;
			foreach (UICityShield uicityShield in this.m_CityShields)
			{
				if (uicityShield != this.m_CurrentCityShield)
				{
					uicityShield.IsOn = false;
				}
				else
				{
					uicityShield.IsOn = true;
				}
			}
			this.UpdateQuarterInfo(true);
		}
	}

	/// <summary>
	/// A disabled panel's start button leads the player to the missing quarter rather than starting
	/// the contract. An enabled panel runs the contract with the transport profile the panel
	/// currently shows.
	/// </summary>
	private void OnStartButtonClicked(UIContractPanelBig contractPanel)
	{
		if (contractPanel.ContractPanelItemData.IsDisabled)
		{
			// Looks for the lowest-level free quarter in the destination city at or above the
			// contract level.
			ResidentialQuarterLogic oppositeQuarter = this.GetOppositeFreeQuarter(contractPanel.ContractPanelItemData.Contract.ItemData.m_itemLevel);
			if (oppositeQuarter == null)
			{
				// No such quarter exists and this quarter meets the level, so the destination city
				// is what blocks the contract.
				if (this.ResidentialQuarter.m_item.m_itemLevel >= contractPanel.ContractPanelItemData.Contract.ItemData.m_itemLevel)
				{
					CityLogic cityLogic = this.m_CurrentCityShield.Destination as CityLogic;
					CityScreenLogic oppositeCityScreenLogic = cityLogic.CityScreenLogic;
					// The residential quarter items at level 1, passed to the build guide when a
					// new quarter has to be built.
					int[] itemIds = (from x in PrefabData<ItemManager>.Instance.GetItems<QuarterItem>(true)
					where x.m_type == QuarterItem.QuarterType.Residential && x.m_itemLevel == 1
					select x).Select((QuarterItem y) => y.m_itemId).ToArray<int>();
					// Destination quarters of any level that already run a contract, sorted by
					// ascending level.
					BaseQuarterLogic[] oppositeOccupiedQuarters = this.GetOppositeOccupiedQuarters(1);
					ResidentialQuarterLogic updateQuarter = null;
					int lvl = contractPanel.ContractPanelItemData.Contract.ItemData.m_itemLevel;
					// Picks the highest-level free Working destination quarter still below the
					// contract level. Example: contract level 3 and free quarters at 1 and 2 pick
					// the level-2 quarter for upgrade.
					foreach (ResidentialQuarterLogic residentialQuarterLogic in oppositeCityScreenLogic.ResidentialQuarters)
					{
						bool flag = residentialQuarterLogic != null && residentialQuarterLogic.State == QuarterState.Working && residentialQuarterLogic.ActiveContract == null && residentialQuarterLogic.m_item.m_itemLevel < lvl;
						if (flag)
						{
							if (updateQuarter != null)
							{
								if (residentialQuarterLogic.m_item.m_itemLevel > updateQuarter.m_item.m_itemLevel)
								{
									updateQuarter = residentialQuarterLogic;
								}
							}
							else
							{
								updateQuarter = residentialQuarterLogic;
							}
						}
					}
					// With no busy destination quarters, the window closes and the guide is
					// queued: upgrade if a candidate exists, otherwise build. If there are no
					// level-1 items, nothing happens and the window stays open.
					if (oppositeOccupiedQuarters.Length == 0)
					{
						if (itemIds.Length > 0)
						{
							this.Close();
							if (updateQuarter != null)
							{
								DelayedActionController.Instance.SetDelayedAction(delegate
								{
									Guide.UpgradeQuarter(updateQuarter);
								});
							}
							else
							{
								DelayedActionController.Instance.SetDelayedAction(delegate
								{
									Guide.BuildQuarterByItemByCity(oppositeCityScreenLogic, itemIds);
								});
							}
						}
					}
					else
					{
						// Some destination quarters are busy, so a dialog offers to build or
						// upgrade, or to highlight the busy ones. The message names the city
						// screen of the lowest-level busy quarter.
						UIInfoWindowEx.ContextData contextData = new UIInfoWindowEx.ContextData();
						contextData.m_Message = LocMan.GetStrFormat("quarter_req_opposite_optional", new object[]
						{
							LocMan.GetStr(oppositeOccupiedQuarters[0].CityScreenLogic.m_item.m_itemNameKey)
						});
						if (updateQuarter != null)
						{
							contextData.m_Buttons.Add(new UIInfoWindowExButton.ButtonData
							{
								m_ButtonText = LocMan.GetStr("start_build"),
								m_ButtonAction = delegate()
								{
									DelayedActionController.Instance.SetDelayedAction(delegate
									{
										this.Close();
										Guide.UpgradeQuarter(updateQuarter);
									});
								}
							});
						}
						else
						{
							contextData.m_Buttons.Add(new UIInfoWindowExButton.ButtonData
							{
								m_ButtonText = LocMan.GetStr("start_build"),
								m_ButtonAction = delegate()
								{
									DelayedActionController.Instance.SetDelayedAction(delegate
									{
										if (itemIds.Length > 0)
										{
											this.Close();
											Guide.BuildQuarterByItemByCity(oppositeCityScreenLogic, itemIds);
										}
									});
								}
							});
						}
						contextData.m_Buttons.Add(new UIInfoWindowExButton.ButtonData
						{
							m_ButtonText = LocMan.GetStr("show_btn"),
							m_ButtonType = UIInfoWindowExButton.ButtonData.ButtonType.blue,
							m_ButtonAction = delegate()
							{
								DelayedActionController.Instance.SetDelayedAction(delegate
								{
									this.Close();
									Guide.HighlightQuarters(oppositeOccupiedQuarters);
								});
							}
						});
						WindowsManager.Instance.OpenWindow("UIInfoWindowEx", contextData, false, false);
					}
				}
				else
				{
					// This quarter is below the contract level, so the flow for upgrading it runs
					// instead.
					this.OnUpgradeButton(null);
				}
			}
			else if (this.ResidentialQuarter.m_item.m_itemLevel > oppositeQuarter.m_item.m_itemLevel)
			{
				this.Close();
				DelayedActionController.Instance.SetDelayedAction(delegate
				{
					Guide.UpgradeQuarter(oppositeQuarter);
				});
			}
			else
			{
				this.OnUpgradeButton(null);
			}
		}
		else
		{
			// The profile is stored first, because ExecuteContract builds the transport from
			// m_transportProfileCurrent's engine and wagons.
			this.m_transportProfileCurrent = contractPanel.TransportProfileCurrent;
			this.ExecuteContract(contractPanel.ContractPanelItemData.Contract, contractPanel.TransportProfileCurrent);
		}
	}

	/// <summary>
	/// Opens the transport window only while the current route has no contract; otherwise a
	/// localized busy message is shown.
	/// </summary>
	private void OnTransportButtonClicked(UIContractPanelBig obj)
	{
		RouteLogic route = this.m_CurrentCityShield.Route;
		if (ContractManager.Instance.GetContract(route.Id) == null)
		{
			this.ShowTransportWindow(obj.ContractPanelItemData.Contract, null);
		}
		else
		{
			UiUtility.ShowMessageLocalized("mine_is_busy_with_contract");
		}
	}

	/// <summary>
	/// Returns the lowest-level free Working residential quarter in the destination city at or
	/// above minLevel. Example: minLevel 2 with free quarters at 1, 2 and 4 gives the level-2 one.
	/// The `as` cast yields null if nothing matches.
	/// </summary>
	private ResidentialQuarterLogic GetOppositeFreeQuarter(int minLevel = 1)
	{
		CityLogic cityLogic = this.m_CurrentCityShield.Destination as CityLogic;
		CityScreenLogic cityScreenLogic = cityLogic.CityScreenLogic;
		return cityScreenLogic.GetQuartersByType(QuarterItem.QuarterType.Residential).Where((BaseQuarterLogic x) => x.ActiveContract == null && x.State == QuarterState.Working && x.m_item.m_itemLevel >= minLevel).OrderBy((BaseQuarterLogic y) => y.m_item.m_itemLevel).FirstOrDefault<BaseQuarterLogic>() as ResidentialQuarterLogic;
	}

	/// <summary>
	/// Sorted by ascending level, so index 0 is the lowest-level busy quarter; the dialog in
	/// OnStartButtonClicked reads that entry.
	/// </summary>
	private BaseQuarterLogic[] GetOppositeOccupiedQuarters(int minLevel = 1)
	{
		CityLogic cityLogic = this.m_CurrentCityShield.Destination as CityLogic;
		CityScreenLogic cityScreenLogic = cityLogic.CityScreenLogic;
		return cityScreenLogic.GetQuartersByType(QuarterItem.QuarterType.Residential).Where((BaseQuarterLogic x) => x.ActiveContract != null && x.State == QuarterState.Working && x.m_item.m_itemLevel >= minLevel).OrderBy((BaseQuarterLogic y) => y.m_item.m_itemLevel).ToArray<BaseQuarterLogic>();
	}

	/// <summary>
	/// Builds one panel per contract item for the current route. Each panel is blocked first by the
	/// route state, then by route occupancy, then by quarter levels. A Show, Upgrade or Build flag
	/// tells the panel what the player can do about the block.
	/// </summary>
	private UIContractPanelItemData[] GetContractPanelsData()
	{
		List<UIContractPanelItemData> list = new List<UIContractPanelItemData>();
		int num = 0;
		ContractItem[] contractsData = this.GetContractsData();
		foreach (ContractItem contractItem in contractsData)
		{
			CityLogic cityLogic = this.m_CurrentCityShield.Destination as CityLogic;
			CityScreenLogic cityScreenLogic = cityLogic.CityScreenLogic;
			RouteLogic route = this.m_CurrentCityShield.Route;
			if (num >= 4)
			{
				break;
			}
			UIContractPanelItemData uicontractPanelItemData = new UIContractPanelItemData();
			int itemId = cityLogic.CityProfile.m_ItemId;
			// Each panel wraps a new Contract for the current route, the destination city's
			// profile item and this quarter. The contract is registered only when it is executed.
			ContractData data = new ContractData(route, contractItem, itemId, this.ResidentialQuarter);
			uicontractPanelItemData.Contract = new Contract(data);
			list.Add(uicontractPanelItemData);
			if (route.State != RouteState.Working)
			{
				uicontractPanelItemData.DisabledText = LocMan.GetStrFormat("quarter_not_connected", new object[]
				{
					contractItem.m_itemLevel
				});
				uicontractPanelItemData.IsStartButtonEnabled = false;
			}
			else if (route.Occupied)
			{
				uicontractPanelItemData.DisabledText = LocMan.GetStrFormat("pass_road_occupied", new object[]
				{
					contractItem.m_itemLevel
				});
				uicontractPanelItemData.IsStartButtonEnabled = false;
			}
			else
			{
				// No free destination quarter at the contract level splits into several cases. The
				// contract may be above this quarter's level (Upgrade). Busy destination quarters
				// may exist (Show). A lower free destination quarter may exist (Upgrade).
				// Otherwise none exists at all (Build).
				ResidentialQuarterLogic oppositeFreeQuarter = this.GetOppositeFreeQuarter(contractItem.m_itemLevel);
				if (oppositeFreeQuarter == null)
				{
					if (contractItem.m_itemLevel > this.ResidentialQuarter.m_item.m_itemLevel)
					{
						uicontractPanelItemData.DisabledText = LocMan.GetStrFormat("quarter_req_level", new object[]
						{
							contractItem.m_itemLevel
						});
						uicontractPanelItemData.Upgrade = true;
					}
					else
					{
						uicontractPanelItemData.DisabledText = LocMan.GetStrFormat("quarter_req_opposite", new object[]
						{
							LocMan.GetStr(cityScreenLogic.m_item.m_itemNameKey)
						});
						BaseQuarterLogic[] oppositeOccupiedQuarters = this.GetOppositeOccupiedQuarters(1);
						if (oppositeOccupiedQuarters.Length > 0)
						{
							uicontractPanelItemData.Show = true;
						}
						else
						{
							oppositeFreeQuarter = this.GetOppositeFreeQuarter(1);
							if (oppositeFreeQuarter != null)
							{
								uicontractPanelItemData.Upgrade = true;
							}
							else
							{
								uicontractPanelItemData.Build = true;
							}
						}
					}
				}
				else if (contractItem.m_itemLevel > this.ResidentialQuarter.m_item.m_itemLevel)
				{
					uicontractPanelItemData.DisabledText = LocMan.GetStrFormat("quarter_req_level", new object[]
					{
						contractItem.m_itemLevel
					});
					uicontractPanelItemData.Upgrade = true;
				}
				else if (contractItem.m_itemLevel > oppositeFreeQuarter.m_item.m_itemLevel)
				{
					uicontractPanelItemData.DisabledText = LocMan.GetStrFormat("quarter_req_level_opposite", new object[]
					{
						contractItem.m_itemLevel,
						LocMan.GetStr(cityScreenLogic.m_item.m_itemNameKey)
					});
					uicontractPanelItemData.Upgrade = true;
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Shows the upgrade pointer only when this quarter's ID is in the list; otherwise the pending
	/// action queue is cancelled.
	/// </summary>
	public void ShowUpgradeGuidePointerIDs(int[] IDs)
	{
		if (this.ResidentialQuarter == null)
		{
			return;
		}
		if (IDs.Contains(this.ResidentialQuarter.ID))
		{
			this.ShowUpgradeGuidePointer();
		}
		else
		{
			ActionQueue.CancelActionQueue();
		}
	}

	/// <summary>
	/// Points at the upgrade button for 5 seconds, and the coroutine hides the pointer after the
	/// same delay.
	/// </summary>
	public void ShowUpgradeGuidePointer()
	{
		GUIManager.Instance.m_Pointer.ShowPointer(this.m_upgradeButton.transform, Vector3.zero, base.m_WindowCamera.GetComponent<Camera>(), this, 5f);
		base.StartCoroutine(this.WaitToHideGuidePointer());
	}

	private IEnumerator WaitToHideGuidePointer()
	{
		yield return new WaitForSeconds(5f);
		GUIManager.Instance.m_Pointer.HidePointer(this);
		yield break;
	}

	protected override void PlaySoundOnOpen()
	{
		SoundManager.Instance.PlaySound("sfx_010");
	}

	/// <summary>
	/// Leaves the camera on the transport when a contract runs on the quarter's route, because
	/// ExecuteContract has just focused the camera there. It also restores the map shield and the
	/// normal route display, unbinds the buttons and ends any guide.
	/// </summary>
	protected override void OnClosed()
	{
		this.UnsubscribeFromContracts();
		if (this.ResidentialQuarter != null)
		{
			this.ResidentialQuarter.OnStartUpgrading -= this.Close;
		}
		if (!this.IsContractExecutedOnCurrentRoad())
		{
			GameManager.Instance.m_MapCamera.FinishFocusing();
		}
		GUIManager.Instance.ForceHideMapShield(false);
		foreach (RouteLogic routeLogic in this.Routes)
		{
			routeLogic.GetComponent<RouteView>().DisplayMode = RouteDisplayMode.Normal;
		}
		if (this.m_upgradeButton != null)
		{
			this.m_upgradeButton.OnButtonClick -= this.OnUpgradeButton;
		}
		this.m_closeButton.OnButtonClick -= this.OnCloseButtonPressed;
		this.HideGuide();
	}

	/// <summary>
	/// Reads the route from ResidentialQuarter itself, not from the selected shield. It returns
	/// false when there is no quarter, no route or no contract.
	/// </summary>
	private bool IsContractExecutedOnCurrentRoad()
	{
		RouteLogic route = (this.ResidentialQuarter != null) ? this.ResidentialQuarter.Route : null;
		if (route != null)
		{
			Contract contract = ContractManager.Instance.GetContract(route.Id);
			if (contract != null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// With a quarter, returns its contracts for the selected route's transport type, sorted by
	/// ascending level. Without one, it takes DefaultQuarter's first four contracts in stored
	/// order, then sorts only those four.
	/// </summary>
	private ContractItem[] GetContractsData()
	{
		if (this.ResidentialQuarter != null)
		{
			return (from i in PrefabData<ItemManager>.Instance.GetItems<ContractItem>(this.ResidentialQuarter.m_item.m_contracts)
			where i.m_transportType == (int)this.m_CurrentCityShield.Route.TransportType
			orderby i.m_itemLevel
			select i).ToArray<ContractItem>();
		}
		return (from ci in PrefabData<ItemManager>.Instance.GetItems<ContractItem>(this.DefaultQuarter.m_item.m_contracts).Take(4)
		orderby ci.m_itemLevel
		select ci).ToArray<ContractItem>();
	}

	/// <summary>
	/// Cancels any queued guide actions before closing, so a guide does not continue after the
	/// player dismisses the window.
	/// </summary>
	private void OnCloseButtonPressed(UIBaseControl obj)
	{
		ActionQueue.CancelActionQueue();
		base.Close();
	}

	/// <summary>
	/// Completes the contract, then drops its reward at the city's position and sells any excess.
	/// </summary>
	private void CollectContract(Contract contract)
	{
		if (contract != null)
		{
			contract.Complete();
			ContractRewardUtility.CollectContractReward(contract, this.CityScreen.CityLogic.transform.position, ContractRewardCollectionDropMode.EmitDrop, ContractRewardCollectionExcessMode.SellExcess);
		}
	}

	/// <summary>
	/// If no rent stock matches the contract, an error is logged and no window opens. Only Train
	/// and Water set caption and warning keys. The chosen profile is passed to ExecuteRentContract.
	/// </summary>
	private void ShowRentWindow(Contract contract)
	{
		RentStockInfo rentStockInfo = RentUtility.FindRentStock(contract.ItemData);
		if (rentStockInfo == null)
		{
			Debug.LogErrorFormat("UIMineWindow::Rent stock not found: contract_item_id={0}", new object[]
			{
				contract.ItemData.m_itemId
			});
			return;
		}
		UIRentWindow.ContextData contextData = new UIRentWindow.ContextData();
		contextData.m_TransportItem = rentStockInfo.TransportItem;
		contextData.m_WagonItem = rentStockInfo.WagonItem;
		contextData.m_Contract = contract;
		contextData.m_Action = delegate(TransportProfile profile)
		{
			this.ExecuteRentContract(contract, profile);
		};
		TransportType transportType = (TransportType)contract.ItemData.m_transportType;
		if (transportType != TransportType.Train)
		{
			if (transportType == TransportType.Water)
			{
				contextData.m_WindowCaptionMessageKey = "rent_window_water_caption";
				contextData.m_WindowWarningTextMessageKey = "rent_window_water_warning_text";
			}
		}
		else
		{
			contextData.m_WindowCaptionMessageKey = "rent_window_train_caption";
			contextData.m_WindowWarningTextMessageKey = "rent_window_train_warning_text";
		}
		WindowsManager.Instance.OpenWindow("UIRentWindow", contextData, false, false);
	}

	/// <summary>
	/// Starts a rented-transport contract without any withdrawal, so the reported price is
	/// Pay.Empty with 0. Transport starts reversed when the route's tail node is this city.
	/// </summary>
	private void ExecuteRentContract(Contract contract, TransportProfile transportProfile)
	{
		if (transportProfile == null)
		{
			Debug.LogWarning("!!! Cannot start contract. TransportProfile is null !!!");
			return;
		}
		RouteLogic route = this.m_CurrentCityShield.Route;
		TransportView transportView = TransportManager.Instance.CreateTransport(route.Id, transportProfile.m_engine, transportProfile.m_wagons, route, contract, route.TailNode == this.CityScreen.CityLogic);
		if (transportView != null && transportView.Segments[0] != null)
		{
			GameManager.Instance.m_MapCamera.StartFocusing(transportView.Segments[0].transform, Vector3.zero, 0.5f, 5f, true, true);
		}
		// The transport is applied and the id assigned before RegisterContract, because the
		// route-id lookups in this window find a contract by that id.
		contract.ApplyTransport(transportProfile);
		if (contract.Id == -1)
		{
			contract.Id = route.Id;
		}
		ContractManager.Instance.RegisterContract(contract);
		contract.Execute();
		StatisticsManager.Instance.ReportContractStart(contract.ItemData.m_itemId, Pay.Empty, 0);
		contract.OnClose += this.OnCloseContract;
		contract.OnComplete += this.OnContractComplete;
		if (contract.ItemData.m_transportType == 1)
		{
			SoundManager.Instance.PlaySound("sfx_008");
		}
		else
		{
			SoundManager.Instance.PlaySound("sfx_007");
		}
		base.Close();
	}

	/// <summary>
	/// Without a profile, the rent window opens only when three things hold: no free transport
	/// fits, the route's transport type has no free slots, and rent stock exists. Otherwise the
	/// transport window opens. With a profile, the start price is paid, then the transport,
	/// contract registration and execution follow.
	/// </summary>
	private void ExecuteContract(Contract contract, TransportProfile transportProfile)
	{
		if (transportProfile == null)
		{
			RouteLogic route = this.m_CurrentCityShield.Route;
			TransportType transportType = route.TransportType;
			if (!Tools.CheckIfFreeTransportExistsForContract(contract.ItemData) && TransportManager.Instance.ExploitController.GetFreeSlotsCount(transportType) <= 0 && RentUtility.FindRentStock(contract.ItemData) != null)
			{
				this.ShowRentWindow(contract);
			}
			else
			{
				this.ShowTransportWindow(contract, null);
			}
		}
		else
		{
			Pay startPrice = contract.GetStartPrice();
			// When CheckWithdraw returns false the method stops; the callback calls this method
			// again with the same contract and profile.
			if (!Tools.CheckWithdraw(startPrice, "shop_purpose_create_contract", contract.ItemData.m_itemNameKey, delegate
			{
				this.ExecuteContract(contract, transportProfile);
			}, null, null))
			{
				return;
			}
			// Real purchased money is read before and after the withdrawal, and the absolute
			// difference is reported. Example: 50 before and 30 after reports 20.
			int purchasedMoneyReal = PlayerProfileManager.Instance.PurchasedMoneyReal;
			Tools.Withdraw(startPrice, GameTransactionContextType.contract, contract.ItemData.m_itemId);
			StatisticsManager.Instance.ReportContractStart(contract.ItemData.m_itemId, startPrice, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedMoneyReal));
			RouteLogic route2 = this.m_CurrentCityShield.Route;
			bool startReverse = route2.TailNode == this.CityScreen.CityLogic;
			TransportView transportView = TransportManager.Instance.CreateTransport(route2.Id, this.m_transportProfileCurrent.m_engine, this.m_transportProfileCurrent.m_wagons, route2, contract, startReverse);
			if (transportView != null && transportView.Segments[0] != null)
			{
				GameManager.Instance.m_MapCamera.StartFocusing(transportView.Segments[0].transform, Vector3.zero, 0.5f, 5f, true, true);
			}
			contract.ApplyTransport(transportProfile);
			if (contract.Id == -1)
			{
				contract.Id = route2.Id;
			}
			// Records the lowest free destination quarter at the contract's level as the
			// contract's second-city quarter, if one exists.
			ResidentialQuarterLogic oppositeFreeQuarter = this.GetOppositeFreeQuarter(contract.ItemData.m_itemLevel);
			if (oppositeFreeQuarter != null)
			{
				contract.ContractData.m_SecondCityQuarterId = oppositeFreeQuarter.Id;
			}
			ContractManager.Instance.RegisterContract(contract);
			contract.Execute();
			// Subscribing right after execution lets this window collect the reward if the
			// contract completes before the window is destroyed.
			contract.OnClose += this.OnCloseContract;
			contract.OnComplete += this.OnContractComplete;
			if (contract.ItemData.m_transportType == 1)
			{
				SoundManager.Instance.PlaySound("sfx_008");
			}
			else
			{
				SoundManager.Instance.PlaySound("sfx_007");
			}
			base.Close();
		}
	}

	/// <summary>
	/// Opens only when this quarter, a free destination quarter and the current route all exist. It
	/// offers panel contracts whose level is at or below the lower of the two quarter levels, at
	/// most four. Example: own level 3 and destination level 2 offer contracts of level 2 or below.
	/// </summary>
	private void ShowTransportWindow(Contract activeContract, TransportItem selectedItem = null)
	{
		ResidentialQuarterLogic residentialQuarter = this.ResidentialQuarter;
		ResidentialQuarterLogic oppositeCityScreenLogic = this.GetOppositeFreeQuarter(activeContract.ItemData.m_itemLevel);
		RouteLogic currentRoute = this.m_CurrentCityShield.Route;
		if (residentialQuarter != null && oppositeCityScreenLogic != null && currentRoute != null)
		{
			int num = Math.Min(residentialQuarter.m_item.m_itemLevel, oppositeCityScreenLogic.m_item.m_itemLevel);
			List<Contract> list = new List<Contract>();
			foreach (UIContractPanelItemData uicontractPanelItemData in this.m_contractPanelsItemData)
			{
				if (uicontractPanelItemData.Contract.ItemData.m_itemLevel <= num)
				{
					list.Add(uicontractPanelItemData.Contract);
				}
				if (list.Count >= 4)
				{
					break;
				}
			}
			UITransportWindow.Context context = new UITransportWindow.Context
			{
				m_UniqueId = currentRoute.Id,
				m_Contracts = list,
				m_ActiveContract = activeContract,
				m_Route = currentRoute,
				m_Mine = null,
				m_Quarter = this.ResidentialQuarter,
				m_OppositesQuarter = this.GetOppositeFreeQuarter(activeContract.ItemData.m_itemLevel),
				m_TransportStartReverse = (this.m_CurrentCityShield.Route.TailNode == this.CityScreen.CityLogic)
			};
			WindowsManager.Instance.OpenWindow("UITransportWindow", context, true, false);
		}
	}

	/// <summary>
	/// Checks in order: an upgrading quarter opens the rapid window; the max level shows a message;
	/// a running contract blocks the upgrade; then an administration-level check must pass before
	/// the upgrade window opens.
	/// </summary>
	private void OnUpgradeButton(UIBaseControl button)
	{
		if (this.ResidentialQuarter != null)
		{
			if (this.ResidentialQuarter.State == QuarterState.Upgrading)
			{
				WindowsManager.Instance.OpenWindow("UIRapidWindow", this.ResidentialQuarter, true, false);
			}
			else if (!this.ResidentialQuarter.HasUpgrade)
			{
				UiUtility.ShowMessageLocalized("max_level_reached");
			}
			else if (this.ResidentialQuarter.ActiveContract != null)
			{
				UiUtility.ShowMessageLocalized("cannot_upgrade_quarter_contract_started");
			}
			else if (Tools.CheckAdministrationLevelForQuarterUpgrade(this.ResidentialQuarter))
			{
				WindowsManager.Instance.OpenWindow("UIQuarterUpgradeWindow", this.ResidentialQuarter, false, false);
			}
		}
	}

	private void OnTrainOptsButtonClicked(UIBaseControl obj)
	{
		ResidentialQuarterLogic residentialQuarter = this.ResidentialQuarter;
		ResidentialQuarterLogic oppositeCityScreenLogic = null;
		RouteLogic currentRoute = (this.ResidentialQuarter != null) ? this.ResidentialQuarter.Route : null;
		if (residentialQuarter != null && oppositeCityScreenLogic != null && currentRoute != null)
		{
			int num = Math.Min(residentialQuarter.m_item.m_itemLevel, oppositeCityScreenLogic.m_item.m_itemLevel);
			List<Contract> list = new List<Contract>();
			foreach (UIContractPanelItemData uicontractPanelItemData in this.m_contractPanelsItemData)
			{
				if (uicontractPanelItemData.Contract.ItemData.m_itemLevel <= num)
				{
					list.Add(uicontractPanelItemData.Contract);
				}
				if (list.Count >= 4)
				{
					break;
				}
			}
			UITransportWindow.Context context = new UITransportWindow.Context
			{
				m_UniqueId = currentRoute.Id,
				m_Contracts = list,
				m_Route = currentRoute,
				m_Mine = null,
				m_Quarter = this.ResidentialQuarter,
				m_OppositesQuarter = this.GetOppositeFreeQuarter(1)
			};
			WindowsManager.Instance.OpenWindow("UITransportWindow", context, true, false);
		}
	}

	/// <summary>
	/// Picks the first unoccupied shield whose route transport type matches. The route is selected
	/// only if it is Working.
	/// </summary>
	public void SelectRouteByType(int routeType)
	{
		UICityShield uicityShield = (from x in this.m_CityShields
		where (int)x.Route.TransportType == routeType && !x.Route.Occupied
		select x).FirstOrDefault<UICityShield>();
		if (uicityShield == null)
		{
			return;
		}
		if (uicityShield.Route.State == RouteState.Working)
		{
			this.OnCityButtonClick(uicityShield);
		}
	}

	/// <summary>
	/// Selects by route id. As in SelectRouteByType, only a Working route is passed to
	/// OnCityButtonClick.
	/// </summary>
	public void SelectRoute(int routeID)
	{
		UICityShield uicityShield = (from x in this.m_CityShields
		where x.Route.Id == routeID
		select x).FirstOrDefault<UICityShield>();
		if (uicityShield == null)
		{
			return;
		}
		if (uicityShield.Route.State == RouteState.Working)
		{
			this.OnCityButtonClick(uicityShield);
		}
	}

	/// <summary>
	/// Cancels the action queue when there is no data, or when the city list is non-empty and lacks
	/// this city. It also cancels when none of the listed contracts belong to this quarter.
	/// Otherwise Tools picks one contract by the quarter's level and the highest-level flag.
	/// </summary>
	public void ShowContractGuide(HighlightContractInWindowData highlightData)
	{
		if (highlightData == null)
		{
			ActionQueue.CancelActionQueue();
			return;
		}
		if (highlightData.m_CityIds.Count > 0 && !highlightData.m_CityIds.Contains(this.ResidentialQuarter.CityScreenLogic.CityItemId))
		{
			ActionQueue.CancelActionQueue();
			return;
		}
		List<int> list = new List<int>();
		if (highlightData.m_ContractItemIds.Count > 0 && this.ResidentialQuarter != null)
		{
			foreach (int item in highlightData.m_ContractItemIds)
			{
				if (this.ResidentialQuarter.m_item.m_contracts.Contains(item))
				{
					list.Add(item);
				}
			}
		}
		if (list.Count == 0)
		{
			ActionQueue.CancelActionQueue();
			return;
		}
		BaseItem baseItem = Tools.SelectContractIdByFromContractsIdList(list, this.ResidentialQuarter.m_item.m_itemLevel, highlightData.m_HighlightHighestLevelContract);
		if (baseItem != null)
		{
			this.ShowGuideExecuteContract(baseItem.m_itemId);
		}
		else
		{
			ActionQueue.CancelActionQueue();
		}
	}

	/// <summary>
	/// Acts only when no guide is active and a panel for the contract exists. The mode is set
	/// before the container scrolls to that panel.
	/// </summary>
	public void ShowGuideExecuteContract(int contractItemId)
	{
		if (this.m_GuideMode == UIResidentialWindowEx.GuideMode.None)
		{
			UIContractPanelBig uicontractPanelBig = this.ContractContainer.ContractPanels.FirstOrDefault((UIContractPanelBig cp) => cp.ContractPanelItemData.Contract.ItemData.m_itemId == contractItemId);
			if (uicontractPanelBig != null)
			{
				this.m_GuideMode = UIResidentialWindowEx.GuideMode.ExecuteContract;
				this.ContractContainer.MoveToContractItem(contractItemId, true);
			}
		}
	}

	public void HideGuideExecuteContract()
	{
		if (this.m_GuideMode == UIResidentialWindowEx.GuideMode.ExecuteContract)
		{
			this.m_GuideMode = UIResidentialWindowEx.GuideMode.None;
			GUIManager.Instance.m_Pointer.HidePointer(this);
		}
	}

	/// <summary>
	/// Only records the mode; HideGuideBuildRoute later clears it and hides the pointer.
	/// </summary>
	public void ShowGuideBuildRoute(int routeId)
	{
		if (this.m_GuideMode == UIResidentialWindowEx.GuideMode.None)
		{
			this.m_GuideMode = UIResidentialWindowEx.GuideMode.BuildRoute;
		}
	}

	public void HideGuideBuildRoute()
	{
		if (this.m_GuideMode == UIResidentialWindowEx.GuideMode.BuildRoute)
		{
			this.m_GuideMode = UIResidentialWindowEx.GuideMode.None;
			GUIManager.Instance.m_Pointer.HidePointer(this);
		}
	}

	/// <summary>
	/// Ends whichever guide is active, leaves the mode at None in every case, and always hides this
	/// window's pointer.
	/// </summary>
	public void HideGuide()
	{
		if (this.m_GuideMode == UIResidentialWindowEx.GuideMode.ExecuteContract)
		{
			this.HideGuideExecuteContract();
		}
		if (this.m_GuideMode == UIResidentialWindowEx.GuideMode.BuildRoute)
		{
			this.HideGuideBuildRoute();
		}
		else
		{
			this.m_GuideMode = UIResidentialWindowEx.GuideMode.None;
		}
		GUIManager.Instance.m_Pointer.HidePointer(this);
	}

	/// <summary>
	/// Returns true when an event was sent to a button. For ButtonExecuteContract, itemId 0 targets
	/// the panel in the active slot; any other id targets the panel with that contract item.
	/// SelectRoad matches shields by destination city item id, and ButtonCreateNewProfile presses
	/// the matching panel's transport button.
	/// </summary>
	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		if (componentIdentifier == ComponentId.ButtonExecuteContract)
		{
			if (itemId != 0)
			{
				UIContractPanelBig[] componentsInChildren = base.GetComponentsInChildren<UIContractPanelBig>();
				foreach (UIContractPanelBig uicontractPanelBig in componentsInChildren)
				{
					if (uicontractPanelBig.ContractPanelItemData.Contract.ItemData.m_itemId == itemId)
					{
						uicontractPanelBig.m_StartButton.SendMessage(eventIdentifier.GetStringValue());
						return true;
					}
				}
				return false;
			}
			UIContractPanelBig componentInChildren = this.m_contractContainer.m_ActiveSlot.GetComponentInChildren<UIContractPanelBig>();
			componentInChildren.m_StartButton.SendMessage(eventIdentifier.GetStringValue());
			return true;
		}
		else
		{
			if (componentIdentifier == ComponentId.SelectRoad)
			{
				UICityShield uicityShield = (from a in this.m_CityShields
				where (a.Destination as CityLogic).ItemData.m_itemId == itemId
				select a).FirstOrDefault<UICityShield>();
				if (uicityShield != null)
				{
					this.OnCityButtonClick(uicityShield);
					return true;
				}
			}
			if (componentIdentifier == ComponentId.ButtonCreateNewProfile)
			{
				foreach (UIContractPanelBig uicontractPanelBig2 in base.GetComponentsInChildren<UIContractPanelBig>())
				{
					if (uicontractPanelBig2.ContractPanelItemData.Contract.ItemData.m_itemId == itemId)
					{
						uicontractPanelBig2.m_TransportButton.SendMessage(eventIdentifier.GetStringValue());
						return true;
					}
				}
			}
			return false;
		}
	}

	[UnityEngine.SerializeField]
	private UIBaseButton m_closeButton;
	[UnityEngine.SerializeField]
	private UILabel m_windowLabel;
	[UnityEngine.SerializeField]
	private UIBaseImage m_iconResourceType;
	[UnityEngine.SerializeField]
	private UISlider m_resourceProgress;
	[UnityEngine.SerializeField]
	private UIBaseButton m_upgradeButton;
	[UnityEngine.SerializeField]
	private UIContractContainer m_contractContainer;
	[UnityEngine.SerializeField]
	private UIMineSwitcher m_MineSwitcher;
	[UnityEngine.SerializeField]
	private UICityShield m_CityShieldPrefab;
	/// <summary>
	/// Shields this window instantiates and owns. DestroyCityShields destroys them before each
	/// rebuild.
	/// </summary>
	private List<UICityShield> m_CityShields = new List<UICityShield>();
	private UIContractPanelItemData[] m_contractPanelsItemData;
	/// <summary>
	/// The selected shield. Its route and destination feed the panel data, the opposite-quarter
	/// lookups and contract execution.
	/// </summary>
	private UICityShield m_CurrentCityShield;
	/// <summary>
	/// Profile from the last enabled start click, read by ExecuteContract when creating transport.
	/// </summary>
	private TransportProfile m_transportProfileCurrent;
	/// <summary>
	/// Guide state; Show methods act only from None, and the Hide methods return it to None.
	/// </summary>
	private UIResidentialWindowEx.GuideMode m_GuideMode;

	private const int CONTRACTS_COUNT_MAX = 4;

	private enum GuideMode
	{
		None,
		ExecuteContract,
		BuildRoute
	}

	/// <summary>
	/// Per-shield snapshot used by GetSelectableCityShield, so each shield's contract and best
	/// destination quarter are looked up once.
	/// </summary>
	public class UICityShieldCompareData
	{
		public UICityShield m_Shield;

		public Contract m_Contract;

		public ResidentialQuarterLogic m_Quarter;
	}
}
