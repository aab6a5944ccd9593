/// <summary>
/// Quarter building stages. Unbuilded is an alias that equals WaitingForBuilding, which is 0.
/// </summary>
public enum MapQuarterState {
  WaitingForBuilding,
  Building,
  BuildingCompleted,
  Working,
  Upgrading,
  Unbuilded = WaitingForBuilding
}
