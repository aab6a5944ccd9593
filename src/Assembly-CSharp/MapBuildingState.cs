public enum MapBuildingState
{
  Unbuilded,
  Building,
  Working,
  Upgrading,
  CanNotBuilded = Unbuilded,
  Idle = Unbuilded
}
