/// <summary>
/// Repair progress states run from Working (0) to Complete (3).
/// </summary>
public enum RepairState
{
  Working,
  WaitingForRepair,
  Repairing,
  Complete,
}
