public enum RepairState
{
  Working,
  WaitingForRepair,
  Repairing,
}
