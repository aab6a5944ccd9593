/// <summary>Victory when the player has the target amount of the item: got since the start,
/// or (countsInventoryAmount) held in the inventory.</summary>
public class LocationVictoryConditionGetItem : LocationVictoryConditionResource
{
    private readonly bool m_CountsInventoryAmount;

    public LocationVictoryConditionGetItem(int resourceItemId, int targetResourceAmount, InventorySlot slot, bool countsInventoryAmount)
        : base(resourceItemId, targetResourceAmount, slot)
    {
        m_CountsInventoryAmount = countsInventoryAmount;
    }

    protected override bool CountsInventoryAmount
    { get { return m_CountsInventoryAmount; } }

    public override bool CheckCompletion()
    {
        return PlayerResourceAmount >= TargetResourceAmount;
    }

    public override LocationVictoryCompletionResult GetCompletionResult()
    {
        return CheckCompletion() ? LocationVictoryCompletionResult.Victory : LocationVictoryCompletionResult.Defeat;
    }
}
