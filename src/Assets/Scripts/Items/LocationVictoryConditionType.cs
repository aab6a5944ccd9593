public enum LocationVictoryConditionType
{
    None = 0,
    ResourceAmountGreaterThanOpponent,
    ResourceAmountFasterThanOpponent,
    GetItems,
    ReachItemAmount
}
