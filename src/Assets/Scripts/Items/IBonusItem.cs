public interface IBonusItem
{
    int ItemId { get; }
    int Amount { get; }
}
