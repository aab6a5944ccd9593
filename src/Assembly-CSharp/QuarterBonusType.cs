/// <summary>
/// Quarter bonus kinds. The only member, Item, is fixed at value 6.
/// </summary>
public enum QuarterBonusType
{
  Item = 6,
}
