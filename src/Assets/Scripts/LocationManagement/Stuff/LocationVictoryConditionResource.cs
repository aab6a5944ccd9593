using System.Collections.Generic;
using System.Linq;

/// <summary>A victory condition on the amount of one resource: the amount got since the start,
/// or (CountsInventoryAmount) the amount in the inventory. The slot is null outside the condition's location.</summary>
public abstract class LocationVictoryConditionResource : LocationVictoryCondition
{
    private const string KEY_PLAYER_AMOUNT = "player_amount";

    private InventorySlot m_Slot;

    protected LocationVictoryConditionResource(int resourceItemId, int targetResourceAmount, InventorySlot slot)
    {
        ResourceItemId = resourceItemId;
        TargetResourceAmount = targetResourceAmount;
        m_Slot = slot;
    }

    public int ResourceItemId
    { get; private set; }

    public int TargetResourceAmount
    { get; private set; }

    public int PlayerResourceAmount
    { get; private set; }

    public override int PlayerValue
    { get { return PlayerResourceAmount; } }

    protected virtual bool CountsInventoryAmount
    { get { return false; } }

    protected virtual int OpponentResourceAmount
    { get { return 0; } }

    public override LocationVictoryConditionInfo GetInfo()
    {
        return new LocationVictoryConditionInfo()
        {
            m_PlayerResourceAmount = PlayerResourceAmount,
            m_OpponentResourceAmount = OpponentResourceAmount,
            m_TargetResourceAmount = TargetResourceAmount
        };
    }

    public override Dictionary<string, object> Store()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[KEY_PLAYER_AMOUNT] = PlayerResourceAmount;
        return data;
    }

    public override bool Restore(Dictionary<string, object> data)
    {
        PlayerResourceAmount = data.GetInt(KEY_PLAYER_AMOUNT, PlayerResourceAmount);
        return true;
    }

    protected override void OnReset()
    {
        PlayerResourceAmount = 0;
    }

    protected override void OnActivated()
    {
        if (m_Slot != null)
        {
            m_Slot.OnItemAdd += OnSlotItemAdded;
            OnTick(0f);
        }
    }

    protected override void OnDeactivated()
    {
        if (m_Slot != null)
        {
            m_Slot.OnItemAdd -= OnSlotItemAdded;
        }
    }

    protected override void OnTick(float deltaTime)
    {
        if (CountsInventoryAmount && m_Slot != null && GameManager.Instance.IsInitialized)
        {
            PlayerResourceAmount = m_Slot.Amount;
        }
    }

    private void OnSlotItemAdded(InventorySlot slot, int delta)
    {
        // the profile's restore refills the slots: not a gain
        if (!CountsInventoryAmount && GameManager.Instance.IsInitialized)
        {
            PlayerResourceAmount += delta;
        }
    }

    public override void FinaleUpdateAmount(Drameren.Pay completedContractsReward)
    {
        if (completedContractsReward.m_Items != null)
        {
            PlayerResourceAmount += completedContractsReward.m_Items.Where(x => x != null && x.m_ItemId == ResourceItemId).Sum(x => x.m_Amount);
        }
    }
}
