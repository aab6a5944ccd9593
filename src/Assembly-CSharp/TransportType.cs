/// <summary>
/// Transport kinds. CityQuarter is 0, Ship aliases Water (2), and MapBuilding is 4.
/// </summary>
public enum TransportType
{
  CityQuarter,
  Train = 1,
  Water,
  Air,
  MapBuilding,
  OBSOLETE_Locomotive,
  Ship = Water,
}
