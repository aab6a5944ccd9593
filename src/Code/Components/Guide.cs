/*
 * Turns a goal into an on-screen guide. Goals include building, upgrading or rapid-finishing a
 * quarter, finding a contract, resource or item, and opening a shop or craft section. Most entry
 * points clear the current pointer guides, choose a target from city, mine, map-quarter and item
 * data, then append highlight, context and window-message actions to a new ActionQueue and start
 * it. Selection routines such as the item-id BuildQuarter overload,
 * HighlightQuarterByQuarterTypeByCity, BuidQuarterByType and FindContractsByIDs pick a target and
 * hand it to BuildQuarter, RapidBuildQuarter, UpgradeQuarter, FindMines, FindMapQuarters or
 * FindGlobalMapZone. Queue order matters: HUD buttons and cities come before the in-window steps
 * they lead to.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;

public static class Guide
{
	/// <summary>
	/// Points the player at a city by item id; an unknown id leaves only the cleared guides. The
	/// city screen is hidden first so the global map is in view. A city that is available gets a
	/// queued ActionHighlightCity on its map sprite. One that is not available instead shows the
	/// guide on its map zone and moves the map camera to that zone's local position, with no queue
	/// at all.
	/// </summary>
	public static void HiglightCityByID(int CityID)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();

		CityScreenLogic cityScreenLogic = CityScreenManager.Instance.GetCity(CityID);
		if (cityScreenLogic == null)
		{
			return;
		}
		GameManager.Instance.HideCityScreen();

		if (cityScreenLogic.CityLogic.IsAvailable)
		{
			ActionQueue actionQ = ActionQueue.CreateActionQueue();
			ActionHighlightCity city = BaseAction.CreateAction<ActionHighlightCity>();
			city.m_cityView = cityScreenLogic.CityLogic.GetComponent<CityMapSprite>();
			actionQ.AddAction(city);
			actionQ.StartQueue();
		}
		else
		{
			cityScreenLogic.CityLogic.MapZone.ShowGuide();
			GameManager.Instance.m_MapCamera.StartFocusing(cityScreenLogic.CityLogic.MapZone.transform.localPosition);
		}
	}

	/// <summary>
	/// Guides the player to an engine modification unlocked by a research. ResearchUtility decides
	/// what the research leads to; a null result ends the method with only the guides cleared. A
	/// TransportItem result leads to the craft window focused on that item. A TransportEngine
	/// result leads through the depot window to the engine window's modification section. Both
	/// branches append to one queue, which is started at the end either way.
	/// </summary>
	public static void InstallEngineModificationByReserch(Research research)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		object resultBelong = ResearchUtility.GetRedirectFromResearchTarget(research);
		if (resultBelong == null)
		{
			return;
		}

		ActionQueue actionQ = ActionQueue.CreateActionQueue();
		if (resultBelong is TransportItem)
		{
			TransportItem transport_item = resultBelong as TransportItem;

			// The HUD craft button is highlighted only when no window is open; with a window
			// already showing, the queue starts at the UICraftWindow context step.
			if (WindowsManager.Instance.ActiveWindow == null)
			{
				ActionHighlightGuiButton higlight_craft_button = BaseAction.CreateAction<ActionHighlightGuiButton>();
				higlight_craft_button.m_Button = GUIManager.Instance.BottomHudPanel.LeftPanel.m_CraftButton;
				actionQ.AddAction(higlight_craft_button);
			}

			UICraftWindow.ContextData contextData = new UICraftWindow.ContextData();
			contextData.m_FocusItemId = transport_item.m_itemId;
			ActionSendContexToWindow sendContextData = BaseAction.CreateAction<ActionSendContexToWindow>();
			sendContextData.m_WindowTypeName = "UICraftWindow";
			sendContextData.m_WindowContext = contextData;
			actionQ.AddAction(sendContextData);
		}

		if (resultBelong is TransportEngine)
		{
			TransportEngine transport_engine = resultBelong as TransportEngine;

			// The modification is looked up from the research's own item id, not from the engine;
			// its item id becomes the argument of the FocusModification message further down.
			EngineModificationItem unlocked_modification = ResearchUtility.GetModificationItemUnlockedByResearch(research.Item.m_itemId);
			int unlocked_mod_id = unlocked_modification.m_itemId;

			if (WindowsManager.Instance.ActiveWindow == null)
			{
				ActionHighlightGuiButton higlight_depo_button = BaseAction.CreateAction<ActionHighlightGuiButton>();
				higlight_depo_button.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_DepoButton;
				actionQ.AddAction(higlight_depo_button);
			}

			UIDepoWindow.Context depoWindowContext = new UIDepoWindow.Context();
			depoWindowContext.m_HiglitedEngine = transport_engine;
			depoWindowContext.m_HigliteInfoButton = true;
			// The depot tab follows the engine's transport type; a type other than Train, Water or
			// Air leaves m_DepoSection at its initial value.
			switch (transport_engine.Type)
			{
				case TransportType.Train:
					depoWindowContext.m_DepoSection = DepoSection.Train;
					break;
				case TransportType.Water:
					depoWindowContext.m_DepoSection = DepoSection.Water;
					break;
				case TransportType.Air:
					depoWindowContext.m_DepoSection = DepoSection.Air;
					break;
			}
			ActionSendContexToWindow sendDepoWindowContext = BaseAction.CreateAction<ActionSendContexToWindow>();
			sendDepoWindowContext.m_WindowTypeName = "UIDepoWindow";
			sendDepoWindowContext.m_WindowContext = depoWindowContext;
			actionQ.AddAction(sendDepoWindowContext);

			UIEngineWindow.ContextData engineWindowContext = new UIEngineWindow.ContextData();
			engineWindowContext.m_Data = transport_engine;
			engineWindowContext.m_FocusWindowSection = UIEngineWindow.WindowSection.Modifications;
			engineWindowContext.m_EngineModificationIdToGuideTo = unlocked_mod_id;
			ActionDummy dummy = BaseAction.CreateAction<ActionDummy>();
			dummy.GlobalEvent = GlobalEvent.ShowWindow;
			actionQ.AddAction(dummy); // ждем когда окно UIEngineWindow откроется на ActionSendMessageToWindow

			// All three window steps for the engine branch carry the same unlocked modification
			// id, so the depot, engine window and message agree on one target.
			ActionSendMessageToWindow sendEngineWindowContext = BaseAction.CreateAction<ActionSendMessageToWindow>();
			sendEngineWindowContext.m_WindowTypeNames.Add("UIEngineWindow");
			sendEngineWindowContext.m_Messages.Add("FocusModification");
			sendEngineWindowContext.m_Argument = unlocked_mod_id;
			actionQ.AddAction(sendEngineWindowContext);
		}

		actionQ.StartQueue();
	}

	/// <summary>
	/// Guides toward building a quarter item, optionally limited to the given city ids (null or
	/// empty means every city). If no available city remains, a non-empty CitiesId sends the player
	/// to a listed city through HiglightCityByID; otherwise nothing happens. Items above level 1
	/// are first treated as upgrades of an existing quarter of the same sequence. Building then
	/// searches the open city first and ends in RapidBuildQuarter or the quarter overload of
	/// BuildQuarter.
	/// </summary>
	public static void BuildQuarter(int quarterItemId, List<int> CitiesId = null)
	{
		int quarterIdForBuild = quarterItemId;
		List<CityLogic> avaliableCities = GameManager.Instance.m_cityMapContainer.GetCities().Where(arg => arg.IsAvailable).ToList();
		if (CitiesId != null && CitiesId.Count > 0)
		{
			// The CitiesId filter runs after the availability filter, so listed cities that are
			// not available drop out here and lead to the fallback below.
			avaliableCities = avaliableCities.Where(arg => CitiesId.Contains(arg.ItemData.m_itemId)).ToList();
		}
		if (avaliableCities.Count == 0)
		{
			if (CitiesId != null && CitiesId.Count > 0)
			{
				// The fallback ignores availability and takes the first city, in container order,
				// whose item id is listed.
				CityLogic city = GameManager.Instance.m_cityMapContainer.GetCities().Where(arg => CitiesId.Contains(arg.ItemData.m_itemId)).FirstOrDefault();
				HiglightCityByID(city.ItemData.m_itemId);
			}
			return;
		}

		BaseItem quarterItem = PrefabData<ItemManager>.Instance.GetItem(quarterItemId);
		// For an item above level 1, the ids of the items returned by GetUpgradeSequencePrevious
		// mark quarters that could grow into it. Only quarters past WaitForBuilding in available
		// cities count. Example: with a Working level-1 and an Upgrading level-2 quarter found,
		// maxLvl is 2 and only the level-2 one is kept; it is Upgrading, so RapidBuildQuarter
		// runs. Had it been Working, UpgradeQuarter would run.
		if (quarterItem.m_itemLevel > 1)
		{
			List<int> quartersId = new List<int>();
			List<BaseItem> quarterItems = PrefabData<ItemManager>.Instance.GetUpgradeSequencePrevious(quarterItem);
			foreach (BaseItem item in quarterItems)
			{
				quartersId.Add(item.m_itemId);
			}
			List<BaseQuarterLogic> upgradingOrWorkingQuarterList = new List<BaseQuarterLogic>();
			foreach (CityLogic cityLogic in avaliableCities)
			{
				upgradingOrWorkingQuarterList.AddRange(cityLogic.CityScreenLogic.Quarters.Where(x => x.State != QuarterState.WaitForBuilding && quartersId.Contains(x.m_item.m_itemId)));
			}
			if (upgradingOrWorkingQuarterList.Count > 0)
			{
				int maxLvl = upgradingOrWorkingQuarterList.OrderByDescending(x => x.m_item.m_itemLevel).First().m_item.m_itemLevel;
				upgradingOrWorkingQuarterList = upgradingOrWorkingQuarterList.Where(x => x.m_item.m_itemLevel == maxLvl).ToList();
				// Tie-break among the highest-level candidates: one already Upgrading, then one
				// with no ActiveContract, then the first in list order (city order, then quarter
				// order).
				BaseQuarterLogic socket_quarter = upgradingOrWorkingQuarterList.Where(x => x.State == QuarterState.Upgrading).FirstOrDefault();
				if (socket_quarter == null)
				{
					socket_quarter = upgradingOrWorkingQuarterList.Where(x => x.ActiveContract == null).FirstOrDefault();
				}
				if (socket_quarter == null)
				{
					socket_quarter = upgradingOrWorkingQuarterList.FirstOrDefault();
				}
				if (socket_quarter.State == QuarterState.Upgrading)
				{
					RapidBuildQuarter(socket_quarter);
				}
				else
				{
					UpgradeQuarter(socket_quarter);
				}
				return;
			}
			else
			{
				// No quarter of the sequence exists yet, so the guide switches to building the
				// sequence's level-1 item; quarterIdForBuild is what BuildQuarterCheckCity
				// searches for below.
				BaseItem item = quarterItems.FirstOrDefault(x => x.m_itemLevel == 1);
				quarterIdForBuild = item.m_itemId;
			}
		}

		BaseQuarterLogic quarterForBuild = null;
		// The city whose screen is open is tried first and then removed from avaliableCities so
		// the loop below does not check it again. The remaining cities are tried in container
		// order and the first hit wins.
		if (CityScreenManager.Instance.m_cityScreen != null && avaliableCities.Contains(CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityLogic))
		{
			quarterForBuild = BuildQuarterCheckCity(CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityLogic, quarterIdForBuild);
			avaliableCities.Remove(CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityLogic);
		}
		if (quarterForBuild == null)
		{
			foreach (CityLogic cityLogic in avaliableCities)
			{
				quarterForBuild = BuildQuarterCheckCity(cityLogic, quarterIdForBuild);
				if (quarterForBuild != null)
				{
					break;
				}
			}
		}
		if (quarterForBuild != null)
		{
			// A quarter returned in Building state is already under construction and gets the
			// rapid-finish guide; one in WaitForBuilding gets the build guide.
			if (quarterForBuild.State == QuarterState.Building)
			{
				RapidBuildQuarter(quarterForBuild);
			}
			else
			{
				BuildQuarter(quarterForBuild);
			}
		}
	}

	/// <summary>
	/// Finds, in one city, a quarter slot for the given item id. A quarter of that item already
	/// Building wins outright. Otherwise only WaitForBuilding quarters whose building zone exists
	/// and is WaitForBuild or LevelRequiered qualify. They are compared in list order, and the
	/// method returns null when none qualifies.
	/// </summary>
	private static BaseQuarterLogic BuildQuarterCheckCity(CityLogic city, int quarterItemId)
	{
		BaseQuarterLogic quarterForBuild = city.CityScreenLogic.Quarters.FirstOrDefault(x => x.State == QuarterState.Building && x.m_item.m_itemId == quarterItemId);
		if (quarterForBuild != null)
		{
			return quarterForBuild;
		}

		BuildingZoneLogic buildingZoneForBuild = null;
		foreach (BaseQuarterLogic quarter in city.CityScreenLogic.Quarters.Where(x => x.m_item.m_itemId == quarterItemId))
		{
			if (quarter.State != QuarterState.WaitForBuilding)
			{
				continue;
			}
			BuildingZoneLogic buildingZone = city.CityScreenLogic.BuildingZones.FirstOrDefault(arg => arg.m_itemId == quarter.m_zoneBuildingId);
			if (buildingZone == null || (buildingZone.State != BuildingZoneState.WaitForBuild && buildingZone.State != BuildingZoneState.LevelRequiered))
			{
				continue;
			}
			if (buildingZoneForBuild == null)
			{
				buildingZoneForBuild = buildingZone;
				quarterForBuild = quarter;
			}
			else
			{
				// When the candidate zone and the current pick are in different states, the
				// candidate replaces the pick. When they share a state, the lower zone item level
				// wins and a tie keeps the earlier one. Example: A is WaitForBuild level 1; B,
				// LevelRequiered level 3, replaces A; C, WaitForBuild level 5, replaces B. So C's
				// quarter is returned.
				if (buildingZone.State == BuildingZoneState.LevelRequiered)
				{
					if (buildingZoneForBuild.State == BuildingZoneState.LevelRequiered)
					{
						if (buildingZoneForBuild.m_item.m_itemLevel > buildingZone.m_item.m_itemLevel)
						{
							buildingZoneForBuild = buildingZone;
							quarterForBuild = quarter;
						}
					}
					else
					{
						buildingZoneForBuild = buildingZone;
						quarterForBuild = quarter;
					}
				}
				else
				{
					if (buildingZoneForBuild.State == BuildingZoneState.LevelRequiered)
					{
						buildingZoneForBuild = buildingZone;
						quarterForBuild = quarter;
					}
					else if (buildingZoneForBuild.m_item.m_itemLevel > buildingZone.m_item.m_itemLevel)
					{
						buildingZoneForBuild = buildingZone;
						quarterForBuild = quarter;
					}
				}
			}
		}
		return quarterForBuild;
	}

	/// <summary>
	/// Builds the guide for putting up one quarter. It first checks whether building is possible,
	/// and each failing check returns. If the city is not available, the guide goes to the city's
	/// map zone, or a Destroyable quarter shows the dismantle message. A zone waiting on a level
	/// shows a message whose button leads to upgrading the administration quarter, and a missing
	/// zone shows the dismantle message. Otherwise the queue leads to the city, then the building
	/// zone, then the quarter's entry in the build window.
	/// </summary>
	public static void BuildQuarter(BaseQuarterLogic quarter)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (quarter == null)
		{
			return;
		}
		if (quarter.State != QuarterState.WaitForBuilding)
		{
			UpgradeQuarter(quarter);
		}
		CityLogic city = quarter.CityScreenLogic.CityLogic;
		BuildingZoneLogic buildingZone = quarter.CityScreenLogic.BuildingZones.FirstOrDefault(x => x.m_itemId == quarter.m_zoneBuildingId);
		if (city != null && !city.IsAvailable)
		{
			if (!quarter.Destroyable)
			{
				FindGlobalMapZone(city.MapZone);
			}
			else
			{
				// Info windows here and below open only when no other window is active; otherwise
				// nothing is shown and the method just returns.
				if (WindowsManager.Instance.ActiveWindow == null)
				{
					UIInfoWindowEx.ContextData contextData = new UIInfoWindowEx.ContextData();
					contextData.m_Message = LocMan.GetStr("no_free_building_slots_error_dismantle");
					WindowsManager.Instance.OpenWindow("UIInfoWindowEx", contextData, true);
				}
			}
			return;
		}
		else if (buildingZone != null)
		{
			if (buildingZone.State == BuildingZoneState.LevelRequiered)
			{
				if (WindowsManager.Instance.ActiveWindow == null)
				{
					// The administration quarter is read into a local before the window opens. The
					// button callback captures it and hands UpgradeQuarter on it to
					// DelayedActionController rather than calling it inside the button's action.
					BaseQuarterLogic admin_quarter = quarter.CityScreenLogic.AdministartionQuarter;
					UIInfoWindowEx.ContextData contextData = new UIInfoWindowEx.ContextData();
					contextData.m_Message = LocMan.GetStr("no_free_building_slots_error_admin");
					contextData.m_Buttons.Add(new UIInfoWindowExButton.ButtonData()
					{
						m_ButtonText = LocMan.GetStr("show_btn"),
						m_ButtonAction = delegate {
							DelayedActionController.Instance.SetDelayedAction(delegate {
								UpgradeQuarter(admin_quarter);
							});
						}
					});
					WindowsManager.Instance.OpenWindow("UIInfoWindowEx", contextData, true);
				}
				return;
			}
		}
		else
		{
			if (WindowsManager.Instance.ActiveWindow == null)
			{
				UIInfoWindowEx.ContextData contextData = new UIInfoWindowEx.ContextData();
				contextData.m_Message = LocMan.GetStr("no_free_building_slots_error_dismantle");
				WindowsManager.Instance.OpenWindow("UIInfoWindowEx", contextData, true);
			}
			return;
		}

		CityMapSprite city_map_sprite = quarter.CityScreenLogic.CityLogic.GetComponent<CityMapSprite>();
		ActionQueue actionQ = ActionQueue.CreateActionQueue();
		// Navigation prefix also used by RapidBuildQuarter, UpgradeQuarter and
		// BuildQuarterByItemByCity. With another city's screen open, the global map button and
		// then the target city are highlighted; with no city screen open, only the city. With the
		// target city already open, nothing is added.
		if (CityScreenManager.Instance.m_cityScreen != null)
		{
			if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != quarter.CityScreenLogic.CityItemId)
			{
				ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
				globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				actionQ.AddAction(globalMapButton);

				ActionHighlightCity cityAction = BaseAction.CreateAction<ActionHighlightCity>();
				cityAction.m_cityView = city_map_sprite;
				actionQ.AddAction(cityAction);
			}
		}
		else
		{
			ActionHighlightCity cityAction = BaseAction.CreateAction<ActionHighlightCity>();
			cityAction.m_cityView = city_map_sprite;
			actionQ.AddAction(cityAction);
		}

		// The zone highlight gets the quarter's m_zoneBuildingId as a one-element array, and the
		// build window step points at the quarter's item id, so the player is led to the zone and
		// then to this item.
		ActionHighlightBuildingZones bidingZones = BaseAction.CreateAction<ActionHighlightBuildingZones>();
		bidingZones.m_cityId = quarter.CityScreenLogic.CityItemId;
		bidingZones.m_buildingZoneIds = new int[] { quarter.m_zoneBuildingId };
		actionQ.AddAction(bidingZones);

		ActionHighlightQuarterInBuildQuarterWindow quartersInWindow = BaseAction.CreateAction<ActionHighlightQuarterInBuildQuarterWindow>();
		quartersInWindow.m_QuarterItemId = quarter.m_item.m_itemId;
		actionQ.AddAction(quartersInWindow);

		actionQ.StartQueue();
	}

	/// <summary>
	/// Guides to finishing a quarter fast. After the same city navigation as BuildQuarter, the
	/// quarter is highlighted by its m_id. ShowRapidGuide then goes with its ID to every window in
	/// WindowsListRapid. The state is not checked here; callers in this class pass a quarter that
	/// is Building or Upgrading.
	/// </summary>
	public static void RapidBuildQuarter(BaseQuarterLogic quarter)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (quarter == null)
		{
			return;
		}

		ActionQueue actionQ = ActionQueue.CreateActionQueue();
		CityMapSprite city_map_sprite = quarter.CityScreenLogic.CityLogic.GetComponent<CityMapSprite>();
		if (CityScreenManager.Instance.m_cityScreen != null)
		{
			if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != quarter.CityScreenLogic.CityItemId)
			{
				ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
				globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				actionQ.AddAction(globalMapButton);

				ActionHighlightCity city = BaseAction.CreateAction<ActionHighlightCity>();
				city.m_cityView = city_map_sprite;
				actionQ.AddAction(city);
			}
		}
		else
		{
			ActionHighlightCity city = BaseAction.CreateAction<ActionHighlightCity>();
			city.m_cityView = city_map_sprite;
			actionQ.AddAction(city);
		}

		ActionHighlightQuarter quarterA = BaseAction.CreateAction<ActionHighlightQuarter>();
		quarterA.m_cityId = quarter.CityScreenLogic.CityItemId;
		quarterA.m_quarterId = quarter.m_id;
		actionQ.AddAction(quarterA);

		ActionSendMessageToWindow rapidGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
		rapidGuide.m_WindowTypeNames.AddRange(ActionSendMessageToWindow.WindowsListRapid);
		rapidGuide.m_Messages.Add("ShowRapidGuide");
		rapidGuide.m_ItemIDs.Add(quarter.ID);
		actionQ.AddAction(rapidGuide);

		actionQ.StartQueue();
	}

	/// <summary>
	/// Guides toward more capacity for one quarter type, in the city with item id CityID or, when
	/// CityID is 0, in any city. Only quarters with HasUpgrade count; if none exist the player gets
	/// an info message instead. A target is picked in stages from available cities, falling back to
	/// quarters in unavailable cities. It then goes to UpgradeQuarter or BuildQuarter, directly or
	/// from an info window's button, depending on showInfoWindow.
	/// </summary>
	public static void HighlightQuarterByQuarterTypeByCity(QuarterItem.QuarterType quarter_type, int CityID, bool showInfoWindow)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		List<BaseQuarterLogic> list = CityScreenManager.Instance.GetAllQuarterList(quarter_type).Where(x => x.HasUpgrade).ToList();

		if (list.Count == 0)
		{
			// The default location shows a plain max-level message. Other locations show the
			// per-type slot message, whose button closes all windows and highlights the HUD
			// button.
			if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
			{
				var contextData = new UIInfoWindow.ContextData();
				contextData.m_Message = LocMan.GetStr("max_level_reached_capacity");
				WindowsManager.Instance.OpenWindow("UIInfoWindow", contextData, false);
			}
			else
			{
				ShowInfoWindowByQuarterType(quarter_type, () =>
				{
					WindowsManager.Instance.CloseAllWindows();
					HighlightGlobalMapButton();
				});
			}
			return;
		}

		List<BaseQuarterLogic> avalableUpgradeQuarterList = new List<BaseQuarterLogic>();

		if (CityID == 0)
		{
			avalableUpgradeQuarterList = list.Where(x => x.CityScreenLogic.CityLogic.IsAvailable).ToList();
		}
		else
		{
			avalableUpgradeQuarterList = list.Where(x => x.CityScreenLogic.CityLogic.IsAvailable && x.CityScreenLogic.m_item.m_itemId == CityID).ToList();
		}

		BaseQuarterLogic targetQuarter = null;
		if (avalableUpgradeQuarterList.Count != 0)
		{
			// Selection order among available cities: a quarter Building or Upgrading; for
			// non-transport types, any Working quarter; then the lowest-level Working quarter,
			// which only changes the result for the three transport types; then a WaitForBuilding
			// quarter whose zone is neither Default nor Builded, lowest zone level first. Example
			// for TransportTrain: Working quarters at levels 3 and 1 give the level-1 one.
			targetQuarter = avalableUpgradeQuarterList.FirstOrDefault(x => x.State == QuarterState.Building || x.State == QuarterState.Upgrading);
			if (targetQuarter == null && quarter_type != QuarterItem.QuarterType.TransportAir && quarter_type != QuarterItem.QuarterType.TransportWater && quarter_type != QuarterItem.QuarterType.TransportTrain)
			{
				targetQuarter = avalableUpgradeQuarterList.FirstOrDefault(x => x.State == QuarterState.Working);
			}
			if (targetQuarter == null)
			{
				List<BaseQuarterLogic> workingQuarter = avalableUpgradeQuarterList.Where(q => q.State == QuarterState.Working).ToList();
				if (workingQuarter.Any())
				{
					foreach (BaseQuarterLogic item in workingQuarter)
					{
						if (targetQuarter == null || targetQuarter.m_item.m_itemLevel > item.m_item.m_itemLevel)
						{
							targetQuarter = item;
						}
					}
				}
				if (targetQuarter == null)
				{
					BuildingZoneLogic buildingZone = null;
					for (int i = 0; i < avalableUpgradeQuarterList.Count; i++)
					{
						if (avalableUpgradeQuarterList[i].State == QuarterState.WaitForBuilding)
						{
							BuildingZoneLogic bz = avalableUpgradeQuarterList[i].CityScreenLogic.BuildingZones.FirstOrDefault(z => z.m_itemId == avalableUpgradeQuarterList[i].m_zoneBuildingId);
							if (bz != null && bz.State != BuildingZoneState.Default && bz.State != BuildingZoneState.Builded)
							{
								if (buildingZone == null)
								{
									buildingZone = bz;
									targetQuarter = avalableUpgradeQuarterList[i];
								}
								else
								{
									if (buildingZone.m_item.m_itemLevel > bz.m_item.m_itemLevel)
									{
										buildingZone = bz;
										targetQuarter = avalableUpgradeQuarterList[i];
									}
								}
							}
						}
					}
				}
			}
		}
		if (targetQuarter == null)
		{
			targetQuarter = avalableUpgradeQuarterList.FirstOrDefault(x => x.State == QuarterState.Working);
		}
		// Still no target, so a quarter in a city that is not available is chosen: the one whose
		// map zone needs the lowest PlayerLevel. UpgradeQuarter sends such a quarter toward its
		// map zone, and so does BuildQuarter when the quarter is not Destroyable.
		if (targetQuarter == null)
		{
			if (CityID == 0)
			{
				targetQuarter = list.Where(x => !x.CityScreenLogic.CityLogic.IsAvailable).OrderBy(x => x.CityScreenLogic.CityLogic.MapZone.Item.PlayerLevel).FirstOrDefault();
			}
			else
			{
				targetQuarter = list.Where(x => !x.CityScreenLogic.CityLogic.IsAvailable && x.CityScreenLogic.CityLogic.ItemData.m_itemId == CityID).OrderBy(x => x.CityScreenLogic.CityLogic.MapZone.Item.PlayerLevel).FirstOrDefault();
			}
		}

		// With showInfoWindow, the chosen guide runs from the info window's button after it closes
		// all windows; the button reads start_upgrade even when the action is BuildQuarter.
		// Without it, a null target does nothing.
		if (showInfoWindow)
		{
			if (targetQuarter == null)
			{
				if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
				{
					var contextData = new UIInfoWindow.ContextData();
					contextData.m_Message = LocMan.GetStr("max_level_reached_capacity");
					WindowsManager.Instance.OpenWindow("UIInfoWindow", contextData, false);
				}
				else
				{
					ShowInfoWindowByQuarterType(quarter_type, () =>
					{
						WindowsManager.Instance.CloseAllWindows();
						HighlightGlobalMapButton();
					});
				}
			}
			else if (targetQuarter.State != QuarterState.WaitForBuilding)
			{
				ShowInfoWindowByQuarterType(quarter_type, () =>
				{
					WindowsManager.Instance.CloseAllWindows();
					UpgradeQuarter(targetQuarter);
				});
			}
			else
			{
				ShowInfoWindowByQuarterType(quarter_type, () =>
				{
					WindowsManager.Instance.CloseAllWindows();
					BuildQuarter(targetQuarter);
				});
			}
		}
		else
		{
			if (targetQuarter != null)
			{
				if (targetQuarter.State != QuarterState.WaitForBuilding)
				{
					UpgradeQuarter(targetQuarter);
				}
				else
				{
					BuildQuarter(targetQuarter);
				}
			}
		}

	}


	/// <summary>
	/// Shortcut for any city (CityID 0) with the info window shown before the guide.
	/// </summary>
	public static void HighlightUpgradeQuarterByQuarterType(QuarterItem.QuarterType quarter_type)
	{
		HighlightQuarterByQuarterTypeByCity(quarter_type, 0, true);
	}

	/// <summary>
	/// Opens UIInfoWindow with a start_upgrade button that runs buttonAction. TransportAir and
	/// TransportWater have their own message key; every other type, not only TransportTrain, gets
	/// the train slot text.
	/// </summary>
	public static void ShowInfoWindowByQuarterType(QuarterItem.QuarterType quarterType, Action buttonAction)
	{
		var contextData = new UIInfoWindow.ContextData();
		contextData.m_ButtonText = LocMan.GetStr("start_upgrade");
		contextData.m_ButtonAction = buttonAction;
		switch (quarterType)
		{
			case QuarterItem.QuarterType.TransportAir:
				{
					contextData.m_Message = LocMan.GetStr("no_available_air_slots_text");
					break;
				}
			case QuarterItem.QuarterType.TransportWater:
				{
					contextData.m_Message = LocMan.GetStr("no_available_water_slots_text");
					break;
				}
			default:
				{
					contextData.m_Message = LocMan.GetStr("no_available_train_slots_text");
					break;
				}
		}
		WindowsManager.Instance.OpenWindow("UIInfoWindow", contextData, false);
	}

	/// <summary>
	/// Guides to building a quarter of the given type, from buildable quarters in Building or
	/// WaitForBuilding. One already Building gets RapidBuildQuarter. Otherwise the best building
	/// zone in available cities is chosen for BuildQuarter. With no available city at all, the
	/// player is sent to the map zone with the lowest PlayerLevel. All windows are closed before
	/// handing over to a quarter guide.
	/// </summary>
	public static void BuidQuarterByType(QuarterItem.QuarterType quarter_type, System.Action failAction)
	{
		var quarterList = CityScreenManager.Instance.GetAllBuildebleQuarterList(quarter_type).Where(x => x.State == QuarterState.Building || x.State == QuarterState.WaitForBuilding).ToList();

		if (quarterList.Count > 0)
		{
			BaseQuarterLogic targetQuarter = quarterList.FirstOrDefault(x => x.State == QuarterState.Building);
			if (targetQuarter == null)
			{
				List<BaseQuarterLogic> availableCities = quarterList.Where(x => x.CityScreenLogic.CityLogic.IsAvailable).ToList();

				BuildingZoneLogic selectedZone = null;

				if (availableCities.Count > 0)
				{
					foreach (BaseQuarterLogic quarter in availableCities)
					{
						BuildingZoneLogic zone = quarter.CityScreenLogic.BuildingZones.FirstOrDefault(x => quarter.m_zoneBuildingId == x.m_item.m_itemId);
						if (zone != null && zone.State != BuildingZoneState.Builded && zone.State != BuildingZoneState.Default)
						{
							if (selectedZone == null)
							{
								selectedZone = zone;
								targetQuarter = quarter;
							}
							else
							{
								// Zone ranking: a WaitForBuild zone beats any other state, and the
								// lower item level breaks ties between WaitForBuild zones. A zone
								// in another state replaces the pick only if the pick is not
								// WaitForBuild either and the zone has a lower level. Example:
								// LevelRequiered level 2, then WaitForBuild level 4, then
								// WaitForBuild level 3 ends on the level-3 zone.
								if (zone.State == BuildingZoneState.WaitForBuild)
								{
									if (selectedZone.State != BuildingZoneState.WaitForBuild)
									{
										selectedZone = zone;
										targetQuarter = quarter;
									}
									else
									{
										if (zone.m_item.m_itemLevel < selectedZone.m_item.m_itemLevel)
										{
											selectedZone = zone;
											targetQuarter = quarter;
										}
									}
								}
								else
								{
									if (zone.m_item.m_itemLevel < selectedZone.m_item.m_itemLevel && selectedZone.State != BuildingZoneState.WaitForBuild)
									{
										selectedZone = zone;
										targetQuarter = quarter;
									}
								}
							}
						}
					}
				}
				else
				{
					// No candidate lies in an available city, so the quarter whose city map zone
					// has the lowest PlayerLevel is taken, a tie keeping the first. A
					// non-Destroyable one leads to its map zone through FindGlobalMapZone; a
					// Destroyable one gets the dismantle message when no window is open.
					BaseQuarterLogic quarter = null;
					GlobalMapZone mapZone = null;
					foreach (BaseQuarterLogic item in quarterList)
					{
						if (mapZone == null)
						{
							mapZone = item.CityScreenLogic.CityLogic.MapZone;
							quarter = item;
						}
						else
						{
							if (mapZone.Item.PlayerLevel > item.CityScreenLogic.CityLogic.MapZone.Item.PlayerLevel)
							{
								mapZone = item.CityScreenLogic.CityLogic.MapZone;
								quarter = item;
							}
						}
					}
					if (mapZone != null && !quarter.Destroyable)
					{
						FindGlobalMapZone(mapZone);
					}
					else
					{
						if (WindowsManager.Instance.ActiveWindow == null)
						{
							UIInfoWindowEx.ContextData contextData = new UIInfoWindowEx.ContextData();
							contextData.m_Message = LocMan.GetStr("no_free_building_slots_error_dismantle");
							WindowsManager.Instance.OpenWindow("UIInfoWindowEx", contextData, true);
						}
					}
					return;
				}

				if (selectedZone != null)
				{
					WindowsManager.Instance.CloseAllWindows();
					BuildQuarter(targetQuarter);
					return;
				}
			}
			else
			{
				WindowsManager.Instance.CloseAllWindows();
				RapidBuildQuarter(targetQuarter);
				return;
			}
		}

		// Reached when the candidate list is empty, or when available cities offer no zone that
		// passed the filter; a null failAction is skipped.
		if (failAction != null)
		{
			failAction();
		}
	}

	/// <summary>
	/// Highlights the button of a HUD shield, taking the UIBaseButton from GetComponentInChildren,
	/// else from the shield's own GameObject.
	/// </summary>
	public static void HighlightShield(UIHUDShieldController shield)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		ActionQueue actionQ = ActionQueue.CreateActionQueue();
		UIBaseButton button = shield.GetComponentInChildren<UIBaseButton>();
		if (button == null)
		{
			button = shield.GetComponent<UIBaseButton>();
		}
		ActionHighlightGuiButton actionA = BaseAction.CreateAction<ActionHighlightGuiButton>();
		actionA.m_Button = button;
		actionQ.AddAction(actionA);
		actionQ.StartQueue();
	}

	/// <summary>
	/// The control highlighted is the right panel's m_InstanceButton, not the m_GlobalMapButton
	/// used by the navigation steps elsewhere in this class.
	/// </summary>
	public static void HighlightGlobalMapButton()
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		ActionQueue actionQ = ActionQueue.CreateActionQueue();
		ActionHighlightGuiButton actionA = BaseAction.CreateAction<ActionHighlightGuiButton>();
		actionA.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_InstanceButton;
		actionQ.AddAction(actionA);
		actionQ.StartQueue();
	}

	/// <summary>
	/// Highlights several quarters at once. Only the first quarter's city is highlighted on the
	/// map, so quarters of other cities get no city highlight of their own. Each quarter is
	/// highlighted with its own city id inside one MultiActions tied to ShowCityScreen.
	/// </summary>
	public static void HighlightQuarters(BaseQuarterLogic[] quarters)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if ((quarters == null) || (quarters.Length == 0))
		{
			return;
		}
		ActionQueue actionQ = ActionQueue.CreateActionQueue();
		ActionHighlightCity cityAction = BaseAction.CreateAction<ActionHighlightCity>();
		cityAction.m_cityView = quarters[0].CityScreenLogic.CityLogic.GetComponent<CityMapSprite>();
		actionQ.AddAction(cityAction);

		MultiActions multiAction = BaseAction.CreateAction<MultiActions>();
		multiAction.GlobalEvent = GlobalEvent.ShowCityScreen;
		foreach (BaseQuarterLogic quarter in quarters)
		{
			ActionHighlightQuarter quarterAction = BaseAction.CreateAction<ActionHighlightQuarter>();
			quarterAction.m_cityId = quarter.CityScreenLogic.CityLogic.ItemData.m_itemId;
			quarterAction.m_quarterId = quarter.m_id;
			multiAction.AddAction(quarterAction);
		}
		actionQ.AddAction(multiAction);
		actionQ.StartQueue();
	}

	/// <summary>
	/// This guide opens the city screen at once through GameManager.ShowCityScreen instead of
	/// queuing a city highlight, then queues only the quarter highlight.
	/// </summary>
	public static void HighlightQuarter(BaseQuarterLogic quarter)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (quarter == null)
		{
			return;
		}
		GameManager.Instance.ShowCityScreen(quarter.CityScreenLogic.CityLogic.GetComponent<CityMapSprite>());
		ActionQueue actionQ = ActionQueue.CreateActionQueue();
		ActionHighlightQuarter quarterAction = BaseAction.CreateAction<ActionHighlightQuarter>();
		quarterAction.m_cityId = quarter.CityScreenLogic.CityItemId;
		quarterAction.m_quarterId = quarter.m_id;
		actionQ.AddAction(quarterAction);
		actionQ.StartQueue();
	}

	/// <summary>
	/// Guides to upgrading a quarter, or to rapid-finishing it when it is Upgrading or Building.
	/// For a city that is not available, the guide leads to the city's map zone instead, through
	/// the global map button if a city screen is open. A city without a CityMapSprite gets no
	/// guide.
	/// </summary>
	public static void UpgradeQuarter(BaseQuarterLogic quarter)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (quarter == null)
		{
			return;
		}
		CityLogic city = quarter.CityScreenLogic.CityLogic;
		if (city != null)
		{
			if (!city.IsAvailable)
			{
				ActionQueue actionQueue = ActionQueue.CreateActionQueue();
				if (CityScreenManager.Instance.m_cityScreen != null)
				{
					ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
					globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
					actionQueue.AddAction(globalMapButton);
				}

				ActionHighlightZone zone = BaseAction.CreateAction<ActionHighlightZone>();
				zone.m_Area = city.MapZone;
				actionQueue.AddAction(zone);

				actionQueue.StartQueue();
				return;
			}
			CityMapSprite city_map_sprite = city.GetComponent<CityMapSprite>();
			if (city_map_sprite != null)
			{
				ActionQueue actionQ = ActionQueue.CreateActionQueue();
				if (CityScreenManager.Instance.m_cityScreen != null)
				{
					if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != quarter.CityScreenLogic.CityItemId)
					{
						ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
						globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
						actionQ.AddAction(globalMapButton);

						ActionHighlightCity cityAction = BaseAction.CreateAction<ActionHighlightCity>();
						cityAction.m_cityView = city_map_sprite;
						actionQ.AddAction(cityAction);
					}
				}
				else
				{
					ActionHighlightCity cityAction = BaseAction.CreateAction<ActionHighlightCity>();
					cityAction.m_cityView = city_map_sprite;
					actionQ.AddAction(cityAction);
				}

				// The quarter is highlighted only when no window is open; with a window already
				// showing, the queue goes straight to the window messages.
				if (WindowsManager.Instance.ActiveWindow == null)
				{
					ActionHighlightQuarter quarterA = BaseAction.CreateAction<ActionHighlightQuarter>();
					quarterA.m_quarterId = quarter.m_id;
					quarterA.m_cityId = quarter.CityScreenLogic.m_item.m_itemId;
					actionQ.AddAction(quarterA);
				}

				if (quarter.State == QuarterState.Upgrading || quarter.State == QuarterState.Building)
				{
					ActionSendMessageToWindow rapidShieldGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
					rapidShieldGuide.m_WindowTypeNames.Add("UIRapidWindow");
					rapidShieldGuide.m_Messages.Add("ShowRapidGuide");
					rapidShieldGuide.m_ItemIDs.Add(quarter.ID);
					actionQ.AddAction(rapidShieldGuide);
				}
				else
				{
					// All three messages in this branch carry the quarter's ID, while the
					// highlight above uses its m_id; the upgrade pointer goes to every window in
					// WindowsListUpgrade.
					ActionSendMessageToWindow PointerGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
					PointerGuide.m_Messages.Add("ShowUpgradeGuidePointerIDs");
					PointerGuide.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListUpgrade;
					PointerGuide.m_ItemIDs.Add(quarter.ID);
					actionQ.AddAction(PointerGuide);

					ActionSendMessageToWindow upgradeGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
					upgradeGuide.m_Messages.Add("ShowUpgradeGuide");
					upgradeGuide.m_WindowTypeNames.Add("UIQuarterUpgradeWindow");
					upgradeGuide.m_ItemIDs.Add(quarter.ID);
					actionQ.AddAction(upgradeGuide);

					ActionDummy dummy = BaseAction.CreateAction<ActionDummy>();
					dummy.GlobalEvent = GlobalEvent.ShowWindow;
					actionQ.AddAction(dummy); // ждем когда окно откроется на ActionSendMessageToWindow
				}

				actionQ.StartQueue();
			}
		}
	}

	/// <summary>
	/// Guides to upgrading mines. Nulls are dropped and the mines are highlighted. A MultiActions
	/// tied to ShowWindow then sends both the upgrade pointer and the rapid guide. Mine IDs are
	/// deduplicated first, and one list is handed to both messages.
	/// </summary>
	public static void UpgradeMines(List<MineLogic> mines)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (mines == null)
		{
			return;
		}

		mines = mines.Where(x => x != null).ToList();
		if (mines != null && mines.Count > 0)
		{
			ActionQueue actionQ = ActionQueue.CreateActionQueue();
			ActionHighlightMines higlightMine = BaseAction.CreateAction<ActionHighlightMines>();
			higlightMine.m_Mines = mines.ToArray();
			actionQ.AddAction(higlightMine);

			List<int> minesId = new List<int>();
			foreach (MineLogic mine in mines)
			{
				if (!minesId.Contains(mine.ID))
				{
					minesId.Add(mine.ID);
				}
			}

			MultiActions multiA = BaseAction.CreateAction<MultiActions>();
			multiA.GlobalEvent = GlobalEvent.ShowWindow;

			ActionSendMessageToWindow upgradeGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
			upgradeGuide.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListUpgrade;
			upgradeGuide.m_ItemIDs = minesId;
			upgradeGuide.m_Messages.Add("ShowUpgradeGuidePointerIDs");
			multiA.AddAction(upgradeGuide);

			ActionSendMessageToWindow rapidGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
			rapidGuide.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
			rapidGuide.m_ItemIDs = minesId;
			rapidGuide.m_Messages.Add("ShowRapidGuide");
			multiA.AddAction(rapidGuide);

			actionQ.AddAction(multiA);

			actionQ.StartQueue();
		}
	}

	/// <summary>
	/// Highlights mines on the global map with no window messages; when a city screen is open, the
	/// global map button is highlighted first.
	/// </summary>
	public static void HiglightMines(List<MineLogic> mines)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (mines == null)
		{
			return;
		}

		mines = mines.Where(x => x != null).ToList();
		if (mines != null && mines.Count > 0)
		{
			ActionQueue actionQ = ActionQueue.CreateActionQueue();

			if (CityScreenManager.Instance.m_cityScreen != null)
			{
				ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
				globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				actionQ.AddAction(globalMapButton);
			}

			ActionHighlightMines higlightMine = BaseAction.CreateAction<ActionHighlightMines>();
			higlightMine.m_Mines = mines.ToArray();
			actionQ.AddAction(higlightMine);
			actionQ.StartQueue();
		}
	}

	/// <summary>
	/// An empty list leaves only the cleared guides; otherwise all places go to one
	/// ActionHIghlightPlace.
	/// </summary>
	public static void HighlightPlaces(List<Vector3> places)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (places.Count > 0)
		{
			ActionQueue actionQ = ActionQueue.CreateActionQueue();

			ActionHIghlightPlace higlitePlaces = BaseAction.CreateAction<ActionHIghlightPlace>();
			higlitePlaces.m_Places = places.ToArray();

			actionQ.AddAction(higlitePlaces);
			actionQ.StartQueue();
		}
	}

	/// <summary>
	/// Guides to building mines. The mine highlight is queued only when no window is open. A
	/// MultiActions tied to ShowWindow sends ShowBuildGuide to UIMineBuildWindow and ShowRapidGuide
	/// to the rapid windows. Unlike UpgradeMines, the ID list is not deduplicated, so a mine listed
	/// twice appears twice.
	/// </summary>
	public static void BuildMines(List<MineLogic> mines)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (mines == null)
		{
			return;
		}
		mines = mines.Where(x => x != null).ToList();
		if (mines != null && mines.Count > 0)
		{
			ActionQueue actionQ = ActionQueue.CreateActionQueue();

			if (WindowsManager.Instance.ActiveWindow == null)
			{
				ActionHighlightMines higlightMine = BaseAction.CreateAction<ActionHighlightMines>();
				higlightMine.m_Mines = mines.ToArray();
				actionQ.AddAction(higlightMine);
			}

			MultiActions multiA = BaseAction.CreateAction<MultiActions>();
			multiA.GlobalEvent = GlobalEvent.ShowWindow;

			List<int> minesId = new List<int>();
			for (int i = 0; i < mines.Count; i++)
			{
				minesId.Add(mines[i].ID);
			}

			ActionSendMessageToWindow buildGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
			buildGuide.m_WindowTypeNames.Add("UIMineBuildWindow");
			buildGuide.m_Messages.Add("ShowBuildGuide");
			buildGuide.m_ItemIDs = minesId;
			multiA.AddAction(buildGuide);

			ActionSendMessageToWindow rapidGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
			rapidGuide.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
			rapidGuide.m_ItemIDs = minesId;
			rapidGuide.m_Messages.Add("ShowRapidGuide");
			multiA.AddAction(rapidGuide);

			actionQ.AddAction(multiA);

			actionQ.StartQueue();
		}
	}

	/// <summary>
	/// Opens the shop at a section, Craft by default. The HUD shop button is highlighted only when
	/// no window is open, then the UIShopWindow context carrying the section is queued.
	/// </summary>
	public static void OpenShop(ShopSection section = ShopSection.Craft)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		ActionQueue actionQ = ActionQueue.CreateActionQueue();

		if (WindowsManager.Instance.ActiveWindow == null)
		{
			ActionHighlightGuiButton higlightCraftButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
			higlightCraftButton.m_Button = GUIManager.Instance.BottomHudPanel.LeftPanel.m_ShopButton;
			actionQ.AddAction(higlightCraftButton);
		}

		ActionSendContexToWindow sendContextData = BaseAction.CreateAction<ActionSendContexToWindow>();
		UIShopWindow.Context contextData = new UIShopWindow.Context();
		contextData.m_ShopSection = section;
		sendContextData.m_WindowTypeName = "UIShopWindow";
		sendContextData.m_WindowContext = contextData;
		actionQ.AddAction(sendContextData);

		actionQ.StartQueue();
	}

	/// <summary>
	/// Same flow as OpenShop for the craft window, with the section, Train by default, sent as
	/// m_FocusWindowSection.
	/// </summary>
	public static void OpenCraft(UICraftWindow.WindowSection section = UICraftWindow.WindowSection.Train)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		ActionQueue actionQ = ActionQueue.CreateActionQueue();

		if (WindowsManager.Instance.ActiveWindow == null)
		{
			ActionHighlightGuiButton higlightCraftButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
			higlightCraftButton.m_Button = GUIManager.Instance.BottomHudPanel.LeftPanel.m_CraftButton;
			actionQ.AddAction(higlightCraftButton);
		}

		ActionSendContexToWindow sendContextData = BaseAction.CreateAction<ActionSendContexToWindow>();
		UICraftWindow.ContextData contextData = new UICraftWindow.ContextData();
		contextData.m_FocusWindowSection = section;
		sendContextData.m_WindowTypeName = "UICraftWindow";
		sendContextData.m_WindowContext = contextData;
		actionQ.AddAction(sendContextData);

		actionQ.StartQueue();
	}

	/// <summary>
	/// Leads to mines and optionally to given contracts in UIMineWindow. Available mines are
	/// highlighted; only when none is available does the guide go to a map zone instead. A null or
	/// empty contracts_id skips the contract step.
	/// </summary>
	public static void FindMines(List<MineLogic> mines, List<int> contracts_id = null, bool highlightHighestLevelContract = false)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (mines.Count > 0)
		{
			ActionQueue actionQ = ActionQueue.CreateActionQueue();
			if (CityScreenManager.Instance.m_cityScreen != null)
			{
				ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
				globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				actionQ.AddAction(globalMapButton);
			}
			if (mines.Count(x => x.IsAvailable) > 0)
			{
				ActionHighlightMines highlightMines = BaseAction.CreateAction<ActionHighlightMines>();
				highlightMines.m_Mines = mines.Where(x => x.IsAvailable).ToArray<MineLogic>();
				actionQ.AddAction(highlightMines);

				if (contracts_id != null && contracts_id.Count > 0)
				{
					ActionHighlightContractInWindow highlightContract = BaseAction.CreateAction<ActionHighlightContractInWindow>();
					highlightContract.m_HighlightContractInWindowData.m_ContractItemIds = contracts_id;
					highlightContract.m_HighlightContractInWindowData.m_HighlightHighestLevelContract = highlightHighestLevelContract;
					highlightContract.m_WindowTypeName = "UIMineWindow";
					actionQ.AddAction(highlightContract);
				}
			}
			else
			{
				// Among mines whose map zone is closed but borders an opened zone, the lowest
				// PlayerLevel wins, a tie keeping the first. Example: zones at PlayerLevel 12 and
				// 8 with an opened neighbour, and 5 without one, give the level-8 zone. With no
				// such zone, the queue is cancelled, even if it already holds the global map
				// button.
				GlobalMapZone zone = null;
				int levelMore = int.MaxValue;
				foreach (MineLogic mine in mines)
				{
					if (mine.MapZone != null && !mine.MapZone.Opened && mine.MapZone.AnyNeighbourZoneOpened() && levelMore > mine.MapZone.Item.PlayerLevel)
					{
						levelMore = mine.MapZone.Item.PlayerLevel;
						zone = mine.MapZone;
					}
				}
				if (zone == null)
				{
					actionQ.CancelQueue();
					return;
				}
				ActionHighlightZone globalMapZone = BaseAction.CreateAction<ActionHighlightZone>();
				globalMapZone.m_Area = zone;
				actionQ.AddAction(globalMapZone);
			}

			actionQ.StartQueue();
		}
	}

	/// <summary>
	/// Same flow as FindMines for map quarters. Available ones are highlighted through the
	/// ShieldPosition of their MapQuarterView, and quarters without that view are skipped.
	/// Contracts go to UIMapQuarterWindow; otherwise the lowest-PlayerLevel closed zone next to an
	/// opened one is shown.
	/// </summary>
	public static void FindMapQuarters(List<MapQuarterLogic> map_quarters, List<int> contracts_id = null, bool highlightHighestLevelContract = false)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		if (map_quarters.Count > 0)
		{
			ActionQueue actionQ = ActionQueue.CreateActionQueue();
			if (CityScreenManager.Instance.m_cityScreen != null)
			{
				ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
				globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				actionQ.AddAction(globalMapButton);
			}
			if (map_quarters.Count(x => x.IsAvailable) > 0)
			{
				List<GameObject> objects = new List<GameObject>();
				foreach (MapQuarterLogic quarter in map_quarters.Where(x => x.IsAvailable))
				{
					MapQuarterView mapQuarter = quarter.gameObject.GetComponent<MapQuarterView>();
					if (mapQuarter != null)
					{
						objects.Add(mapQuarter.ShieldPosition);
					}
				}
				ActionHighlightObjects highlightObject = BaseAction.CreateAction<ActionHighlightObjects>();
				highlightObject.m_HighlightObjercts = objects.ToArray();
				actionQ.AddAction(highlightObject);
				if (contracts_id != null && contracts_id.Count > 0)
				{
					ActionHighlightContractInWindow highlightContract = BaseAction.CreateAction<ActionHighlightContractInWindow>();
					highlightContract.m_HighlightContractInWindowData.m_ContractItemIds = contracts_id;
					highlightContract.m_HighlightContractInWindowData.m_HighlightHighestLevelContract = highlightHighestLevelContract;
					highlightContract.m_WindowTypeName = "UIMapQuarterWindow";
					actionQ.AddAction(highlightContract);
				}
			}
			else
			{
				GlobalMapZone zone = null;
				int levelMore = int.MaxValue;
				foreach (MapQuarterLogic quarter in map_quarters)
				{
					if (!quarter.MapZone.Opened && quarter.MapZone.AnyNeighbourZoneOpened() && levelMore > quarter.MapZone.Item.PlayerLevel)
					{
						levelMore = quarter.MapZone.Item.PlayerLevel;
						zone = quarter.MapZone;
					}
				}
				if (zone == null)
				{
					actionQ.CancelQueue();
					return;
				}
				ActionHighlightZone globalMapZone = BaseAction.CreateAction<ActionHighlightZone>();
				globalMapZone.m_Area = zone;
				actionQ.AddAction(globalMapZone);
			}

			actionQ.StartQueue();
		}
	}

	/// <summary>
	/// Finds where the given contracts can be taken, trying mines, then map quarters, then city
	/// quarters; the first two hand over to FindMines or FindMapQuarters. For city quarters it
	/// gathers Working quarters offering a contract. It guides into the first available city
	/// holding one, else to the map zone of an unavailable one, else to the best zone where such a
	/// quarter could be built.
	/// </summary>
	public static void FindContractsByIDs(List<int> contracts_id, bool highlightHighestLevelContract = false)
	{
		List<MineLogic> minesWithNeededContracts = MineManager.Instance.Mines.Where(m => m.ItemData.m_contractIds.Any(c => contracts_id.Contains(c))).ToList();
		if (minesWithNeededContracts.Count > 0)
		{
			FindMines(minesWithNeededContracts, contracts_id, highlightHighestLevelContract);
			return;
		}

		List<MapQuarterLogic> mapQuartersWithNeededContracts = MapQuartersManager.Instance.Quarters.Where(q => q.ItemData.m_contracts.Any(c => contracts_id.Contains(c))).ToList();
		if (mapQuartersWithNeededContracts.Count > 0)
		{
			FindMapQuarters(mapQuartersWithNeededContracts, contracts_id, highlightHighestLevelContract);
			return;
		}

		List<CityScreenLogic> citiesScreenLogics = new List<CityScreenLogic>();
		List<BaseQuarterLogic> workingQuartersWithNeededContracts = new List<BaseQuarterLogic>();
		foreach (CityScreenLogic city in CityScreenManager.Instance.m_cities)
		{
			foreach (BaseQuarterLogic quarter in city.Quarters.Where(q => q.State == QuarterState.Working && q.m_item.m_contracts.Any(x => contracts_id.Contains(x))))
			{
				// Office quarters stay in the quarter list but do not add their city. If any
				// matched, every Working TransportAir quarter of every city is added with its
				// city, so office contracts lead to air transport.
				if (!citiesScreenLogics.Contains(city) && quarter.m_item.m_type != QuarterItem.QuarterType.Office)
				{
					citiesScreenLogics.Add(city);
				}
				workingQuartersWithNeededContracts.Add(quarter);
			}
		}
		if (workingQuartersWithNeededContracts.Any(x => x.m_item.m_type == QuarterItem.QuarterType.Office))
		{
			foreach (CityScreenLogic city in CityScreenManager.Instance.m_cities)
			{
				foreach (BaseQuarterLogic quarter in city.Quarters.Where(q => q.State == QuarterState.Working && q.m_item.m_type == QuarterItem.QuarterType.TransportAir))
				{
					if (!citiesScreenLogics.Contains(city))
					{
						citiesScreenLogics.Add(city);
					}
					workingQuartersWithNeededContracts.Add(quarter);
				}
			}
		}

		ActionQueue actionQueue = ActionQueue.CreateActionQueue();
		if (citiesScreenLogics.Any(x => x.CityLogic.IsAvailable))
		{
			// The first available city in collection order is the target. Only the collected
			// quarters of that city are highlighted, inside one MultiActions tied to
			// ShowCityScreen.
			CityLogic city = citiesScreenLogics.FirstOrDefault(x => x.CityLogic.IsAvailable).CityLogic;
			var quarters = workingQuartersWithNeededContracts.Where(x => x.CityScreenLogic.CityLogic.ItemData.m_itemId == city.ItemData.m_itemId).ToList();

			if (CityScreenManager.Instance.m_cityScreen != null)
			{
				if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != city.ItemData.m_itemId)
				{
					ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
					globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
					actionQueue.AddAction(globalMapButton);

					CityMapSprite cityMap = city.GetComponent<CityMapSprite>();
					if (cityMap != null)
					{
						ActionHighlightCity highlightCity = BaseAction.CreateAction<ActionHighlightCity>();
						highlightCity.m_cityView = cityMap;
						actionQueue.AddAction(highlightCity);
					}
				}
			}
			else
			{
				CityMapSprite cityMap = city.GetComponent<CityMapSprite>();
				if (cityMap != null)
				{
					ActionHighlightCity highlightCity = BaseAction.CreateAction<ActionHighlightCity>();
					highlightCity.m_cityView = cityMap;
					actionQueue.AddAction(highlightCity);
				}
			}

			MultiActions multiA = BaseAction.CreateAction<MultiActions>();
			multiA.GlobalEvent = GlobalEvent.ShowCityScreen;
			foreach (BaseQuarterLogic quarter in quarters)
			{
				ActionHighlightQuarter quarterA = BaseAction.CreateAction<ActionHighlightQuarter>();
				quarterA.m_cityId = quarter.CityScreenLogic.CityLogic.ItemData.m_itemId;
				quarterA.m_quarterId = quarter.m_id;
				multiA.AddAction(quarterA);
			}
			actionQueue.AddAction(multiA);

			// With an air quarter among them, the air transport windows get their guides. The
			// indices put into m_ItemIDs for UIAirTransportWindow depend on whether an Office
			// quarter is present and on the AirContractCategory of each requested contract.
			if (quarters.Any(x => x.m_item.m_type == QuarterItem.QuarterType.TransportAir))
			{
				ActionSendMessageToWindow contractGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
				contractGuide.m_Messages.Add("ShowContractGuide");
				contractGuide.m_WindowTypeNames.Add("UIAirTransportQuarterWindow");
				contractGuide.m_ItemIDs.Add(0);
				actionQueue.AddAction(contractGuide);

				List<ContractItem> contracts = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(contracts_id).ToList();
				ActionSendMessageToWindow contractAirPasGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
				contractAirPasGuide.m_Messages.Add("ShowAirGuide");
				contractAirPasGuide.m_WindowTypeNames.Add("UIAirTransportWindow");
				if (quarters.Any(x => x.m_item.m_type == QuarterItem.QuarterType.Office))
				{
					contractAirPasGuide.m_ItemIDs.Add(1); // active AdminBtn
				}
				if (contracts.Any(arg => arg.m_AirCategory == AirContractCategory.Crystal))
				{
					contractAirPasGuide.m_ItemIDs.Add(0); // active CrystalBtn
				}
				if (contracts.Any(arg => arg.m_AirCategory == AirContractCategory.Admin))
				{
					contractAirPasGuide.m_ItemIDs.Add(1); // active AdminBtn
				}
				if (contracts.Any(arg => arg.m_AirCategory == AirContractCategory.Details))
				{
					contractAirPasGuide.m_ItemIDs.Add(2); // active PassengerBtn
				}
				actionQueue.AddAction(contractAirPasGuide);
			}
			else
			{
				// A Residential quarter gets the contract highlight twice: first for
				// UIResidentialWindow, then, after a dummy tied to ShowGlobalMap, for
				// UIResidentialWindowEx. Any other quarter type uses UIContractQuarterWindow.
				if (quarters.Any(x => x.m_item.m_type == QuarterItem.QuarterType.Residential))
				{
					ActionHighlightContractInWindow highlightContract1 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
					highlightContract1.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(contracts_id);
					highlightContract1.m_HighlightContractInWindowData.m_HighlightHighestLevelContract = highlightHighestLevelContract;
					highlightContract1.m_WindowTypeName = "UIResidentialWindow";
					actionQueue.AddAction(highlightContract1);

					ActionDummy dummy = BaseAction.CreateAction<ActionDummy>();
					dummy.GlobalEvent = GlobalEvent.ShowGlobalMap;
					actionQueue.AddAction(dummy); // ждем когда окно UIResidentialWindowEx откроется на ActionSendMessageToWindow

					ActionHighlightContractInWindow highlightContract = BaseAction.CreateAction<ActionHighlightContractInWindow>();
					highlightContract.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(contracts_id);
					highlightContract.m_HighlightContractInWindowData.m_HighlightHighestLevelContract = highlightHighestLevelContract;
					highlightContract.m_WindowTypeName = "UIResidentialWindowEx";
					actionQueue.AddAction(highlightContract);
				}
				else
				{
					ActionHighlightContractInWindow highlightContract = BaseAction.CreateAction<ActionHighlightContractInWindow>();
					highlightContract.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(contracts_id);
					highlightContract.m_HighlightContractInWindowData.m_HighlightHighestLevelContract = highlightHighestLevelContract;
					highlightContract.m_WindowTypeName = "UIContractQuarterWindow";
					actionQueue.AddAction(highlightContract);
				}
			}
		}
		else if (citiesScreenLogics.Count(x => !x.CityLogic.IsAvailable) > 0)
		{
			// No available city: the first city, in collection order, whose map zone is closed and
			// borders an opened zone is shown; with none, the queue is cancelled.
			GlobalMapZone globalMapZone = null;
			foreach (CityScreenLogic city in citiesScreenLogics)
			{
				if (!city.CityLogic.MapZone.Opened && city.CityLogic.MapZone.AnyNeighbourZoneOpened())
				{
					globalMapZone = city.CityLogic.MapZone;
					break;
				}
			}
			if (globalMapZone == null)
			{
				actionQueue.CancelQueue();
				return;
			}
			if (CityScreenManager.Instance.m_cityScreen != null)
			{
				ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
				globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				actionQueue.AddAction(globalMapButton);
			}
			ActionHighlightZone zone = BaseAction.CreateAction<ActionHighlightZone>();
			zone.m_Area = globalMapZone;
			actionQueue.AddAction(zone);
		}
		else
		{
			BuildingZoneLogic buildingZone = null;
			BaseQuarterLogic baseQuarter = null;
			CityScreenLogic cityWithneededContracts = null;

			// No Working quarter offers the contracts, so quarters in available cities that could
			// offer them once built are searched. The first zone neither Builded nor Default
			// becomes the pick. A WaitForBuild zone then replaces the pick when its level is
			// lower, whatever the pick's state. A LevelRequiered zone replaces it only if the pick
			// is LevelRequiered with a higher level. Example: LevelRequiered level 4, then
			// WaitForBuild level 2 replaces it.
			foreach (CityScreenLogic city in CityScreenManager.Instance.m_cities.Where(x => x.CityLogic.IsAvailable))
			{
				foreach (BaseQuarterLogic quarter in city.Quarters.Where(q => q.m_item.m_contracts.Any(x => contracts_id.Contains(x))))
				{
					BuildingZoneLogic zone = city.BuildingZones.FirstOrDefault(bz => bz.m_itemId == quarter.m_zoneBuildingId);
					if (zone != null)
					{
						if (buildingZone == null && zone.State != BuildingZoneState.Builded && zone.State != BuildingZoneState.Default)
						{
							buildingZone = zone;
							baseQuarter = quarter;
							cityWithneededContracts = city;
						}
						else
						{
							if (zone.State == BuildingZoneState.WaitForBuild)
							{
								if (buildingZone.m_item.m_itemLevel > zone.m_item.m_itemLevel)
								{
									buildingZone = zone;
									baseQuarter = quarter;
									cityWithneededContracts = city;
								}
							}
							else if (zone.State == BuildingZoneState.LevelRequiered)
							{
								if (buildingZone.State == BuildingZoneState.LevelRequiered)
								{
									if (buildingZone.m_item.m_itemLevel > zone.m_item.m_itemLevel)
									{
										buildingZone = zone;
										baseQuarter = quarter;
										cityWithneededContracts = city;
									}
								}
							}
						}
					}
				}
			}
			if (buildingZone != null)
			{
				if (CityScreenManager.Instance.m_cityScreen != null)
				{
					if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != cityWithneededContracts.m_item.m_itemId)
					{
						ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
						globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
						actionQueue.AddAction(globalMapButton);

						CityMapSprite cityMap = cityWithneededContracts.CityLogic.GetComponent<CityMapSprite>();
						if (cityMap != null)
						{
							ActionHighlightCity highlightCity = BaseAction.CreateAction<ActionHighlightCity>();
							highlightCity.m_cityView = cityMap;
							actionQueue.AddAction(highlightCity);
						}
					}
				}
				else
				{
					CityMapSprite cityMap = cityWithneededContracts.CityLogic.GetComponent<CityMapSprite>();
					if (cityMap != null)
					{
						ActionHighlightCity highlightCity = BaseAction.CreateAction<ActionHighlightCity>();
						highlightCity.m_cityView = cityMap;
						actionQueue.AddAction(highlightCity);
					}
				}

				// A WaitForBuild zone gets the zone highlight and the quarter's item in the build
				// window. Any other zone leads to the administration quarter, with the upgrade
				// pointer when it is Working or the rapid guide when it is Upgrading.
				if (buildingZone.State == BuildingZoneState.WaitForBuild)
				{
					ActionHighlightBuildingZones bidingZones = BaseAction.CreateAction<ActionHighlightBuildingZones>();
					bidingZones.m_cityId = cityWithneededContracts.m_item.m_itemId;
					bidingZones.m_buildingZoneIds = new int[] { buildingZone.m_item.m_itemId };
					actionQueue.AddAction(bidingZones);

					ActionHighlightQuarterInBuildQuarterWindow quartersInWindow = BaseAction.CreateAction<ActionHighlightQuarterInBuildQuarterWindow>();
					quartersInWindow.m_QuartersItemId.Add(baseQuarter.m_item.m_itemId);
					actionQueue.AddAction(quartersInWindow);
				}
				else
				{
					BaseQuarterLogic admin_quarter = cityWithneededContracts.AdministartionQuarter;
					ActionHighlightQuarter quarterA = BaseAction.CreateAction<ActionHighlightQuarter>();
					quarterA.m_quarterId = admin_quarter.m_id;
					quarterA.m_cityId = cityWithneededContracts.m_item.m_itemId;
					actionQueue.AddAction(quarterA);

					if (admin_quarter.State == QuarterState.Working)
					{
						ActionSendMessageToWindow upgradeGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
						upgradeGuide.m_Messages.Add("ShowUpgradeGuidePointerIDs");
						upgradeGuide.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListUpgrade;
						upgradeGuide.m_ItemIDs.Add(admin_quarter.ID);
						actionQueue.AddAction(upgradeGuide);
					}

					if (admin_quarter.State == QuarterState.Upgrading)
					{
						ActionSendMessageToWindow rapidShieldGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
						rapidShieldGuide.m_WindowTypeNames.Add("UIRapidWindow");
						rapidShieldGuide.m_Messages.Add("ShowRapidGuide");
						rapidShieldGuide.m_ItemIDs.Add(admin_quarter.ID);
						actionQueue.AddAction(rapidShieldGuide);
					}
				}
			}
			else
			{
				// Nothing matched anywhere, so only the global map button is highlighted.
				ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
				globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				actionQueue.AddAction(globalMapButton);
			}
		}

		actionQueue.StartQueue();
	}

	/// <summary>
	/// Converts the contracts to item ids in list order, which the callers in this class sort by
	/// level, and passes them on; an empty list does nothing.
	/// </summary>
	public static void FindContracts(List<ContractItem> contracts, bool highlightHighestLevelContract = false)
	{
		if (contracts.Count > 0)
		{
			List<int> contracts_id = new List<int>();
			foreach (ContractItem contract in contracts)
			{
				contracts_id.Add(contract.m_itemId);
			}
			if (contracts_id.Count > 0)
			{
				FindContractsByIDs(contracts_id, highlightHighestLevelContract);
			}

		}
	}

	/// <summary>
	/// Finds contracts that reward a resource. One fixed pair of resource and loading location is
	/// handled apart, using the contract ids of a fixed mine item, and nothing happens if that item
	/// is not a MineItem. Every other case searches ContractItems that pass CheckUnlockLocation and
	/// list the resource in m_rewardItems, lowest m_itemLevel first.
	/// </summary>
	public static void FindResource(int resource_id, bool highlightHighestLevelContract = false)
	{
		if (resource_id == 3969 && GameManager.LoadingLocationItemId == 3956)
		{
			MineItem firstMine = PrefabData<ItemManager>.Instance.GetItem(3962) as MineItem;
			if (firstMine != null)
			{
				FindContractsByIDs(firstMine.m_contractIds.ToList(), highlightHighestLevelContract);
			}
		}
		else
		{
			List<ContractItem> contractList = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(true).Where(con => con.CheckUnlockLocation() && con.m_rewardItems.Any(r => r.m_ItemId == resource_id)).OrderBy(con => con.m_itemLevel).ToList();
			if (contractList.Count > 0)
			{
				FindContracts(contractList, highlightHighestLevelContract);
			}
		}
	}

	/// <summary>
	/// Finds a way to get an item, trying sources in order and stopping at the first that yields a
	/// guide. The order is: mines feeding the given mine by route, then the craft window for
	/// recipes. After that come contracts rewarding the item, then contracts rewarding crates that
	/// hold it, then contracts whose completion rewards include it.
	/// </summary>
	public static void FindItem(int itemId, object searchObject = null)
	{
		if (searchObject is MineLogic)
		{
			MineLogic mine = (searchObject as MineLogic);

			// Routes whose head node is this mine's profile id are followed to their tail-node
			// mines. Every tail mine found is kept, and their available contracts that reward the
			// item are collected without duplicates. The mine guide runs only if both lists are
			// non-empty.
			List<RouteLogic> toMineRoutes = mine.Routes.Where(x => x.RouteProfile.m_HeadNodeId == mine.Profile.m_Id).ToList();
			if (toMineRoutes.Count > 0)
			{
				List<MineLogic> minesWithItem = new List<MineLogic>();
				List<int> contractsWithItem = new List<int>();
				foreach (var route in toMineRoutes)
				{
					MineLogic toMine = MineManager.Instance.GetMine(route.RouteProfile.m_TailNodeId);
					if (toMine != null)
					{
						minesWithItem.Add(toMine);

						foreach (var contract in toMine.GetAvailableContractsData().Where(con => con.m_rewardItems.Any(r => r.m_ItemId == itemId)))
						{
							if (!contractsWithItem.Contains(contract.m_itemId))
							{
								contractsWithItem.Add(contract.m_itemId);
							}
						}
					}
				}
				if (minesWithItem.Count > 0 && contractsWithItem.Count > 0)
				{
					WindowsManager.Instance.CloseAllWindows();
					FindMines(minesWithItem, contractsWithItem);
					return;
				}
			}
		}

		BaseItem item = PrefabData<ItemManager>.Instance.GetItem(itemId);
		if (item != null)
		{
			if (item is RecipeItem || item is RecipeIngredientItem)
			{
				// recipeId stays 0 when an ingredient has no recipe whose fixed rewards include
				// it; the craft guide is then skipped and the contract search below runs.
				int recipeId = 0;
				if (item is RecipeIngredientItem)
				{
					RecipeItem recipeItem = PrefabData<ItemManager>.Instance.GetItems<RecipeItem>(false).ToList().FirstOrDefault(x => x.m_RewardItemsFixed.Any(y => y.m_ItemId == itemId));
					if (recipeItem != null)
					{
						recipeId = recipeItem.m_itemId;
					}
				}
				else
				{
					recipeId = itemId;
				}
				if (recipeId != 0)
				{
					// An open craft window is kept and any other open window is closed; the craft
					// button is then highlighted only when no window remains open.
					if (WindowsManager.Instance.ActiveWindow != null && !(WindowsManager.Instance.ActiveWindow is UICraftWindow))
					{
						WindowsManager.Instance.CloseAllWindows();
					}

					GUIManager.Instance.m_Pointer.RemoveAllGuide();
					ActionQueue actionQueue = ActionQueue.CreateActionQueue();

					if (WindowsManager.Instance.ActiveWindow == null)
					{
						ActionHighlightGuiButton highlightCraftButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
						highlightCraftButton.m_Button = GUIManager.Instance.BottomHudPanel.LeftPanel.m_CraftButton;
						actionQueue.AddAction(highlightCraftButton);
					}

					ActionSendMessageToWindow highlight = BaseAction.CreateAction<ActionSendMessageToWindow>();
					highlight.m_WindowTypeNames.Add("UICraftWindow");
					highlight.m_Messages.Add("HiglightItem");
					highlight.m_ItemID = recipeId;
					actionQueue.AddAction(highlight);

					actionQueue.StartQueue();
					return;
				}
			}
		}

		List<ContractItem> contactWithItem = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(true).Where(con => con.CheckUnlockLocation() && con.m_rewardItems.Any(r => r.m_ItemId == itemId)).OrderBy(con => con.m_itemLevel).ToList();
		if (contactWithItem.Count > 0)
		{
			WindowsManager.Instance.CloseAllWindows();
			FindContracts(contactWithItem);
		}
		else
		{
			contactWithItem = new List<ContractItem>();
			// Second pass: crates whose m_rewardItems or m_completeRewards contain the item, then
			// contracts rewarding those crates. A contract rewarding several such crates appears
			// once per crate, and the combined list is sorted by level before use.
			List<CrateItem> allCrateItem = PrefabData<ItemManager>.Instance.GetItems<CrateItem>(true).Where(x => x.m_rewardItems.Any(y => y.m_ItemId == itemId) || x.m_completeRewards.ContainsItem(itemId)).ToList();
			foreach (CrateItem crate in allCrateItem)
			{
				List<ContractItem> contracts = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(true).Where(con => con.CheckUnlockLocation() && con.m_rewardItems.Any(r => r.m_ItemId == crate.m_itemId)).ToList();
				contactWithItem.AddRange(contracts);
			}
			if (contactWithItem.Count > 0)
			{
				WindowsManager.Instance.CloseAllWindows();
				FindContracts(contactWithItem.OrderBy(con => con.m_itemLevel).ToList());
			}
			else
			{
				contactWithItem = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(true).Where(con => con.CheckUnlockLocation() && con.m_completeRewards.ContainsItem(itemId)).OrderBy(con => con.m_itemLevel).ToList();
				if (contactWithItem.Count > 0)
				{
					WindowsManager.Instance.CloseAllWindows();
					FindContracts(contactWithItem);
				}
			}
		}
	}

	/// <summary>
	/// Guides to building one of the given quarter items in one city. After the city navigation, a
	/// level-1 quarter of those items already Building gets the quarter highlight and the rapid
	/// guide. Otherwise the building zones for those items are highlighted and the items marked in
	/// the build window. Map highlights are skipped when a window is open, and a city without a
	/// CityMapSprite gets no guide.
	/// </summary>
	public static void BuildQuarterByItemByCity(CityScreenLogic cityScreenLogic, int[] quartersItemId)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		CityLogic city = cityScreenLogic.CityLogic;
		if (city != null)
		{
			CityMapSprite city_map_sprite = city.GetComponent<CityMapSprite>();
			if (city_map_sprite != null)
			{
				ActionQueue actionQ = ActionQueue.CreateActionQueue();
				if (CityScreenManager.Instance.m_cityScreen != null)
				{
					if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != cityScreenLogic.CityItemId)
					{
						ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
						globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
						actionQ.AddAction(globalMapButton);

						ActionHighlightCity cityAction = BaseAction.CreateAction<ActionHighlightCity>();
						cityAction.m_cityView = city_map_sprite;
						actionQ.AddAction(cityAction);
					}
				}
				else
				{
					ActionHighlightCity cityAction = BaseAction.CreateAction<ActionHighlightCity>();
					cityAction.m_cityView = city_map_sprite;
					actionQ.AddAction(cityAction);
				}

				BaseQuarterLogic quarter = cityScreenLogic.GetQuartersByItemId(quartersItemId).FirstOrDefault(x => x.m_item.m_itemLevel == 1 && x.State == QuarterState.Building);
				if (quarter == null)
				{
					if (WindowsManager.Instance.ActiveWindow == null)
					{
						ActionHighlightBuildingZones bidingZones = BaseAction.CreateAction<ActionHighlightBuildingZones>();
						bidingZones.m_cityId = city.CityProfile.m_ItemId;
						bidingZones.m_buildingZoneIds = cityScreenLogic.GetBuildingZonesByQuarter(quartersItemId).Select(bz => bz.m_item.m_itemId).ToArray();
						// No zone is free for these items, so the LevelRequiered zone with the
						// lowest PlayerLevel is highlighted instead; if none exists either, the
						// action still goes in with an empty id array.
						if (bidingZones.m_buildingZoneIds.Count() == 0)
						{
							BuildingZoneLogic zone = cityScreenLogic.GetBuildingZonesLevelRequieredByQuarter(quartersItemId).OrderBy(x => x.m_item.PlayerLevel).FirstOrDefault();
							if (zone != null)
							{
								bidingZones.m_buildingZoneIds = new int[] { zone.m_item.m_itemId };
							}
						}
						actionQ.AddAction(bidingZones);
					}
					ActionHighlightQuarterInBuildQuarterWindow quartersInWindow = BaseAction.CreateAction<ActionHighlightQuarterInBuildQuarterWindow>();
					quartersInWindow.m_QuartersItemId = quartersItemId.ToList();
					actionQ.AddAction(quartersInWindow);
				}
				else
				{
					if (WindowsManager.Instance.ActiveWindow == null)
					{
						ActionHighlightQuarter quarterA = BaseAction.CreateAction<ActionHighlightQuarter>();
						quarterA.m_cityId = city.CityProfile.m_ItemId;
						quarterA.m_quarterId = quarter.m_id;
						actionQ.AddAction(quarterA);
					}

					ActionSendMessageToWindow rapidShieldGuide = BaseAction.CreateAction<ActionSendMessageToWindow>();
					rapidShieldGuide.m_WindowTypeNames.Add("UIRapidWindow");
					rapidShieldGuide.m_Messages.Add("ShowRapidGuide");
					rapidShieldGuide.m_ItemIDs.Add(quarter.ID);
					actionQ.AddAction(rapidShieldGuide);
				}
				actionQ.StartQueue();
			}
		}
	}

	/// <summary>
	/// Leads to a global map zone, through the global map button when a city screen is open.
	/// </summary>
	public static void FindGlobalMapZone(GlobalMapZone zone)
	{
		GUIManager.Instance.m_Pointer.RemoveAllGuide();
		ActionQueue actionQ = ActionQueue.CreateActionQueue();
		if (CityScreenManager.Instance.m_cityScreen != null)
		{
			ActionHighlightGuiButton globalMapButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
			globalMapButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
			actionQ.AddAction(globalMapButton);
		}
		ActionHighlightZone globalMapZone = BaseAction.CreateAction<ActionHighlightZone>();
		globalMapZone.m_Area = zone;
		actionQ.AddAction(globalMapZone);

		actionQ.StartQueue();
	}

	public static void FindResearch(int researchItemId)
	{
	}
}
