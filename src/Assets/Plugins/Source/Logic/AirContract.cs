/*
 * Builds a transport contract scaled by a random weight. Construction takes a fresh id from a
 * static counter and rolls a weight and a resource amount. It then fills a start payment with
 * random items whose weights add up to no more than that weight. The fixed reward scales its
 * reward items and its experience by the same weight. Store and Restore save and load the weight,
 * resource amount and start items next to the base contract data, and Restore moves the counter
 * past every id it loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Drameren;

using UTool;

using UnityEngine;


public class AirContract : Contract
{
    /// <summary>
    /// Id counter shared by all air contracts. Each new contract takes the current value and
    /// advances it, and Restore raises it past any loaded id so later contracts do not reuse that
    /// id.
    /// </summary>
    private static int NextContractId = 100000000;

    #region Properties

    public int Weight { get; private set; }

    public int ResourceAmount { get; private set; }

    public List<ItemPrice> StartItems { get; private set; }

    #endregion

    public AirContract()
    {
    }

    public AirContract(ContractData contractData): base (contractData)
    {
        // The id is written to both the contract and its ContractData so the two stay equal.
        Id = NextContractId;
        ContractData.m_Id = NextContractId;
        NextContractId++;

        // A new contract starts with its full duration remaining.
        RemainingTime = Duration;
        // The integer Random.Range excludes its upper bound, so Weight falls in min..max-1; for
        // example, 3 and 6 give 3, 4 or 5, and it equals min when both bounds are equal.
        // ResourceAmount adds one to include its maximum.
        Weight = UnityEngine.Random.Range(this.ItemData.m_minWeight, this.ItemData.m_maxWeight);
        ResourceAmount = UnityEngine.Random.Range(this.ItemData.m_minResourceAmount, this.ItemData.m_maxResourceAmount + 1);
        GenerateStartPrice();
    }
    
    private void GenerateStartPrice()
    {
        StartItems = new List<ItemPrice>();

        // The number of distinct item kinds is rolled again here from the resource amount range,
        // independently of ResourceAmount.
        int itemsToGet = UnityEngine.Random.Range(ItemData.m_minResourceAmount, ItemData.m_maxResourceAmount + 1);
        // Candidates come from the profile's dynamic item ids. Shuffling them and taking the first
        // itemsToGet, capped at the list size, picks that many distinct kinds at random.
        List<BaseItem> possibleItems = PrefabData<ItemManager>.Instance.GetItems(ItemData.m_dynamicItems).ToList();
        List<BaseItem> chosenItems = new List<BaseItem>();
        possibleItems.Shuffle();
        chosenItems.AddRange(possibleItems.GetRange(0, UnityEngine.Mathf.Min(itemsToGet, possibleItems.Count)));

        // Random kinds are added one unit at a time until the weight is reached or no kind fits
        // any more. For example, with Weight 5 and kinds weighing 2 and 4: picking 4 gives a total
        // of 4, after which both kinds overshoot, are removed, and the loop ends.
        int totalWeight = 0;
        while (totalWeight < Weight && chosenItems.Count > 0)
        {
            BaseItem item = chosenItems[UnityEngine.Random.Range(0, chosenItems.Count)];
            if (totalWeight + item.m_weight > Weight)
            {
                // A kind that would overshoot is dropped for good, which shrinks the candidate
                // list so the loop always terminates.
                chosenItems.Remove(item);
            }
            else
            {
                // Repeated picks of the same kind raise one entry's amount instead of adding
                // duplicate entries.
                ItemPrice price = StartItems.FirstOrDefault(i => i.m_ItemId == item.m_itemId);
                if (price == null)
                {
                    price = new ItemPrice(item.m_itemId, 0);
                    StartItems.Add(price);
                }
                price.m_Amount++;
                // Zero-weight items still add 1, so the total grows on every pick and the loop
                // ends.
                totalWeight += UnityEngine.Mathf.Max(item.m_weight, 1);
            }
        }
    }

    protected override Drameren.Pay GetBaseStartPrice()
    {
        Drameren.Pay pay;

        pay = new Drameren.Pay();
        pay.m_GameMoney = this.ItemData.m_startMoneyGame;
        pay.m_RealMoney = 0;
        // The start payment holds the StartItems list itself, not a copy.
        pay.m_Items = StartItems;
        pay.m_Experience = 0;

        return pay;
    }

    public override Drameren.Pay GetFixedReward()
    {
        var items = new List<ItemPrice>();
        foreach(var item in this.ItemData.m_rewardItems)
        {
            var itemData = PrefabData<ItemManager>.Instance.GetItem(item.m_ItemId);
            var amount = item.m_Amount;
            // Items with positive weight are multiplied by how many of them the contract weight
            // covers, rounded up. For example, Weight 10, item weight 3 and amount 2 give
            // ceil(3.33) = 4, so the amount becomes 8. Items with zero weight keep their base
            // amount.
            if (itemData.m_weight > 0)
            {
                amount *= (int)UnityEngine.Mathf.Ceil((float)Weight / (float)UnityEngine.Mathf.Max(itemData.m_weight, 1));
            }
            var p = new ItemPrice(item.m_ItemId, amount);
            items.Add(p);
        }

        Drameren.Pay pay;

        pay = new Drameren.Pay();
        pay.m_GameMoney = this.ItemData.m_rewardMoneyGame;
        pay.m_RealMoney = 0;
        // Experience grows in steps of three weight units; for example, Weight 10 gives ceil(3.33)
        // = 4 times the profile's experience.
        pay.m_Experience = (int)UnityEngine.Mathf.Ceil(Weight / 3f) * this.ItemData.m_experience;
        pay.m_Items = items;

        return pay;
    }
    
    public override void Store(Dictionary<string, object> gameData)
    {
        base.Store(gameData);
        
        // Marks the saved entry as an air contract and adds the fields that the base contract does
        // not store.
        gameData["type"] = "AirContract";
        gameData["weight"] = Weight;
        gameData["resource_amount"] = ResourceAmount;

        var startItems = new List<Dictionary<string, object>>();
        foreach (var startItem in StartItems)
        {
            var aStartItem = new Dictionary<string, object>();
            aStartItem["item_id"] = startItem.m_ItemId;
            aStartItem["amount"] = startItem.m_Amount;
            startItems.Add(aStartItem);
        }
        gameData["start_items"] = startItems;
    }

    public override bool Restore(Dictionary<string, object> gameData)
    {
        // Nothing of this subclass is read unless the base contract data loads.
        if (!base.Restore(gameData))
        {
            UnityEngine.Debug.LogWarning("Cannot restore base Contract");
            return false;
        }

        // Keeps the static counter ahead of every restored id so newly built contracts cannot
        // collide with loaded ones.
        if (Id >= NextContractId)
        {
            NextContractId = Id + 1;
        }

        // Missing weight or resource amount fall back to 1.
        Weight = gameData.GetInt("weight", 1);
        ResourceAmount = gameData.GetInt("resource_amount", 1);
        StartItems = new List<ItemPrice>();
        List<object> startItems = gameData.GetList("start_items");
        foreach (object obj in startItems)
        {
            Dictionary<string, object> aStartItem = obj as Dictionary<string, object>;
            // Missing item id or amount keys load as 0.
            ItemPrice item = new ItemPrice();
            item.m_ItemId = aStartItem.GetInt("item_id", 0);
            item.m_Amount = aStartItem.GetInt("amount", 0);
            StartItems.Add(item);
        }
        return true;
    }
}
