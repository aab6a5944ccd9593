/// <summary>Victory when, at the end of the duration, the player has got more of the resource than the opponent.</summary>
public class LocationVictoryConditionResourceAmountGreater : LocationVictoryConditionResource
{
    public LocationVictoryConditionResourceAmountGreater(int resourceItemId, InventorySlot slot, LocationOpponent opponent, float duration)
        : base(resourceItemId, 0, slot)
    {
        Opponent = opponent;
        Duration = duration;
    }

    public LocationOpponent Opponent
    { get; private set; }

    public float Duration
    { get; private set; }

    public float RemainingTime
    { get { return UnityEngine.Mathf.Max(0f, Duration - Opponent.ElapsedTime); } }

    protected override int OpponentResourceAmount
    { get { return Opponent.ResourceAmount; } }

    public override bool CheckCompletion()
    {
        return Duration > 0f && RemainingTime <= 0f;
    }

    public override LocationVictoryCompletionResult GetCompletionResult()
    {
        return PlayerResourceAmount > Opponent.ResourceAmount ? LocationVictoryCompletionResult.Victory : LocationVictoryCompletionResult.Defeat;
    }
}
