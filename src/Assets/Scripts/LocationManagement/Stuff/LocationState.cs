public enum LocationState
{
    Idle = 0,
    Working,
    CompletedWithVictory,
    CompletedWithDefeat
}
