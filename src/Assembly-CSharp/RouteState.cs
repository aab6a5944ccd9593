public enum RouteState
{
  WaitingForBuilding,
  Building,
  Working,
  Decaying,
  Upgrading
}
