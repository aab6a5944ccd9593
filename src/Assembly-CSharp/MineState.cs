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
}
