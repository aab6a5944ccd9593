public enum LocationVictoryCompletionResult
{
    Victory = 0,
    Defeat
}
