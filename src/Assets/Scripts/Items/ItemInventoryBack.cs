public enum ItemInventoryBack
{
    Default,
    Gold
}
