public enum ShieldState
{
  Unknown,
  Building,
  BuildingZone,
  UnbuildedMine,
  NeedRoad,
  Working,
  NeedClick,
  Idle,
  Full,
  Administrator,
  Blocked,
  Hiden,
  Destroy,
  UnbuildedMapObject,
}
