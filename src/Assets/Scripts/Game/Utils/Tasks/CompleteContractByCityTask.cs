/*
 * Tracks completion of a set of contract items in one city and guides the player to them. Each
 * contract unregistered by the contract manager adds progress if it belongs to one of the city's
 * quarters or to a route that touches the city. The guide first steers the player to the city. It
 * then picks the first matching case in a fixed order: a quarter already running a target
 * contract, a working quarter that is free, a quarter running some other contract, a quarter being
 * built or upgraded, and last a quarter that still has to be built.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CompleteContractByCityTask : StorableQuestTask
{
    private CityScreenLogic m_city;
    /// <summary>
    /// Contract item ids that count. The first one is also the one used for window highlights and
    /// for the transport type.
    /// </summary>
    private int[] m_TargetContractItemIds;
    private int m_TargetCityItemId;

    public CompleteContractByCityTask(CompleteContractByCityTaskItem item) : base(item)
    {
        this.m_TargetContractItemIds = item.m_ContractItemIds;
        this.m_TargetCityItemId = item.m_TargetCityItemId;
        // Looked up once here. If the city is not found the guide does nothing and unregistered
        // contracts are ignored.
        this.m_city = CityScreenManager.Instance.GetCity(this.m_TargetCityItemId);
    }

    protected override void OnActivated()
    {
        Debug.LogWarning("CompleteContractByCityTask");
        ContractManager.Instance.OnContractUnregister += OnContractUnregistered;
    }

    protected override void OnCompleted()
    {
        ContractManager.Instance.OnContractUnregister -= OnContractUnregistered;
    }

    public override void OnShowGuide()
    {
        if (this.m_city == null)
        {
            return;
        }
        CityLogic cityLogic = this.m_city.CityLogic;
        if (cityLogic == null)
        {
            return;
        }
        if (this.m_TargetContractItemIds == null || this.m_TargetContractItemIds.Length == 0)
        {
            return;
        }
        ContractItem contractItem = null;
        {
            // Only the first target id is resolved. If it is not a ContractItem, no guide is shown
            // at all.
            contractItem = PrefabData<ItemManager>.Instance.GetItem(this.m_TargetContractItemIds[0]) as ContractItem;
            if (contractItem == null)
            {
                return;
            }
        }
        ActionQueue queue = ActionQueue.CreateActionQueue();
        if (WindowsManager.Instance.ActiveWindow == null)
        {
            if (CityScreenManager.Instance.m_cityScreen != null)
            {
                // On a different city's screen the player is sent through the global map button
                // and then to this city. On this city's own screen no city step is added.
                if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != cityLogic.ItemData.m_itemId)
                {
                    ActionHighlightGuiButton action = BaseAction.CreateAction<ActionHighlightGuiButton>();
                    action.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
                    queue.AddAction(action);
                    CityMapSprite sprite = cityLogic.GetComponent<CityMapSprite>();
                    if (sprite != null)
                    {
                        ActionHighlightCity action2 = BaseAction.CreateAction<ActionHighlightCity>();
                        action2.m_cityView = sprite;
                        queue.AddAction(action2);
                    }
                }
            }
            else
            {
                CityMapSprite sprite2 = cityLogic.GetComponent<CityMapSprite>();
                if (sprite2 != null)
                {
                    ActionHighlightCity action3 = BaseAction.CreateAction<ActionHighlightCity>();
                    action3.m_cityView = sprite2;
                    queue.AddAction(action3);
                }
            }
        }
        bool startQueue;
        // The branches below run in priority order, and each one acts on the first quarter that
        // fits its test.
        BaseQuarterLogic[] quartersByContractIds = this.m_city.GetQuartersByContractIds(this.m_TargetContractItemIds);
        // Case 1: a quarter is already running one of the target contracts.
        if (quartersByContractIds.Any(x => x.ActiveContract != null && this.m_TargetContractItemIds.Contains(x.ActiveContract.ItemData.m_itemId)))
        {
            BaseQuarterLogic quartwer = quartersByContractIds.FirstOrDefault(x => x.ActiveContract != null && this.m_TargetContractItemIds.Contains(x.ActiveContract.ItemData.m_itemId));
            if (WindowsManager.Instance.ActiveWindow == null)
            {
                ActionHighlightQuarter action5 = BaseAction.CreateAction<ActionHighlightQuarter>();
                action5.m_cityId = this.m_city.CityLogic.CityProfile.m_ItemId;
                action5.m_quarterId = quartwer.m_id;
                queue.AddAction(action5);
            }
            // The rapid guide is skipped once the contract is waiting to be closed or completed.
            if (quartwer.ActiveContract.State != ContractState.WaitingForClose && quartwer.ActiveContract.State != ContractState.WaitingForComplete)
            {
                ActionSendMessageToWindow action6 = BaseAction.CreateAction<ActionSendMessageToWindow>();
                action6.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
                action6.m_Messages.Add("ShowRapidGuide");
                // All target ids are sent here, while case 3 sends only the running contract's id.
                action6.m_ItemIDs.AddRange(this.m_TargetContractItemIds);
                queue.AddAction(action6);
            }
            startQueue = true;
        }
        else if (quartersByContractIds.Any(x => x.State == QuarterState.Working && x.ActiveContract == null))
        {
            BaseQuarterLogic quartwer = quartersByContractIds.FirstOrDefault(x => x.State == QuarterState.Working && x.ActiveContract == null);
            if (WindowsManager.Instance.ActiveWindow == null)
            {
                ActionHighlightQuarter action9 = BaseAction.CreateAction<ActionHighlightQuarter>();
                action9.m_cityId = this.m_city.CityLogic.CityProfile.m_ItemId;
                action9.m_quarterId = quartwer.m_id;
                queue.AddAction(action9);
            }
            if (quartwer.m_item.m_type == QuarterItem.QuarterType.TransportAir)
            {
                ActionSendMessageToWindow action13 = BaseAction.CreateAction<ActionSendMessageToWindow>();
                action13.m_Messages.Add("ShowContractGuide");
                action13.m_WindowTypeNames.Add("UIAirTransportQuarterWindow");
                // Id 0 is sent to the air transport quarter window and id 1 is sent for an office
                // quarter. Every number that follows comes from the contract's air category.
                action13.m_ItemIDs.Add(0);
                queue.AddAction(action13);
                List<ContractItem> list = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(this.m_TargetContractItemIds).ToList<ContractItem>();
                ActionSendMessageToWindow action14 = BaseAction.CreateAction<ActionSendMessageToWindow>();
                action14.m_Messages.Add("ShowAirGuide");
                action14.m_WindowTypeNames.Add("UIAirTransportWindow");
                // This tests every quarter returned for the contracts, not only the chosen air
                // quarter.
                if (quartersByContractIds.Any(x => x.m_item.m_type == QuarterItem.QuarterType.Office))
                {
                    action14.m_ItemIDs.Add(1);
                }
                // Ids are added per air category found among the target contracts: Crystal 0,
                // Admin 1, Details 2. Example: an office quarter plus a Details contract gives [1,
                // 2].
                if (list.Any(arg => arg.m_AirCategory == AirContractCategory.Crystal))
                {
                    action14.m_ItemIDs.Add(0);
                }
                if (list.Any(arg => arg.m_AirCategory == AirContractCategory.Admin))
                {
                    action14.m_ItemIDs.Add(1);
                }
                if (list.Any(arg => arg.m_AirCategory == AirContractCategory.Details))
                {
                    action14.m_ItemIDs.Add(2);
                }
                queue.AddAction(action14);
            }
            else
            {
                ActionHighlightContractInWindow action11 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
                action11.m_HighlightContractInWindowData.m_ContractItemIds.Add(this.m_TargetContractItemIds[0]);
                action11.m_HighlightContractInWindowData.m_CityIds.Add(this.m_TargetCityItemId);
                // The window name follows the quarter type. Trade and industrial quarters share a
                // window, and any other type leaves the name unset.
                if (quartwer is ResidentialQuarterLogic)
                {
                    action11.m_WindowTypeName = "UIResidentialWindow";
                }
                else if (quartwer is TradeQuarterLogic)
                {
                    action11.m_WindowTypeName = "UIContractQuarterWindow";
                }
                else if (quartwer is IndustrialQuarterLogic)
                {
                    action11.m_WindowTypeName = "UIContractQuarterWindow";
                }
                queue.AddAction(action11);
                if (quartwer is ResidentialQuarterLogic)
                {
                    // After the residential window, the global map is shown and the same contract
                    // is highlighted again in the extended residential window, filtered by the
                    // first contract's transport type.
                    ActionDummy action15 = BaseAction.CreateAction<ActionDummy>();
                    action15.GlobalEvent = GlobalEvent.ShowGlobalMap;
                    queue.AddAction(action15);
                    ActionHighlightContractInWindow action16 = BaseAction.CreateAction<ActionHighlightContractInWindow>();
                    action16.m_HighlightContractInWindowData.m_ContractItemIds.Add(this.m_TargetContractItemIds[0]);
                    action16.m_HighlightContractInWindowData.m_CityIds.Add(this.m_TargetCityItemId);
                    action16.RouteType = contractItem.m_transportType;
                    action16.m_WindowTypeName = "UIResidentialWindowEx";
                    queue.AddAction(action16);
                }
            }
            startQueue = true;
        }
        else if (quartersByContractIds.Any(x => x.ActiveContract != null))
        {
            BaseQuarterLogic quartwer = quartersByContractIds.FirstOrDefault(x => x.ActiveContract != null);
            if (WindowsManager.Instance.ActiveWindow == null)
            {
                ActionHighlightQuarter action18 = BaseAction.CreateAction<ActionHighlightQuarter>();
                action18.m_cityId = this.m_city.CityLogic.CityProfile.m_ItemId;
                action18.m_quarterId = quartwer.m_id;
                queue.AddAction(action18);
            }
            if (quartwer.m_item.m_type == QuarterItem.QuarterType.TransportAir)
            {
                ActionSendMessageToWindow action22 = BaseAction.CreateAction<ActionSendMessageToWindow>();
                action22.m_Messages.Add("ShowContractGuide");
                action22.m_WindowTypeNames.Add("UIAirTransportQuarterWindow");
                action22.m_ItemIDs.Add(0);
                queue.AddAction(action22);
                List<ContractItem> list3 = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(this.m_TargetContractItemIds).ToList<ContractItem>();
                ActionSendMessageToWindow action23 = BaseAction.CreateAction<ActionSendMessageToWindow>();
                action23.m_Messages.Add("ShowAirGuide");
                action23.m_WindowTypeNames.Add("UIAirTransportWindow");
                if (quartersByContractIds.Any(x => x.m_item.m_type == QuarterItem.QuarterType.Office))
                {
                    action23.m_ItemIDs.Add(1);
                }
                if (list3.Any(arg => arg.m_AirCategory == AirContractCategory.Crystal))
                {
                    action23.m_ItemIDs.Add(0);
                }
                if (list3.Any(arg => arg.m_AirCategory == AirContractCategory.Admin))
                {
                    action23.m_ItemIDs.Add(1);
                }
                if (list3.Any(arg => arg.m_AirCategory == AirContractCategory.Details))
                {
                    action23.m_ItemIDs.Add(2);
                }
                queue.AddAction(action23);
            }
            else if (quartwer.ActiveContract.State != ContractState.WaitingForClose && quartwer.ActiveContract.State != ContractState.WaitingForComplete)
            {
                ActionSendMessageToWindow action24 = BaseAction.CreateAction<ActionSendMessageToWindow>();
                action24.m_WindowTypeNames = ActionSendMessageToWindow.WindowsListRapid;
                action24.m_Messages.Add("ShowRapidGuide");
                // Only the running contract's own id is sent.
                action24.m_ItemIDs.Add(quartwer.ActiveContract.ItemData.m_itemId);
                queue.AddAction(action24);
            }
            startQueue = true;
        }
        else if (quartersByContractIds.Any(x => x.State == QuarterState.Building || x.State == QuarterState.Upgrading))
        {
            BaseQuarterLogic quartwer = quartersByContractIds.FirstOrDefault(x => x.State == QuarterState.Building || x.State == QuarterState.Upgrading);
            Guide.UpgradeQuarter(quartwer);
            startQueue = false;
        }
        else if (quartersByContractIds.Length > 0)
        {
            // Only the first quarter's item is used. If it has no building zones, the zones whose
            // level is required for it are used instead.
            BuildingZoneLogic[] zonesByQuarter = this.m_city.GetBuildingZonesByQuarter(quartersByContractIds.FirstOrDefault().m_item.m_itemId);
            if (zonesByQuarter.Length == 0)
            {
                zonesByQuarter = this.m_city.GetBuildingZonesLevelRequieredByQuarter(quartersByContractIds.FirstOrDefault().m_item.m_itemId);
            }
            // The zone with the lowest item level is picked, and the quarter built on that zone is
            // the one guided to.
            BuildingZoneLogic targetzone = (from x in zonesByQuarter
                                            orderby x.m_item.m_itemLevel
                                            select x).FirstOrDefault();
            if (targetzone != null)
            {
                BaseQuarterLogic quartzero = quartersByContractIds.FirstOrDefault(x => x.m_zoneBuildingId == targetzone.m_itemId);
                if (quartzero != null)
                {
                    Guide.BuildQuarter(quartzero);
                }
            }
            // Cases 4 to 6 cancel the queue, so the city highlights queued above are dropped.
            startQueue = false;
        }
        else
        {
            startQueue = false;
        }
        // The show-again action is appended in every case but only runs when the queue starts.
        ActionShowAgain action4 = BaseAction.CreateAction<ActionShowAgain>();
        action4.m_Task = this;
        queue.AddAction(action4);
        if (startQueue)
        {
            queue.StartQueue();
        }
        else
        {
            queue.CancelQueue();
        }
    }

    private void OnContractUnregistered(ContractManager manager, Contract contract)
    {
        // Only target contract items count, and only while the city is known.
        if (this.m_TargetContractItemIds.Contains(contract.ItemData.m_itemId) && this.m_city != null)
        {
            foreach (BaseQuarterLogic logic in this.m_city.Quarters)
            {
                // The contract's Id is matched against quarter ids first. A match gives one step
                // of progress and stops the check.
                if (logic.m_id == contract.Id)
                {
                    base.IncreaseValue();
                    return;
                }
            }
            // Otherwise the contract Id is looked up as a route id. It counts when either end of
            // that route is this city's logic object.
            RouteLogic route = RouteManager.Instance.GetRoute(contract.Id);
            if ((route != null) && ((route.HeadNode == this.m_city.CityLogic) || (route.TailNode == this.m_city.CityLogic)))
            {
                base.IncreaseValue();
            }
        }
    }
}
