/// <summary>Victory when the amount of the item in the inventory reaches the target.</summary>
public class LocationVictoryConditionReachItemAmount : LocationVictoryConditionGetItem
{
    public LocationVictoryConditionReachItemAmount(int resourceItemId, int targetResourceAmount, InventorySlot slot)
        : base(resourceItemId, targetResourceAmount, slot, true)
    {
    }
}
