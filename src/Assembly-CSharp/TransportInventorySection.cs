/// <summary>
/// Transport inventory tabs run from Water (0) to Administrator (4).
/// </summary>
public enum TransportInventorySection
{
  Water,
  Train,
  Wagon,
  Air,
  Administrator,
}
