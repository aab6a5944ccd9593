/*
 * Decides whether a finished contract's reward can be handed to the player and builds the drops
 * for it. CollectContractReward checks state, may open the warehouse-full window, then builds
 * drops for a transfer contract, whose items go to the route's head storage building, or for a
 * regular one, whose assured part is cut to fit the inventory. It closes the contract once nothing
 * assured remains or excess is discarded, and delivers drops by the chosen mode. Inventory limits
 * come from InventoryManager and are bypassed by ContractManager's
 * CheckContractRewardExcessDisabled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ContractRewardUtility
{
    /// <summary>
    /// False for null or for states other than WaitingForClose and WaitingForComplete. Transfer
    /// contracts and the disabled check always pass; otherwise it is true when no remaining item
    /// has a positive amount, or when at least one such item would not overload the inventory.
    /// </summary>
    public static bool CanCollectAnyPartOfReward(Contract contract)
    {
        if (contract == null) return false;
        if (contract.State != ContractState.WaitingForClose && contract.State != ContractState.WaitingForComplete)
            return false;

        bool isTransferContract = IsTransferContract(contract);

        if (isTransferContract)
        {
            return true;
        }

        if (ContractManager.Instance.CheckContractRewardExcessDisabled)
        {
            return true;
        }

        Drameren.Pay pay = contract.GetRemainingAssuredReward();
        if (pay.m_Items != null && pay.m_Items.Any(arg => arg.m_Amount > 0))
            return pay.m_Items.Any(arg => arg.m_Amount > 0 && !InventoryManager.PossibleInventoryOverload(arg.m_ItemId));
        else
            return true;
    }

    /// <summary>
    /// Returns false for null, for any state but WaitingForClose, or when DontIgnoreExcess blocks
    /// collection; otherwise true, even when no drops were built.
    /// </summary>
    public static bool CollectContractReward(
        Contract contract,
        Vector3 emitPosition,
        ContractRewardCollectionDropMode dropMode = ContractRewardCollectionDropMode.EmitFlyingItems,
        ContractRewardCollectionExcessMode excessMode = ContractRewardCollectionExcessMode.SellExcess)
    {
        if (contract == null) return false;
        if (contract.State != ContractState.WaitingForClose) return false;

        bool isTransferContract = IsTransferContract(contract);

        // Only DontIgnoreExcess stops here; SellExcess and DiscardExcess go on to take whatever
        // part fits.
        if (excessMode == ContractRewardCollectionExcessMode.DontIgnoreExcess && !isTransferContract &&
            !CanCollectAnyPartOfReward(contract))
        {
            var context = new UIWarehouseFullWindow.Context();
            context.m_Contract = contract;
            WindowsManager.Instance.OpenWindow("UIWarehouseFullWindow", context, false, false);
            return false;
        }

        List<Drop> drop_list;

        if (isTransferContract)
        {
            drop_list = ExtractDropFromTransferContract(contract);
        }
        else
        {
            drop_list = ExtractDropFromRegularContract(contract);
        }

        // DiscardExcess closes the contract even when items did not fit, so the rest is lost;
        // other modes leave it unclosed while assured reward remains, with the remainder still on
        // it.
        if (excessMode == ContractRewardCollectionExcessMode.DiscardExcess ||
            contract.GetRemainingAssuredReward().IsEmpty())
        {
            contract.Close();
        }

        // EmitDrop and EmitFlyingItems play sfx_023; any other mode collects silently.
        if (drop_list.Any())
        {
            if (dropMode == ContractRewardCollectionDropMode.EmitDrop)
            {
                DropManager.Instance.EmitDrop(emitPosition, drop_list);
                SoundManager.Instance.PlaySound("sfx_023");
            }
            else if (dropMode == ContractRewardCollectionDropMode.EmitFlyingItems)
            {
                foreach (var drop in drop_list)
                {
                    drop.Collect();
                    UiUtility.ShowFlyAnimationForDrop(emitPosition, drop);
                }
                SoundManager.Instance.PlaySound("sfx_023");
            }
            else
            {
                foreach (var drop in drop_list)
                {
                    drop.Collect();
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Scales money and experience by the share of item units that fit. Example: A 10 with room 4
    /// and B 10 with room 10 give 14 of 20, ratio 0.7; 100 money becomes 70 and 15 experience
    /// becomes CeilToInt(10.5) = 11. With no positive items the ratio is 1.
    /// </summary>
    private static Drameren.Pay GetCollectableAssuredRewardPart(Contract contract)
    {
        if (contract == null) return Drameren.Pay.Empty;
        if (contract.State != ContractState.WaitingForClose) return Drameren.Pay.Empty;

        if (ContractManager.Instance.CheckContractRewardExcessDisabled)
        {
            return contract.GetRemainingAssuredReward();
        }

        int fullAmount = 0;
        int collectedAmount = 0;
        Drameren.Pay available_pay = contract.GetRemainingAssuredReward();
        List<ItemPrice> item_available = new List<ItemPrice>();
        if (available_pay.m_Items != null)
        {
            foreach (ItemPrice itemPrice in available_pay.m_Items)
            {
                if (itemPrice.m_Amount > 0)
                {
                    int inventoryTrunkCapacity = InventoryManager.AmountUntilInventoryOverload(itemPrice.m_ItemId);
                    // Only the amount that fits goes into the item list; the rest stays on the
                    // contract.
                    int want2Collect = Mathf.Min(inventoryTrunkCapacity, itemPrice.m_Amount);
                    if (want2Collect > 0)
                        item_available.Add(new ItemPrice(itemPrice.m_ItemId, want2Collect));
                    fullAmount += itemPrice.m_Amount;
                    collectedAmount += want2Collect;
                }
            }
        }

        float ratio;
        if (fullAmount > 0 && collectedAmount <= fullAmount)
            ratio = ((float)collectedAmount) / fullAmount;
        else
            ratio = 1;

        return 
            new Drameren.Pay()
            {
                m_GameMoney = Mathf.CeilToInt(available_pay.m_GameMoney * ratio),
                m_RealMoney = Mathf.CeilToInt(available_pay.m_RealMoney * ratio),
                m_Experience = Mathf.CeilToInt(available_pay.m_Experience * ratio),
                m_Items = item_available
            };
    }

    /// <summary>
    /// The collectable part is subtracted first, and random rewards are generated only when nothing
    /// assured remains, so they come with the final collection. Reputation is counted from the
    /// items actually handed out.
    /// </summary>
    private static List<Drop> ExtractDropFromRegularContract(Contract contract)
    {
        List<Drop> result_drop = new List<Drop>();

        Drameren.Pay available_pay = GetCollectableAssuredRewardPart(contract);
        contract.SubstractAssuredRewardPart(available_pay);

        List<Reward> random_reward = null;
        if (contract.GetRemainingAssuredReward().IsEmpty())
        {
            random_reward = contract.GenerateRandomReward();
        }

        if (available_pay.m_RealMoney > 0)
            result_drop.Add(new RealMoneyDrop(available_pay.m_RealMoney, GameTransactionContextType.contract, contract.ItemData.m_itemId));
        if (available_pay.m_GameMoney > 0)
            result_drop.Add(new GameMoneyDrop(available_pay.m_GameMoney, GameTransactionContextType.contract, contract.ItemData.m_itemId));
        if (available_pay.m_Experience > 0 && GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
            result_drop.Add(new ExperienceDrop(available_pay.m_Experience));
        if (available_pay.m_Items != null)
        {
            foreach (var itemPrice in available_pay.m_Items)
            {
                if (itemPrice != null)
                    result_drop.Add(new ItemDrop(itemPrice.m_Amount, itemPrice.m_ItemId, true, GameTransactionContextType.contract, contract.ItemData.m_itemId));
            }
        }

        if (random_reward != null)
        {
            foreach (var randomr in random_reward)
            {
                int amount = 0;

                // Random items are cut to inventory room unless IsClampRandomDropAmountContract
                // says otherwise.
                if (IsClampRandomDropAmountContract(contract))
                {
                    amount = Mathf.Clamp(randomr.m_Amount, 0, InventoryManager.AmountUntilInventoryOverload(randomr.m_ItemId));
                }
                else
                {
                    amount = randomr.m_Amount;
                }

                if (amount > 0)
                {
                    result_drop.Add(new ItemDrop(amount, randomr.m_ItemId, false, GameTransactionContextType.contract, contract.ItemData.m_itemId));
                }
            }
        }

        if (contract.ContractData.m_CityItemId != 0 && available_pay.m_Items != null)
        {
            int repAmountPrice = Drameren.Tools.GetReputationAmount(contract.ContractData.m_CityItemId, available_pay.m_Items, contract.Factors.GetResultReputationFactor());
            if (repAmountPrice != 0)
            {
                result_drop.Add(new ReputationDrop(repAmountPrice, contract.ContractData.m_CityItemId));
            }
        }

        return result_drop;
    }

    /// <summary>
    /// Transfer contracts take the whole remaining reward with no inventory checks, and random
    /// rewards are always generated. Items become transfer drops to the head building's Id, or 0
    /// when there is no route or storage head.
    /// </summary>
    private static List<Drop> ExtractDropFromTransferContract(Contract contract)
    {
        int target_item_id = 0;
        RouteLogic route = RouteManager.Instance.GetRoute(contract.Id);
        if (route != null)
        {
            MapStorageObjectLogic endpointBuidling = route.HeadNode as MapStorageObjectLogic;
            if (endpointBuidling != null)
            {
                target_item_id = endpointBuidling.Id;
            }
        }

        Drameren.Pay available_pay = contract.GetRemainingAssuredReward();

        contract.SubstractAssuredRewardPart(available_pay);

        List<Reward> random_reward = contract.GenerateRandomReward();

        List<Drop> result_drop = new List<Drop>(4);

        if (available_pay.m_GameMoney > 0)
            result_drop.Add(new GameMoneyDrop(available_pay.m_GameMoney, GameTransactionContextType.contract, contract.ItemData.m_itemId));
        if (available_pay.m_RealMoney > 0)
            result_drop.Add(new RealMoneyDrop(available_pay.m_RealMoney, GameTransactionContextType.contract, contract.ItemData.m_itemId));
        if (available_pay.m_Experience > 0 && GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
            result_drop.Add(new ExperienceDrop(available_pay.m_Experience));
        if (available_pay.m_Items != null)
        {
            foreach (var itemPrice in available_pay.m_Items)
            {
                result_drop.Add(new MapObjectsTransferItemDrop(itemPrice.m_Amount, itemPrice.m_ItemId, target_item_id));
            }
        }

        if (random_reward != null)
        {
            foreach (var randomr in random_reward)
            {
                result_drop.Add(new MapObjectsTransferItemDrop(randomr.m_Amount, randomr.m_ItemId, target_item_id));
            }
        }

        if (contract.ContractData.m_CityItemId != 0 && available_pay.m_Items != null)
        {
            int repAmountPrice = Drameren.Tools.GetReputationAmount(contract.ContractData.m_CityItemId, available_pay.m_Items, contract.Factors.GetResultReputationFactor());
            if (repAmountPrice != 0)
            {
                result_drop.Add(new ReputationDrop(repAmountPrice, contract.ContractData.m_CityItemId));
            }
        }

        return result_drop;
    }

    /// <summary>
    /// A contract counts as a transfer only when the route with its Id has a MapStorageObjectLogic
    /// head node with UseStorage set.
    /// </summary>
    private static bool IsTransferContract(Contract contract)
    {
        RouteLogic route = RouteManager.Instance.GetRoute(contract.Id);
        if (route != null)
        {
            MapStorageObjectLogic endpointBuidling = route.HeadNode as MapStorageObjectLogic;
            if (endpointBuidling != null)
            {
                return endpointBuidling.UseStorage;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns false only when m_MapBuildingId is positive; a null contract or missing ContractData
    /// yields true.
    /// </summary>
    private static bool IsClampRandomDropAmountContract(Contract contract)
    {
        // Для нового типа доставки, и для наблюдательных вышек - не используем ограничения на кол-во ресурсов.
        if (contract != null &&
            contract.ContractData != null)
        {
            if (contract.ContractData.m_MapBuildingId > 0)
            {
                return false;
            }
        }

        return true;
    }
}
