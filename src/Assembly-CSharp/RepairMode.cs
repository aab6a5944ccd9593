/*
 * Repair choices: LeaveBroken is 0, StartRepair 1 and StartAndRapidRepair 2.
 */
using UnityEngine;

public enum RepairMode
{
  LeaveBroken,
  StartRepair,
  StartAndRapidRepair,
}
