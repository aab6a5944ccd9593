/// <summary>
/// Mine lifecycle states. None, Preview, Activated and Abandoned all equal Locked (0), and
/// NeedDevelop equals WaitingForBuilding (1).
/// </summary>
public enum MineState {
  Locked,
  WaitingForBuilding,
  Building,
  BuildingCompleted,
  UpgradingCompleted,
  WaitForBuildRoute,
  WaitAdministrator,
  Working,
  Upgrading,
  Decaying,
  None = Locked, Preview = Locked, Activated = Locked, Abandoned = Locked, NeedDevelop = WaitingForBuilding,
}
