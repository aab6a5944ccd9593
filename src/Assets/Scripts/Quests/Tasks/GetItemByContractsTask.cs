/*
 * Tracks a quest goal of owning some quantity of one item and guides the player toward contracts
 * that produce it. The constructor resolves the item. OnActivated subscribes to the inventory or
 * transport events that fit the item's kind and syncs progress, each of those events reruns
 * CheckCondition to move Value to the count from GetItemsCount, and OnCompleted removes the same
 * subscriptions. OnAccelerated deposits the shortfall. OnShowGuide builds an ActionQueue that
 * points at owned mines offering a target contract or, if none exist, at city quarters offering
 * one, then ends with steps that wait on screen and window events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Задание "Приобретите указанный предмет" с контрактами.
/// </summary>
public class GetItemByContractsTask : QuestTask
{
    /// <summary>
    /// Target item, resolved once in the constructor; its runtime type decides which events are
    /// watched and how the count is taken.
    /// </summary>
    BaseItem            m_Item;
    /// <summary>
    /// Contract item ids that the guide searches for in mines, quarters and windows; the loops in
    /// OnShowGuide iterate it directly, so it must not be null when the guide is shown.
    /// </summary>
    private int[]       m_TargetContractItemIds;
    
    public GetItemByContractsTask(GetItemByContractsTaskItem item)
        : base(item)
    {
        m_Item = PrefabData<ItemManager>.Instance.GetItem(item.m_TargetItemId);
        m_TargetContractItemIds = item.m_ContractItemIds;
    }

    /// <summary>
    /// Subscribing before the first CheckCondition means every change after that sync reaches a
    /// handler, and the closing call brings Value up to what the player already owns at activation.
    /// </summary>
    protected override void OnActivated()
    {
        // Inventory-held kinds are followed through their slot; if no slot exists yet, nothing is
        // subscribed and no inventory event will update progress.
        if (m_Item is CrateItem || m_Item is ThingItem || m_Item is ResourceItem || m_Item is AdministratorItem)
        {
            InventorySlot slot = InventoryManager.Instance.GetSlot(m_Item.m_itemId);
            if (slot != null)
            {
                slot.OnItemAdd += OnItemAddedToInventory;
            }
        }
        else if (m_Item is TransportItem)
        {
            // Unregistration is watched too, so a lost engine can lower the count and produce a
            // negative step in CheckCondition.
            TransportManager.Instance.OnEngineRegister   += OnEngineRegistered;
            TransportManager.Instance.OnEngineUnregister += OnEngineUnregistered;
        }
        else if (m_Item is WagonItem)
        {
            TransportManager.Instance.OnWagonRegister   += OnWagonRegistered;
            TransportManager.Instance.OnWagonUnregister += OnWagonUnregistered;
        }
                
        CheckCondition();
    }

    /// <summary>
    /// Undoes the subscriptions made in OnActivated and must keep the same branch order; the slot
    /// is looked up again rather than stored.
    /// </summary>
    protected override void OnCompleted ()
    {
        if (m_Item is CrateItem || m_Item is ThingItem || m_Item is ResourceItem || m_Item is AdministratorItem)
        {
            InventorySlot slot = InventoryManager.Instance.GetSlot(m_Item.m_itemId);
            if (slot != null)
            {
                slot.OnItemAdd -= OnItemAddedToInventory;
            }
        }
        else if (m_Item is TransportItem)
        {
            TransportManager.Instance.OnEngineRegister   -= OnEngineRegistered;
            TransportManager.Instance.OnEngineUnregister -= OnEngineUnregistered;
        }
        else if (m_Item is WagonItem)
        {
            TransportManager.Instance.OnWagonRegister   -= OnWagonRegistered;
            TransportManager.Instance.OnWagonUnregister -= OnWagonUnregistered;
        }
    }

    /// <summary>
    /// Every handler ignores its arguments and recounts from scratch, so progress is always taken
    /// from the current holdings, never from the event payload.
    /// </summary>
    void OnItemAddedToInventory (InventorySlot slot, int amount)
    {
        CheckCondition();
    }

    void OnEngineRegistered (TransportEngine engine)
    {
        CheckCondition();
    }

    void OnWagonRegistered (TransportWagon wagon)
    {
        CheckCondition();
    }

    void OnEngineUnregistered (TransportEngine engine)
    {
        CheckCondition();
    }

    void OnWagonUnregistered (TransportWagon wagon)
    {
        CheckCondition();
    }

    /// <summary>
    /// Turns the absolute count into a step for IncreaseValue: with Value 2 and 5 owned, newValue
    /// is 3 and Value reaches 5; with 1 owned, the step is -1.
    /// </summary>
    private void CheckCondition ()
    {
        int newValue = GetItemsCount() - Value;
        this.IncreaseValue(newValue);
    }

    /// <summary>
    /// Returns the current holding of m_Item. For inventory kinds that is the slot amount, for
    /// transport kinds the number of registered engines or wagons whose ItemData is m_Item, and for
    /// any other kind or a missing slot it is 0.
    /// </summary>
    private int GetItemsCount ()
    {
        int count = 0;

        if (m_Item is CrateItem || m_Item is ThingItem || m_Item is ResourceItem || m_Item is AdministratorItem)
        {
            InventorySlot slot = InventoryManager.Instance.GetSlot(m_Item.m_itemId);
            if (slot != null)
            {
                count = slot.Amount;
            }
        }
        else if (m_Item is TransportItem)
        {
            count = TransportManager.Instance.Engines.Count(e => e.ItemData == m_Item);
        }
        else if (m_Item is WagonItem)
        {
            count = TransportManager.Instance.Wagons.Count(w => w.ItemData == m_Item);
        }

        return count;
    }

    /// <summary>
    /// Grants the missing quantity: with TargetValue 10 and 7 owned, delta is 3 and three units are
    /// deposited under the quest context. Nothing happens when the goal is already met or the item
    /// has no inventory slot.
    /// </summary>
    protected override void OnAccelerated ()
    {
        int delta = TargetValue - GetItemsCount();
        if (delta > 0)
        {
            InventorySlot slot = InventoryManager.Instance.GetSlot(m_Item.m_itemId);

            if (slot != null)
            {
                Pay pay = new Pay {m_Items = new List<ItemPrice> {new ItemPrice(slot.ItemId, delta)}};
                Tools.Deposit(pay, GameTransactionContextType.quest, ItemData.m_itemId, true);
            }
        }
    }
    
    /// <summary>
    /// Assembles a guide queue in two branches, owned mines offering a target contract or, failing
    /// that, working city quarters offering one, then appends common closing steps and starts the
    /// queue.
    /// </summary>
    public override void OnShowGuide ()
    {
        List<MineLogic> mines = new List<MineLogic>();
        List<CityScreenLogic> cities = new List<CityScreenLogic>();
        
        //контракт ищется в собственности
        
        foreach (int contractId in m_TargetContractItemIds)
        {
            // A mine offering several target contracts is added once per matching id, so mines can
            // hold duplicates; they only repeat work in the selection below.
            foreach (MineLogic mine in MineManager.Instance.Mines)
            {
                if (!mine.IsAvailable)
                    continue;

                if (mine.ItemData.m_contractIds.Contains(contractId))
                {
                    mines.Add(mine);
                }
            }
        }

        ActionQueue queue = ActionQueue.CreateActionQueue();

        bool ok = true;
        // Stays -1 unless a residential quarter with a matching route is found; only then is a
        // route type passed to the last window highlight.
        int transportType = -1;
        if (mines.Count > 0)
        {
            // With a city screen open, the global map button is highlighted before the mine.
            if (CityScreenManager.Instance.m_cityScreen != null)
            {
                ActionHighlightGuiButton actionHighlightGuiButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
                actionHighlightGuiButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
                queue.AddAction(actionHighlightGuiButton);
            }
            
            MineLogic highlight = null;
            
            // Among working mines, the first becomes the default, a mine with no active contracts
            // replaces it, and a mine already running a target contract is taken at once. For A
            // busy with another contract, B idle and C running a target, the pick moves from A to
            // B to C.
            foreach (MineLogic mine in mines.Where(x => x.State == MineState.Working))
            {
                if (highlight == null)
                {
                    highlight = mine;
                }
                
                var contracts = mine.GetActiveContracts();
                if (contracts.Count == 0)
                {
                    highlight = mine;
                }
                
                if (contracts.Any(x => m_TargetContractItemIds.Contains(x.ItemData.m_itemId)))
                {
                    highlight = mine;
                    break;
                }
            }

            // With no working mine, the fallbacks take the first mine in Building, then Upgrading,
            // WaitForBuildRoute, WaitAdministrator, and finally any mine; since mines is not
            // empty, highlight is never null below.
            if (highlight == null)
            {
                highlight = mines.FirstOrDefault(x => x.State == MineState.Building);
            }

            if (highlight == null)
            {
                highlight = mines.FirstOrDefault(x => x.State == MineState.Upgrading);
            }

            if (highlight == null)
            {
                highlight = mines.FirstOrDefault(x => x.State == MineState.WaitForBuildRoute);
            }
            if (highlight == null)
            {
                highlight = mines.FirstOrDefault(x => x.State == MineState.WaitAdministrator);
            }

            if (highlight == null)
            {
                highlight = mines.FirstOrDefault();
            }

            // The map highlight of the chosen mine is queued only when no window is open.
            if (WindowsManager.Instance.ActiveWindow == null)
            {
                ActionHighlightMines actionHighlightMines = BaseAction.CreateAction<ActionHighlightMines>();
                actionHighlightMines.m_Mines = new[] {highlight};
                queue.AddAction(actionHighlightMines);
            }


            // At most one of the three state blocks applies, since each tests a different state; a
            // mine in any other state gets no window step.
            if (highlight.State == MineState.Working)
            {
                var contracts = highlight.GetActiveContracts();
                // A working mine with active contracts gets the rapid guide for all of them,
                // target or not; a mine with none gets the target contracts highlighted in the
                // mine window.
                if (contracts.Count > 0)
                {
                    var action = BaseAction.CreateAction<ActionSendMessageToWindow>();

                    action.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
                    action.m_Messages.Add("ShowRapidGuide");
                    foreach (var contract in contracts)
                    {
                        action.m_ItemIDs.Add(contract.ItemData.m_itemId);
                    }
                    queue.AddAction(action);
                }
                else
                {
                    ActionHighlightContractInWindow actionHighlightContractInWindow = BaseAction.CreateAction<ActionHighlightContractInWindow>();
                    actionHighlightContractInWindow.m_WindowTypeName = typeof(UIMineWindow).Name;
                    actionHighlightContractInWindow.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(m_TargetContractItemIds);
                    queue.AddAction(actionHighlightContractInWindow);
                }
            }

            if (highlight.State == MineState.Building || highlight.State == MineState.Upgrading)
            {
                ActionSendMessageToWindow actionShowGuideInWindow = BaseAction.CreateAction<ActionSendMessageToWindow>();
                actionShowGuideInWindow.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
                // Here the mine's own ID, not a contract id, is sent with the rapid guide message.
                actionShowGuideInWindow.m_ItemIDs.Add(highlight.ID);
                actionShowGuideInWindow.m_Messages.Add("ShowRapidGuide");
                queue.AddAction(actionShowGuideInWindow);
            }

            if (highlight.State == MineState.WaitingForBuilding)
            {
                ActionSendMessageToWindow actionSendMessageToWindow = BaseAction.CreateAction<ActionSendMessageToWindow>();
                actionSendMessageToWindow.m_WindowTypeNames.Add("UIMineBuildWindow");
                actionSendMessageToWindow.m_Messages.Add("ShowBuildGuide");
                actionSendMessageToWindow.m_ItemIDs.Add(highlight.ID);
                queue.AddAction(actionSendMessageToWindow);
            }

        }
        else
        {
            // Quarters collected across all target contracts; a quarter offering several of them
            // is added once per contract.
            List<BaseQuarterLogic> quarters = new List<BaseQuarterLogic>();

            foreach (int contractId in m_TargetContractItemIds)
            {
                foreach (CityScreenLogic city in CityScreenManager.Instance.m_cities)
                {
                    if (!city.CityLogic.IsAvailable)
                        continue;

                    foreach (var qLogic in city.Quarters.Where(q => q.State == QuarterState.Working))
                    {
                        if (qLogic.m_item.m_contracts.Contains(contractId))
                        {
                            // Residential quarters count only when the contract resolves to a
                            // ContractItem and the city has a route of that contract's transport
                            // type; other quarter kinds count on the contract match alone. The
                            // last matching residential contract sets transportType.
                            if (qLogic is ResidentialQuarterLogic)
                            {
                                BaseItem item = PrefabData<ItemManager>.Instance.GetItem(contractId);
                                if (item == null)
                                    continue;

                                ContractItem contract = item as ContractItem;
                                if (contract == null)
                                    continue;

                                bool hasRoute = city.CityLogic.Routes.Any(arg => (int)arg.TransportType == contract.m_transportType);
                                if (hasRoute)
                                {
                                    if (!cities.Contains(city))
                                        cities.Add(city);
                                    quarters.Add(qLogic);
                                    transportType = contract.m_transportType;
                                }
                            }
                            else
                            {
                                if (!cities.Contains(city))
                                    cities.Add(city);
                                quarters.Add(qLogic);
                            }
                        }
                    }
                }
            }

            // With no candidate city, the queue is cancelled and the method returns before the
            // closing steps, so no guide runs.
            if (cities.Count == 0) //поиск в собственности не увенчался успехом
            {
                queue.CancelQueue();
                return;
            }

            if (CityScreenManager.Instance.m_cityScreen != null)
            {
                // If the open city is already a candidate, no map steps are queued. Otherwise the
                // map button is highlighted and, once the global map shows, every candidate city
                // that has a CityMapSprite is highlighted together.
                var curCity = cities.FirstOrDefault(c => c.CityItemId == CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId);
                if (curCity == null)
                {
                    ActionHighlightGuiButton actionHighlightGuiButton = BaseAction.CreateAction<ActionHighlightGuiButton>();
                    actionHighlightGuiButton.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
                    queue.AddAction(actionHighlightGuiButton);

                    MultiActions multiActions = BaseAction.CreateAction<MultiActions>();
                    multiActions.GlobalEvent = GlobalEvent.ShowGlobalMap;

                    foreach (CityScreenLogic city in cities)
                    {
                        CityMapSprite cityMapSprite = city.CityLogic.GetComponent<CityMapSprite>();
                        if (cityMapSprite != null)
                        {
                            ActionHighlightCity actionHighlightCity = BaseAction.CreateAction<ActionHighlightCity>();
                            actionHighlightCity.m_cityView = cityMapSprite;
                            multiActions.AddAction(actionHighlightCity);
                        }
                    }

                    queue.AddAction(multiActions);
                }
            }
            else
            {
                // With no city screen open, the map highlights are queued directly, without the
                // button step.
                MultiActions multiActions = BaseAction.CreateAction<MultiActions>();
                multiActions.GlobalEvent = GlobalEvent.ShowGlobalMap;

                foreach (CityScreenLogic city in cities)
                {
                    CityMapSprite cityMapSprite = city.CityLogic.GetComponent<CityMapSprite>();
                    if (cityMapSprite != null)
                    {
                        ActionHighlightCity actionHighlightCity = BaseAction.CreateAction<ActionHighlightCity>();
                        actionHighlightCity.m_cityView = cityMapSprite;
                        multiActions.AddAction(actionHighlightCity);
                    }
                }

                queue.AddAction(multiActions);
            }

            // Quarter highlights wait for the city screen event and are added only when no window
            // is open at the moment the guide starts.
            if (WindowsManager.Instance.ActiveWindow == null)
            {
                MultiActions multiActions = BaseAction.CreateAction<MultiActions>();
                multiActions.GlobalEvent = GlobalEvent.ShowCityScreen;

                foreach (BaseQuarterLogic quarter in quarters)
                {
                    ActionHighlightQuarter actionHighlightQuarter = BaseAction.CreateAction<ActionHighlightQuarter>();
                    actionHighlightQuarter.m_cityId = quarter.CityScreenLogic.CityLogic.CityProfile.m_ItemId;
                    actionHighlightQuarter.m_quarterId = quarter.m_id;
                    multiActions.AddAction(actionHighlightQuarter);
                }
                queue.AddAction(multiActions);
            }

            // Air transport quarters get their own pair of window messages. The item ids here are
            // fixed values chosen by quarter type and contract category, and 1 can be added twice
            // when an office quarter and an admin contract are both present.
            if (quarters.Any(x => x.m_item.m_type == QuarterItem.QuarterType.TransportAir))
            {
                var actionSendContext = BaseAction.CreateAction<ActionSendMessageToWindow>();
                actionSendContext.m_Messages.Add("ShowContractGuide");
                actionSendContext.m_WindowTypeNames.Add("UIAirTransportQuarterWindow");
                actionSendContext.m_ItemIDs.Add(0);
                queue.AddAction(actionSendContext);

                var actionAirTransportContexType = BaseAction.CreateAction<ActionSendMessageToWindow>();
                actionAirTransportContexType.m_Messages.Add("ShowAirGuide");
                actionAirTransportContexType.m_WindowTypeNames.Add("UIAirTransportWindow");
                
                var contracts = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(m_TargetContractItemIds).
                 ToList();
                
                if (quarters.Any(x => x.m_item.m_type == QuarterItem.QuarterType.Office))
                {
                    actionAirTransportContexType.m_ItemIDs.Add(1);
                }
                
                if (contracts.Any(arg => arg.m_AirCategory == AirContractCategory.Crystal))
                {
                    actionAirTransportContexType.m_ItemIDs.Add(0);
                }
                
                if (contracts.Any(arg => arg.m_AirCategory == AirContractCategory.Admin))
                {
                    actionAirTransportContexType.m_ItemIDs.Add(1);
                }
                
                if (contracts.Any(arg => arg.m_AirCategory == AirContractCategory.Details))
                {
                    actionAirTransportContexType.m_ItemIDs.Add(2);
                }
                queue.AddAction(actionAirTransportContexType);
            }
            else
            {
                // Otherwise, on the ShowWindow event, contract highlights go to the contract
                // quarter and residential windows, and a rapid guide goes out with the target ids.
                MultiActions multiActions = BaseAction.CreateAction<MultiActions>();
                multiActions.GlobalEvent = GlobalEvent.ShowWindow;
                //перед появлением окон этой группы

                ActionHighlightContractInWindow action1 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
                action1.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(m_TargetContractItemIds);
                action1.m_WindowTypeName = typeof(UIContractQuarterWindow).Name;
                multiActions.AddAction(action1);

                ActionHighlightContractInWindow action2 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
                action2.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(m_TargetContractItemIds);
                action2.m_WindowTypeName = typeof(UIResidentialWindow).Name;
                multiActions.AddAction(action2);

                ActionSendMessageToWindow actionShowGuideInWindow = BaseAction.CreateAction<ActionSendMessageToWindow>();
                actionShowGuideInWindow.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
                actionShowGuideInWindow.m_Messages.Add("ShowRapidGuide");
                actionShowGuideInWindow.m_ItemIDs = m_TargetContractItemIds.ToList();
                multiActions.AddAction(actionShowGuideInWindow);

                queue.AddAction(multiActions);

                // A last highlight targets the extended residential window and is narrowed to the
                // route type when one was found above.
                ActionHighlightContractInWindow action = BaseAction.CreateAction<ActionHighlightContractInWindow>();
                action.m_HighlightContractInWindowData.m_ContractItemIds.AddRange(m_TargetContractItemIds);
                if (transportType != -1)
                {
                    action.RouteType = transportType;
                }
                action.m_WindowTypeName = typeof(UIResidentialWindowEx).Name;
                queue.AddAction(action);
            }
        }
        
        // Both branches that reach this point share these closing steps: a group waiting on either
        // the city screen or the global map, then a wait for a window, then ActionShowAgain
        // holding this task as the final action.
        MultiActions closeWindowActions = BaseAction.CreateAction<MultiActions>();

        var dummy = BaseAction.CreateAction<ActionDummy> ();
        dummy.GlobalEvent = GlobalEvent.ShowCityScreen;        
        closeWindowActions.AddAction (dummy);

        dummy = BaseAction.CreateAction<ActionDummy> ();
        dummy.GlobalEvent = GlobalEvent.ShowGlobalMap;        
        closeWindowActions.AddAction (dummy);
        queue.AddAction(closeWindowActions);
        
        dummy = BaseAction.CreateAction<ActionDummy> ();
        dummy.GlobalEvent = GlobalEvent.ShowWindow;        
        queue.AddAction (dummy);
        
        var actionShowAgain = BaseAction.CreateAction<ActionShowAgain>();
        actionShowAgain.m_Task = this;
        queue.AddAction(actionShowAgain);

        if (ok)
        {
            queue.StartQueue();
        }
    }
}
