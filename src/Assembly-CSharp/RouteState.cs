/// <summary>
/// Route states. Seven aliases (Available, Empty, Free, CanBuild, Planed, Preview, Undefined) all
/// equal WaitingForBuilding, which is 0.
/// </summary>
public enum RouteState
{
  WaitingForBuilding,
  Building,
  Working,
  Decaying,
  Upgrading,
  Available = WaitingForBuilding, Empty = WaitingForBuilding, Free = WaitingForBuilding, CanBuild = WaitingForBuilding, Planed = WaitingForBuilding, Preview = WaitingForBuilding, Undefined = WaitingForBuilding
}
