using System;
using System.Collections.Generic;

/// <summary>
/// Администрация города: её уровень - уровень города, она собирает налог серебром раз в период.
/// </summary>
public class AdministrationQuarterLogic : BaseQuarterLogic
{
    private const string KEY_TAX_REMAINING_TIME = "tax_remaining_time";

    public event Action OnTaxStateChange;
    public event Action<float> OnUpdateTaxRemainingTime;

    public float m_remainingTaxTime;

    public AdministrationQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile profile)
        : base(cityScreenLogic, profile)
    {
    }

    public int GetTaxSilverAmount()
    {
        return State == QuarterState.Working || State == QuarterState.Upgrading ? m_item.m_TaxSilverAmount : 0;
    }

    public bool CanTaxPull()
    {
        return GetTaxSilverAmount() > 0 && m_remainingTaxTime <= 0f && CityScreenLogic.CityLogic != null && CityScreenLogic.CityLogic.IsAvailable;
    }

    public Drop BuildTaxDrop()
    {
        return new GameMoneyDrop(GetTaxSilverAmount(), GameTransactionContextType.quarter, m_item.m_itemId);
    }

    // налог собран: следующий через период
    public void TaxPull()
    {
        if (CanTaxPull())
        {
            m_remainingTaxTime = m_item.m_TaxPeriod;
            if (OnTaxStateChange != null)
            {
                OnTaxStateChange();
            }
        }
    }

    // город набрал репутацию, нужную для следующего уровня
    public bool CheckReputation()
    {
        if (CityScreenLogic.m_reputation >= CityScreenLogic.m_maxReputationForCurrentLevel)
        {
            return true;
        }
        UiUtility.ShowServiceMessage(LocMan.GetStrFormat("administration_upgrade_need_reputation", CityScreenLogic.m_maxReputationForCurrentLevel));
        return false;
    }

    // уровень администрации - уровень города: зоны открываются
    public override void FinishUpgrading(bool rapid)
    {
        base.FinishUpgrading(rapid);
        CityScreenLogic.LevelUp();
    }

    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);
        if (m_remainingTaxTime > 0f && GetTaxSilverAmount() > 0)
        {
            m_remainingTaxTime = Math.Max(0f, m_remainingTaxTime - deltaTime);
            if (OnUpdateTaxRemainingTime != null)
            {
                OnUpdateTaxRemainingTime(m_remainingTaxTime);
            }
            if (m_remainingTaxTime <= 0f && OnTaxStateChange != null)
            {
                OnTaxStateChange();
            }
        }
    }

    public override void Store(Dictionary<string, object> gameData)
    {
        base.Store(gameData);
        gameData[KEY_TAX_REMAINING_TIME] = m_remainingTaxTime;
    }

    public override bool Restore(Dictionary<string, object> gameData)
    {
        bool result = base.Restore(gameData);
        m_remainingTaxTime = gameData.GetFloat(KEY_TAX_REMAINING_TIME, 0f);
        return result;
    }
}
