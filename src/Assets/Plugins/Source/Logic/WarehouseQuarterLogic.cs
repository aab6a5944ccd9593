/*
 * Raises inventory amount limits through its profile's bonuses while registered with
 * InventoryManager. It registers when constructed in a working state, after building finishes, or
 * after a successful restore while working or upgrading, and it unregisters on destruction.
 * Finished builds and upgrades fire OnBonusUpdate so listeners re-read the amounts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;


/// <summary>
/// Warehouse quarter logic.
/// Sends an event OnBonusUpdate when its bonus changes (building or upgrading)
/// </summary>
public class WarehouseQuarterLogic : BaseQuarterLogic, IBonusItemAmountLimitProvider
{
    #region IBonusItemAmountLimitProvider Implementation
    public event Action<IBonusItemAmountLimitProvider> OnBonusUpdate;
	#endregion

    public WarehouseQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile profile)
        : base(cityScreenLogic, profile)
    {
        // Registration happens here only in play mode and only for a quarter that already works.
        if (UnityEngine.Application.isPlaying)
        {
            if(State == QuarterState.Working)
            {
                InventoryManager.Instance.RegisterBonusAmountLimitProvider(this);
            }
        }
    }
    
    public override bool Destroyable
    {
        get { return State == QuarterState.Working && Profile.m_BuildingZoneItemId != 0; }
    }
    
    #region IBonusItemAmountLimitProvider Implementation
    public IBonusItem[] GetBonusList()
    {
        // Only bonuses of type SetItemAmountLimit are listed.
        List<QuarterBonus> bonusList = new List<QuarterBonus>();
        if (m_item.m_bonuses != null)
            foreach (QuarterBonus tokenBonus in m_item.m_bonuses)
                if (tokenBonus.m_bonusType == (int)BonusType.SetItemAmountLimit)
                    bonusList.Add(tokenBonus);
        return bonusList.ToArray();
    }

    public int GetBonusAmount(int itemId)
    {
        // Sums every profile bonus for the item, whatever its bonus type. For example, bonuses of
        // 100 and 50 for the same item give 150, and no profile bonuses give 0.
        int amount = 0;
        if (m_item.m_bonuses != null)
            foreach (QuarterBonus tokenBonus in m_item.m_bonuses)
                if (tokenBonus != null && tokenBonus.ItemId == itemId)
                    amount += tokenBonus.Amount;
        return amount;
    }
    
    public int GetNextUpgradeBonusAmount(int itemId)
    {
        // No next upgrade, or one without bonuses, gives 0.
        if (m_itemNextUpgrade == null || m_itemNextUpgrade.m_bonuses == null)
        {
        	return 0;
        }

        int amount = 0;
        foreach (QuarterBonus tokenBonus in m_itemNextUpgrade.m_bonuses)
            if (tokenBonus != null && tokenBonus.ItemId == itemId)
                amount += tokenBonus.Amount;

        return amount;
    }
	#endregion

    public override void Destroy() 
    {
        base.Destroy();
        InventoryManager.Instance.UnregisterBonusAmountLimitProvider(this);
    }
    
    public override void FinishBuilding(bool rapid) 
    {
        base.FinishBuilding(rapid);
        InventoryManager.Instance.RegisterBonusAmountLimitProvider(this);
        // The event fires after registering so listeners already see this provider.
        OnBonusUpdate(this);
    }
    
    public override void FinishUpgrading(bool rapid)
    {
        base.FinishUpgrading(rapid);
        OnBonusUpdate(this);
    }
    
    public override bool Restore(Dictionary<string, object> gameData)
    {
        bool result = base.Restore(gameData);
        
		if(result)
		{
			// An upgrading warehouse keeps its bonus, so it registers as well.
			if(State == QuarterState.Working || State == QuarterState.Upgrading)
			{
			    InventoryManager.Instance.RegisterBonusAmountLimitProvider(this);
			}
		}

        return result;
    }
}
