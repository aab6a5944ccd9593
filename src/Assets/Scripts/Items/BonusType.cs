public enum BonusType
{
    None = 0,
    SetItemAmountLimit = 1
}
