/// <summary>Victory when the player gets the target amount of the resource before the opponent does.</summary>
public class LocationVictoryConditionResourceAmountFaster : LocationVictoryConditionResource
{
    public LocationVictoryConditionResourceAmountFaster(int resourceItemId, int targetResourceAmount, InventorySlot slot, LocationOpponent opponent)
        : base(resourceItemId, targetResourceAmount, slot)
    {
        Opponent = opponent;
    }

    public LocationOpponent Opponent
    { get; private set; }

    protected override int OpponentResourceAmount
    { get { return Opponent.ResourceAmount; } }

    public override bool CheckCompletion()
    {
        return PlayerResourceAmount >= TargetResourceAmount || Opponent.ResourceAmount >= TargetResourceAmount;
    }

    public override LocationVictoryCompletionResult GetCompletionResult()
    {
        return PlayerResourceAmount >= TargetResourceAmount ? LocationVictoryCompletionResult.Victory : LocationVictoryCompletionResult.Defeat;
    }
}
