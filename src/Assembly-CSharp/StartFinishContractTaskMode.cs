/*
 * Contract task mode: FinishContract is 0 and StartContract is 1.
 */
using UnityEngine;

public enum StartFinishContractTaskMode
{
  FinishContract,
  StartContract,
}
