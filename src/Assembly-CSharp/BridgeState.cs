public enum BridgeState
{
  WaitingForBuilding,
  Building,
  Working
}
