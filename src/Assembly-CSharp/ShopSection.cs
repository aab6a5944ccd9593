public enum ShopSection
{
  Resources,
  Details = 5,
  Administrator,
  Special,
}
