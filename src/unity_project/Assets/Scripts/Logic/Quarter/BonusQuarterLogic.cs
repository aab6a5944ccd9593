/*
 * Extends the base quarter with bonuses read from its current item: a reputation factor, plus
 * duration and reward factors per contract looked up by contract item id, each 0 when no bonus
 * matches. It can be destroyed only while working and placed in a building zone.
 */
using System.Linq;
using System.Xml.Serialization;

public class BonusQuarterLogic : BaseQuarterLogic
{
	public BonusQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile profile) : base(cityScreenLogic, profile)
	{

	}
    public override bool Destroyable
    {
        get
        {
            return State == QuarterState.Working && Profile.m_BuildingZoneItemId != 0;
        }
    }

    public float ReputationFactor
    {
        get
        {
            return m_item.m_ReputationFactor;
        }
    }

    /// <summary>
    /// Uses the first bonus whose contract item id matches; with no matching entry the result is 0,
    /// which callers must read as no bonus.
    /// </summary>
    public float GetDurationFactor(int contractItemId)
    {
        ContractBonus bonus = m_item.m_ContractBonuses.FirstOrDefault( b => b.m_ContractItemId == contractItemId );
        if (bonus != null)
        {
            return bonus.m_DurationFactor;
        }
        return 0;
    }

    public float GetRewardFactor(int contractItemId)
    {
        ContractBonus bonus = m_item.m_ContractBonuses.FirstOrDefault( b => b.m_ContractItemId == contractItemId);
        if (bonus != null)
        {
            return bonus.m_RewardFactor;
        }
        return 0;
    }
}
