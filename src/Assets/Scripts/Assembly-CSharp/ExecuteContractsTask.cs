/*
 * Tracks a quest goal of running contracts whose item ids are in a fixed list, and guides the
 * player to a place where one can be run. Activation attaches a handler to ContractManager's
 * execution event and completion detaches it; each matching execution raises the task's progress.
 * OnShowGuide searches, in order, map buildings, map quarters, mines, city quarters and finally
 * city building zones, and stops at the first group that yields a target. It fills one ActionQueue
 * with highlight and window-message actions for that target and starts it; one building-zone case
 * cancels the queue and hands over to the quarter-upgrade guide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExecuteContractsTask : StorableQuestTask
{
	/// <summary>
	/// Contract item ids this task counts and guides toward. The constructor stores the item's
	/// array reference itself, so both the event handler and the guide read that same array.
	/// </summary>
	private int[] m_TargetContractItemIds;

	public ExecuteContractsTask(ExecuteContractsTaskItem item)
		: base(item)
	{
		m_TargetContractItemIds = item.m_ContractItemIds;
	}

	/// <summary>
	/// The handler is attached only once the task is active, so contracts executed earlier never
	/// count toward it.
	/// </summary>
	protected override void OnActivated()
	{
		ContractManager.Instance.OnContractExecuted += OnContractExecuted;
	}

	/// <summary>
	/// Detaching here pairs with OnActivated; without it, executions after completion would still
	/// reach OnContractExecuted and call IncreaseValue.
	/// </summary>
	protected override void OnCompleted()
	{
		ContractManager.Instance.OnContractExecuted -= OnContractExecuted;
	}

	public override void OnShowGuide()
	{
		// Every branch below appends to this one queue. Most branches start it and return early;
		// the rest fall through to the StartQueue call at the end of the method.
		ActionQueue actionQueue = ActionQueue.CreateActionQueue();
		List<GameObject> list = new List<GameObject>();
		// First choice: a map building whose contract is a target. If any match, the shield
		// positions of all matching buildings are highlighted together and no other source is
		// searched.
		foreach (MapBuildingLogic building in MapBuildingsManager.Instance.Buildings)
		{
			if (m_TargetContractItemIds.Contains(building.ContractItem.m_itemId))
			{
				list.Add(building.m_View.ShieldPosition);
			}
		}
		if (list.Count > 0)
		{
			ActionHighlightObjects action = BaseAction.CreateAction<ActionHighlightObjects>();
			action.m_HighlightObjercts = list.ToArray();
			actionQueue.AddAction(action);
			actionQueue.StartQueue();
			return;
		}
		MapQuarterLogic mapQuarterLogic = null;
		List<MapQuarterLogic> list2 = new List<MapQuarterLogic>();
		// Second choice: map quarters whose item data lists at least one target contract id.
		foreach (MapQuarterLogic quarter in MapQuartersManager.Instance.Quarters)
		{
			MapQuarterLogic mapQuarter = quarter;
			if (m_TargetContractItemIds.Any((int x) => mapQuarter.ItemData.m_contracts.Contains(x)))
			{
				list2.Add(mapQuarter);
			}
		}
		if (list2.Count > 0)
		{
			// Quarter pick order is: one already running a target contract, then one with no
			// active contract, then the first match. For example, with quarters A busy on another
			// contract and B idle, B is chosen.
			mapQuarterLogic = list2.FirstOrDefault((MapQuarterLogic x) => x.ActiveContract != null && m_TargetContractItemIds.Contains(x.ActiveContract.ItemData.m_itemId));
			if (mapQuarterLogic == null)
			{
				mapQuarterLogic = list2.FirstOrDefault((MapQuarterLogic x) => x.ActiveContract == null);
			}
			if (mapQuarterLogic == null)
			{
				mapQuarterLogic = list2.FirstOrDefault();
			}
			// A non-null m_cityScreen is treated as the player being inside a city, so the global
			// map button is highlighted first to lead them out.
			if (CityScreenManager.Instance.m_cityScreen != null)
			{
				ActionHighlightGuiButton action2 = BaseAction.CreateAction<ActionHighlightGuiButton>();
				action2.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				actionQueue.AddAction(action2);
			}
			// The quarter's guide position is only highlighted when no window is open. With a
			// window already open, the queue goes straight to the window-level step.
			if (WindowsManager.Instance.ActiveWindow == null)
			{
				BaseGuide component = mapQuarterLogic.GetComponent<BaseGuide>();
				if (component != null)
				{
					ActionHighlightObjects action3 = BaseAction.CreateAction<ActionHighlightObjects>();
					action3.m_HighlightObjercts = new GameObject[1] { component.m_GuidePosition.gameObject };
					actionQueue.AddAction(action3);
				}
			}
			// An idle quarter gets its target contracts highlighted in the quarter list windows. A
			// busy quarter gets the rapid guide for its active contract, followed by
			// ActionShowAgain pointing at this task.
			if (mapQuarterLogic.ActiveContract == null)
			{
				ActionHighlightContractInWindow action4 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
				action4.m_WindowTypeNames = ActionHighlightContractInWindow.MapQuarterList;
				action4.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(m_TargetContractItemIds);
				actionQueue.AddAction(action4);
			}
			else
			{
				ActionSendMessageToWindow action5 = BaseAction.CreateAction<ActionSendMessageToWindow>();
				action5.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
				action5.m_Messages.Add("ShowRapidGuide");
				action5.m_ItemIDs.Add(mapQuarterLogic.ActiveContract.Id);
				actionQueue.AddAction(action5);
				ActionShowAgain action6 = BaseAction.CreateAction<ActionShowAgain>();
				action6.m_Task = this;
				actionQueue.AddAction(action6);
			}
			actionQueue.StartQueue();
			return;
		}
		// Third choice: mines whose item data lists a target contract. list8 holds available but
		// unbuilt mines, and list7 holds available, built mines that are not Working. Working
		// mines are split three ways: list6 has a route with a live contract, list4 offers a
		// target contract at or below the mine's level, and list5 is the rest. list9 gathers the
		// route ids of live contracts. Unavailable mines go into no list.
		List<MineLogic> list3 = new List<MineLogic>();
		List<MineLogic> list4 = new List<MineLogic>();
		List<MineLogic> list5 = new List<MineLogic>();
		List<MineLogic> list6 = new List<MineLogic>();
		List<MineLogic> list7 = new List<MineLogic>();
		List<MineLogic> list8 = new List<MineLogic>();
		List<int> list9 = new List<int>();
		foreach (MineLogic item in MineManager.Instance.Mines.Where((MineLogic m) => m.ItemData.m_contractIds.Any((int c) => m_TargetContractItemIds.Contains(c))))
		{
			MineLogic mine = item;
			if (!mine.IsAvailable || !mine.IsBuilt)
			{
				if (mine.IsAvailable && !mine.IsBuilt)
				{
					list8.Add(mine);
				}
			}
			else if (mine.State == MineState.Working)
			{
				bool flag = false;
				foreach (RouteLogic route in mine.Routes)
				{
					// Every route whose id maps to a live contract adds its id to list9, even when
					// a different mine is chosen later.
					Contract contract = ContractManager.Instance.GetContract(route.Id);
					if (contract != null)
					{
						list9.Add(route.Id);
						flag = true;
					}
				}
				if (flag)
				{
					list6.Add(mine);
					continue;
				}
				// Only contracts whose level does not exceed the mine's own level count here. For
				// example, a level-3 mine offering target contracts of levels 2 and 5 qualifies
				// through the level-2 one.
				IEnumerable<ContractItem> source = mine.GetAvailableContractsData().Where((ContractItem x) => x.m_itemLevel <= mine.ItemData.m_itemLevel && m_TargetContractItemIds.Contains(x.m_itemId));
				if (source.Count() != 0)
				{
					list4.Add(mine);
				}
				else
				{
					list5.Add(mine);
				}
			}
			else
			{
				list7.Add(mine);
			}
		}
		bool flag2 = true;
		int num = -1;
		// Mine priority is list4, then list5, then list6, and within each only the highest-level
		// mine is kept. For example, list4 mines at levels 2 and 5 give the level-5 one. Only when
		// all three lists are empty are the non-working mines (list7) highlighted, or failing
		// those the unbuilt ones (list8), all together.
		if (list4.Count == 0)
		{
			if (list5.Count != 0)
			{
				list3 = new List<MineLogic>(1) { list5.OrderByDescending((MineLogic x) => x.ItemData.m_itemLevel).FirstOrDefault() };
			}
			else if (list6.Count != 0)
			{
				list3 = new List<MineLogic>(1) { list6.OrderByDescending((MineLogic x) => x.ItemData.m_itemLevel).FirstOrDefault() };
			}
			else
			{
				if (list7.Count != 0)
				{
					if (CityScreenManager.Instance.m_cityScreen != null)
					{
						ActionHighlightGuiButton action7 = BaseAction.CreateAction<ActionHighlightGuiButton>();
						action7.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
						actionQueue.AddAction(action7);
					}
					ActionHighlightMines action8 = BaseAction.CreateAction<ActionHighlightMines>();
					action8.m_Mines = list7.ToArray();
					actionQueue.AddAction(action8);
					actionQueue.StartQueue();
					return;
				}
				if (list8.Count != 0)
				{
					if (CityScreenManager.Instance.m_cityScreen != null)
					{
						ActionHighlightGuiButton action9 = BaseAction.CreateAction<ActionHighlightGuiButton>();
						action9.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
						actionQueue.AddAction(action9);
					}
					ActionHighlightMines action10 = BaseAction.CreateAction<ActionHighlightMines>();
					action10.m_Mines = list8.ToArray();
					actionQueue.AddAction(action10);
					actionQueue.StartQueue();
					return;
				}
			}
		}
		else
		{
			list3 = new List<MineLogic>(1) { list4.OrderByDescending((MineLogic x) => x.ItemData.m_itemLevel).FirstOrDefault() };
		}
		// list3 is non-empty only when one of list4, list5 or list6 supplied a mine. If all mine
		// lists are empty, list3 stays empty and the search moves on to city quarters.
		if (list3.Count > 0)
		{
			if (CityScreenManager.Instance.m_cityScreen != null)
			{
				ActionHighlightGuiButton action11 = BaseAction.CreateAction<ActionHighlightGuiButton>();
				action11.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				actionQueue.AddAction(action11);
			}
			if (WindowsManager.Instance.ActiveWindow == null)
			{
				ActionHighlightMines action12 = BaseAction.CreateAction<ActionHighlightMines>();
				action12.m_Mines = list3.ToArray();
				actionQueue.AddAction(action12);
			}
			// These two window steps are bundled into MultiActions with the ShowWindow global
			// event. The rapid guide receives the collected route ids followed by the target
			// contract ids.
			MultiActions multiActions = BaseAction.CreateAction<MultiActions>();
			multiActions.GlobalEvent = GlobalEvent.ShowWindow;
			ActionHighlightContractInWindow action13 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
			action13.m_WindowTypeName = "UIMineWindow";
			action13.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(m_TargetContractItemIds);
			list9.AddRange(m_TargetContractItemIds);
			ActionSendMessageToWindow action14 = BaseAction.CreateAction<ActionSendMessageToWindow>();
			action14.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
			action14.m_Messages.Add("ShowRapidGuide");
			action14.m_ItemIDs = list9;
			multiActions.AddAction(action13);
			multiActions.AddAction(action14);
			actionQueue.AddAction(multiActions);
		}
		else
		{
			// Fourth choice: a quarter in an available city that lists the target contract and is
			// Working, Building or Upgrading. Each target id is checked, and ids that do not
			// resolve to a ContractItem are skipped.
			BaseQuarterLogic baseQuarterLogic = null;
			CityScreenLogic cityScreenLogic = null;
			foreach (int targetContractItemId in m_TargetContractItemIds)
			{
				ContractItem contract2 = PrefabData<ItemManager>.Instance.GetItem(targetContractItemId) as ContractItem;
				if (contract2 == null)
				{
					continue;
				}
				foreach (CityScreenLogic city in CityScreenManager.Instance.m_cities)
				{
					if (!city.CityLogic.IsAvailable)
					{
						continue;
					}
					foreach (BaseQuarterLogic quarter2 in city.Quarters.Where((BaseQuarterLogic q) => q.State == QuarterState.Working || q.State == QuarterState.Building || q.State == QuarterState.Upgrading))
					{
						if (!quarter2.m_item.m_contracts.Contains(targetContractItemId))
						{
							continue;
						}
						// A residential quarter only counts if its city already has a route whose
						// transport type equals the contract's transport type.
						if (quarter2 is ResidentialQuarterLogic)
						{
							bool flag3 = city.CityLogic.Routes.Any((RouteLogic arg) => (int)arg.TransportType == contract2.m_transportType);
							if (!flag3)
							{
								continue;
							}
							// A residential pick is replaced by a Working quarter when the current
							// pick is not Working, or by a Building quarter when the current pick
							// is Upgrading.
							if (baseQuarterLogic == null)
							{
								baseQuarterLogic = quarter2;
								cityScreenLogic = city;
							}
							else if (quarter2.State == QuarterState.Working && baseQuarterLogic.State != QuarterState.Working)
							{
								baseQuarterLogic = quarter2;
								cityScreenLogic = city;
							}
							else if (quarter2.State == QuarterState.Building && baseQuarterLogic.State == QuarterState.Upgrading)
							{
								baseQuarterLogic = quarter2;
								cityScreenLogic = city;
							}
							continue;
						}
						// Non-residential picks follow the same order, plus one extra rule: a
						// Working quarter with no active contract replaces a Working pick. As a
						// result, the last idle Working quarter met wins among Working ones.
						if (baseQuarterLogic == null)
						{
							baseQuarterLogic = quarter2;
							cityScreenLogic = city;
						}
						else if (quarter2.State == QuarterState.Working && baseQuarterLogic.State != QuarterState.Working)
						{
							baseQuarterLogic = quarter2;
							cityScreenLogic = city;
						}
						else if (quarter2.State == QuarterState.Working && baseQuarterLogic.State == QuarterState.Working && quarter2.ActiveContract == null)
						{
							baseQuarterLogic = quarter2;
							cityScreenLogic = city;
						}
						else if (quarter2.State == QuarterState.Building && baseQuarterLogic.State == QuarterState.Upgrading)
						{
							baseQuarterLogic = quarter2;
							cityScreenLogic = city;
						}
					}
				}
			}
			// With no usable quarter, the fallback is a building zone for a quarter that offers a
			// target contract. This branch always ends by queueing ActionShowAgain and starting
			// the queue, except in the level-required case, which returns after starting the
			// upgrade guide.
			if (cityScreenLogic == null)
			{
				BuildingZoneLogic buildingZoneLogic = null;
				BaseQuarterLogic baseQuarterLogic2 = null;
				CityScreenLogic cityScreenLogic2 = null;
				foreach (CityScreenLogic city2 in CityScreenManager.Instance.m_cities.Where((CityScreenLogic x) => x.CityLogic.IsAvailable))
				{
					foreach (BaseQuarterLogic quarter3 in city2.Quarters.Where((BaseQuarterLogic q) => q.m_item.m_contracts.Any((int x) => m_TargetContractItemIds.Contains(x))))
					{
						BuildingZoneLogic buildingZoneLogic2 = city2.BuildingZones.FirstOrDefault((BuildingZoneLogic bz) => bz.m_itemId == quarter3.m_zoneBuildingId);
						if (buildingZoneLogic2 == null)
						{
							continue;
						}
						// The first zone found that is neither Builded nor in the zero-valued
						// state becomes the pick. A later WaitForBuild zone replaces any pick of
						// higher level. A LevelRequiered zone replaces only a LevelRequiered pick
						// of higher level.
						if (buildingZoneLogic == null && buildingZoneLogic2.State != BuildingZoneState.Builded && buildingZoneLogic2.State != 0)
						{
							buildingZoneLogic = buildingZoneLogic2;
							baseQuarterLogic2 = quarter3;
							cityScreenLogic2 = city2;
						}
						else if (buildingZoneLogic2.State == BuildingZoneState.WaitForBuild)
						{
							if (buildingZoneLogic.m_item.m_itemLevel > buildingZoneLogic2.m_item.m_itemLevel)
							{
								buildingZoneLogic = buildingZoneLogic2;
								baseQuarterLogic2 = quarter3;
								cityScreenLogic2 = city2;
							}
						}
						else if (buildingZoneLogic2.State == BuildingZoneState.LevelRequiered && buildingZoneLogic.State == BuildingZoneState.LevelRequiered && buildingZoneLogic.m_item.m_itemLevel > buildingZoneLogic2.m_item.m_itemLevel)
						{
							buildingZoneLogic = buildingZoneLogic2;
							baseQuarterLogic2 = quarter3;
							cityScreenLogic2 = city2;
						}
					}
				}
				if (buildingZoneLogic != null)
				{
					// When the player is inside a different city, the guide leads out through the
					// global map button and then to the target city's sprite. When no city screen
					// is open, it highlights the sprite directly. When the player is already in
					// the target city, neither step is added.
					if (CityScreenManager.Instance.m_cityScreen != null)
					{
						if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != cityScreenLogic2.m_item.m_itemId)
						{
							ActionHighlightGuiButton action15 = BaseAction.CreateAction<ActionHighlightGuiButton>();
							action15.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
							actionQueue.AddAction(action15);
							CityMapSprite component2 = cityScreenLogic2.CityLogic.GetComponent<CityMapSprite>();
							if (component2 != null)
							{
								ActionHighlightCity action16 = BaseAction.CreateAction<ActionHighlightCity>();
								action16.m_cityView = component2;
								actionQueue.AddAction(action16);
							}
						}
					}
					else
					{
						CityMapSprite component3 = cityScreenLogic2.CityLogic.GetComponent<CityMapSprite>();
						if (component3 != null)
						{
							ActionHighlightCity action17 = BaseAction.CreateAction<ActionHighlightCity>();
							action17.m_cityView = component3;
							actionQueue.AddAction(action17);
						}
					}
					if (buildingZoneLogic.State == BuildingZoneState.WaitForBuild)
					{
						ActionHighlightBuildingZones action18 = BaseAction.CreateAction<ActionHighlightBuildingZones>();
						action18.m_cityId = cityScreenLogic2.m_item.m_itemId;
						action18.m_buildingZoneIds = new int[1] { buildingZoneLogic.m_item.m_itemId };
						actionQueue.AddAction(action18);
						ActionHighlightQuarterInBuildQuarterWindow action19 = BaseAction.CreateAction<ActionHighlightQuarterInBuildQuarterWindow>();
						action19.m_QuartersItemId.Add(baseQuarterLogic2.m_item.m_itemId);
						actionQueue.AddAction(action19);
					}
					// A zone that needs a higher level drops this queue and runs the upgrade guide
					// for the city's administration quarter instead, so none of the queued
					// highlights are shown.
					if (buildingZoneLogic.State == BuildingZoneState.LevelRequiered)
					{
						BaseQuarterLogic adminq = baseQuarterLogic2.CityScreenLogic.AdministartionQuarter;
						actionQueue.CancelQueue();
						Guide.UpgradeQuarter(adminq);
						return;
					}
				}
				else
				{
					// No quarter or zone matched, so the guide only points at the global map
					// button before the ShowAgain step.
					ActionHighlightGuiButton action20 = BaseAction.CreateAction<ActionHighlightGuiButton>();
					action20.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
					actionQueue.AddAction(action20);
				}
				ActionShowAgain action21 = BaseAction.CreateAction<ActionShowAgain>();
				action21.m_Task = this;
				actionQueue.AddAction(action21);
				actionQueue.StartQueue();
				return;
			}
			// Same navigation as for building zones: leave a different city through the global
			// map, or highlight the city sprite when on the global map.
			if (CityScreenManager.Instance.m_cityScreen != null)
			{
				if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != cityScreenLogic.CityItemId)
				{
					ActionHighlightGuiButton action22 = BaseAction.CreateAction<ActionHighlightGuiButton>();
					action22.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
					actionQueue.AddAction(action22);
					CityMapSprite component4 = cityScreenLogic.CityLogic.GetComponent<CityMapSprite>();
					if (component4 != null)
					{
						ActionHighlightCity action23 = BaseAction.CreateAction<ActionHighlightCity>();
						action23.m_cityView = component4;
						actionQueue.AddAction(action23);
					}
				}
			}
			else
			{
				CityMapSprite component5 = cityScreenLogic.CityLogic.GetComponent<CityMapSprite>();
				if (component5 != null)
				{
					ActionHighlightCity action24 = BaseAction.CreateAction<ActionHighlightCity>();
					action24.m_cityView = component5;
					actionQueue.AddAction(action24);
				}
			}
			if (WindowsManager.Instance.ActiveWindow == null)
			{
				ActionHighlightQuarter action25 = BaseAction.CreateAction<ActionHighlightQuarter>();
				action25.m_cityId = cityScreenLogic.CityItemId;
				action25.m_quarterId = baseQuarterLogic.m_id;
				actionQueue.AddAction(action25);
			}
			// A Working residential quarter highlights the targets in UIResidentialWindow, then a
			// dummy step tied to the ShowGlobalMap event, then the same highlight in
			// UIResidentialWindowEx.
			if (baseQuarterLogic.State == QuarterState.Working)
			{
				if (baseQuarterLogic is ResidentialQuarterLogic)
				{
					ActionHighlightContractInWindow action26 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
					action26.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(m_TargetContractItemIds);
					action26.m_WindowTypeName = "UIResidentialWindow";
					actionQueue.AddAction(action26);
					ActionDummy action27 = BaseAction.CreateAction<ActionDummy>();
					action27.GlobalEvent = GlobalEvent.ShowGlobalMap;
					actionQueue.AddAction(action27);
					ActionHighlightContractInWindow action28 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
					action28.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(m_TargetContractItemIds);
					if (num != -1)
					{
						action28.RouteType = num;
					}
					action28.m_WindowTypeName = "UIResidentialWindowEx";
					actionQueue.AddAction(action28);
				}
				else if (baseQuarterLogic is AirQuarterLogic)
				{
					// Air quarters get ShowContractGuide with item id 0, then ShowAirGuide with
					// one index per category found among the target contracts: 0 for Crystal, 1
					// for Admin, 2 for Details. For example, Admin and Details targets send [1,
					// 2].
					ActionSendMessageToWindow action29 = BaseAction.CreateAction<ActionSendMessageToWindow>();
					action29.m_Messages.Add("ShowContractGuide");
					action29.m_WindowTypeNames.Add("UIAirTransportQuarterWindow");
					action29.m_ItemIDs.Add(0);
					actionQueue.AddAction(action29);
					List<ContractItem> list10 = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(m_TargetContractItemIds).ToList();
					ActionSendMessageToWindow action30 = BaseAction.CreateAction<ActionSendMessageToWindow>();
					action30.m_Messages.Add("ShowAirGuide");
					action30.m_WindowTypeNames.Add("UIAirTransportWindow");
					if (list10.Any((ContractItem arg) => arg.m_AirCategory == AirContractCategory.Crystal))
					{
						action30.m_ItemIDs.Add(0);
					}
					if (list10.Any((ContractItem arg) => arg.m_AirCategory == AirContractCategory.Admin))
					{
						action30.m_ItemIDs.Add(1);
					}
					if (list10.Any((ContractItem arg) => arg.m_AirCategory == AirContractCategory.Details))
					{
						action30.m_ItemIDs.Add(2);
					}
					actionQueue.AddAction(action30);
				}
				else if (baseQuarterLogic.ActiveContract == null)
				{
					ActionHighlightContractInWindow action31 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
					action31.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(m_TargetContractItemIds);
					action31.m_WindowTypeName = "UIContractQuarterWindow";
					actionQueue.AddAction(action31);
				}
				else
				{
					ActionSendMessageToWindow action32 = BaseAction.CreateAction<ActionSendMessageToWindow>();
					action32.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
					action32.m_Messages.Add("ShowRapidGuide");
					action32.m_ItemIDs = m_TargetContractItemIds.ToList();
					actionQueue.AddAction(action32);
					ActionShowAgain action33 = BaseAction.CreateAction<ActionShowAgain>();
					action33.m_Task = this;
					actionQueue.AddAction(action33);
				}
			}
			else
			{
				// A quarter still Building or Upgrading gets the rapid guide in UIRapidWindow,
				// keyed by the quarter's ID, and then ActionShowAgain.
				ActionSendMessageToWindow action34 = BaseAction.CreateAction<ActionSendMessageToWindow>();
				action34.m_WindowTypeNames.Add("UIRapidWindow");
				action34.m_Messages.Add("ShowRapidGuide");
				action34.m_ItemIDs.Add(baseQuarterLogic.ID);
				actionQueue.AddAction(action34);
				ActionShowAgain action35 = BaseAction.CreateAction<ActionShowAgain>();
				action35.m_Task = this;
				actionQueue.AddAction(action35);
			}
		}
		if (flag2)
		{
			actionQueue.StartQueue();
		}
	}

	/// <summary>
	/// Contains is used for the check, so one execution adds progress once even if its id appears
	/// in the target list more than once.
	/// </summary>
	private void OnContractExecuted(ContractManager manager, Contract contract)
	{
		if (m_TargetContractItemIds.Contains(contract.ItemData.m_itemId))
		{
			IncreaseValue();
		}
	}
}
