/// <summary>
/// Shop sections. Details jumps to 5, so Administrator is 6 and Special is 7; RAW and Craft alias
/// Resources and Details.
/// </summary>
public enum ShopSection
{
  Resources,
  Details = 5,
  Administrator,
  Special,
  RAW = Resources,
  Craft = Details,
}
