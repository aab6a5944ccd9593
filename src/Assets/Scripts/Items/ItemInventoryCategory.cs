public enum ItemInventoryCategory
{
    Default,
    Administrator
}
