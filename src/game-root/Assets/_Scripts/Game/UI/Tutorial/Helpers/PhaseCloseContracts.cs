/*
 * Settles and closes contracts with no player input, then completes as succeeded. For each
 * contract waiting for close, it collects the reward silently and sells any excess. It then pays
 * out, in game money at the item's sell price, the first item with a positive amount left in the
 * remaining assured reward, and closes the contract. Subclasses narrow the set of contracts by
 * overriding GetContracts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
 

public class PhaseCloseContracts : TutorialPhase {
    protected override void OnStarted() {
        foreach (Contract c in GetContracts()) {
            ContractRewardUtility.CollectContractReward(
                c, 
                Vector3.zero, 
                ContractRewardCollectionDropMode.Silent, 
                ContractRewardCollectionExcessMode.SellExcess);
            Drameren.Pay remaining = c.GetRemainingAssuredReward();
            if (remaining.m_Items != null) {
                ItemPrice price = remaining.m_Items
                    .FirstOrDefault(delegate(ItemPrice arg) {
                        return arg.m_Amount > 0;
                    });
                if (price != null) {
                    ResourceItem item = PrefabData<ItemManager>.Instance.GetItem(price.m_ItemId) as ResourceItem;
                    if (item != null) {
                        // For example, an item with sell price 5 and an amount of 4 deposits 20
                        // game money; only the first positive entry is paid this way.
                        int sellPrice = item.m_SellPriceMoneyGame * price.m_Amount;
                        Drameren.Tools.Deposit(
                            new Drameren.Pay {
                                m_GameMoney = sellPrice
                            },
                            GameTransactionContextType.contract,
                            c.ItemData.m_itemId,
                            true,
                            0);
                    }
                }
            }
            c.Close();
        }
        Complete(true);
    }
    protected virtual List<Contract> GetContracts() {
        return (
            from c in ContractManager.Instance.Contracts
            where c.State == ContractState.WaitingForClose
            select c).ToList<Contract>();
    }
}
