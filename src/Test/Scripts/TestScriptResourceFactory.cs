/*
 * Turns the costs of contracts, buildings, pays and unlocks into cheat steps that grant the needed
 * items and money. Every step-building method funnels into CheatSteps. Separate methods apply
 * money and item cheats at once instead of as steps.
 */
using System.Collections.Generic;
using System.Linq;
using Drameren;
using Drameren.AutoTests;


public static class TestScriptResourceFactory
{
    public static List<AbstractScriptStep> StepsResourcesForStartContract(ContractItem contractItem)
    {
        return CheatSteps(contractItem.m_startMoneyGame, contractItem.m_startMoneyReal, contractItem.m_startItems);
    }
    
    public static List<AbstractScriptStep> StepsResourcesForRapidContract(ContractItem contractItem)
    {
        return CheatSteps(contractItem.m_fastCompleteMoneyGame, contractItem.m_fastCompleteMoneyReal, contractItem.m_fastCompleteItems);
    }
    
    public static List<AbstractScriptStep> StepsResourcesForBuilding(BaseItem itemData)
    {
        return CheatSteps(itemData.m_priceGame, itemData.m_priceReal, itemData.m_priceItems);
    }
    
    public static List<AbstractScriptStep> StepsResourcesForPay(Pay pay)
    {
        return CheatSteps(pay.m_GameMoney, pay.m_RealMoney, pay.m_Items);
    }

    public static List<AbstractScriptStep> StepsResourcesForUnlock(ItemLockParameter[] itemLockParameter)
    {
        // Unlocks cost only items, so both money amounts are zero; each lock parameter becomes an
        // item price from its id and value.
        return CheatSteps(0, 0, itemLockParameter.Select((a) => new ItemPrice(a.m_Id, a.m_Value)));
    }
    
    public static void CheatResource(int resourceId, int amount)
    {
        InventoryManager.Instance.GetSlot(resourceId).AddItemsUnlimited(amount);
    }
    
    public static void CheatMoney(int gameMoney, int realMoney)
    {
        PlayerProfileManager.Instance.AddMoney(gameMoney, realMoney, realMoney);
    }
    
    /// <summary>
    /// Applies a Pay at once rather than as steps: money first, then each item into its inventory
    /// slot.
    /// </summary>
    public static void CheatPay(Pay pay)
    {
        CheatMoney(pay.m_GameMoney, pay.m_RealMoney);
        foreach (var item in pay.m_Items)
        {
            CheatResource(item.m_ItemId, item.m_Amount);
        }
    }
    
    private static List<AbstractScriptStep> CheatSteps(int moneyGame, int moneyReal, IEnumerable<ItemPrice> items)
    {  
        var cheating = new List<AbstractScriptStep>();
        // A null item list is allowed and yields only the money step. Item steps come before the
        // money step, which is always added, even when both amounts are zero.
        if (items != null)
        {
            foreach (var item in items)
            {
                cheating.Add(new CheatGetResourceStep(item.m_ItemId, item.m_Amount));
            }
        }

        cheating.Add(new CheatAddMoneyStep(moneyGame, moneyReal));
        return cheating;
    }
}
