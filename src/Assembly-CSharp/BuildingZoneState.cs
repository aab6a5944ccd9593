public enum BuildingZoneState
{
  Default,
  WaitForBuild,
  LevelRequiered,
  Builded
}
