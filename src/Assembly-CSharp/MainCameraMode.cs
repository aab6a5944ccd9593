public enum MainCameraMode
{
  Map,
  City
}
