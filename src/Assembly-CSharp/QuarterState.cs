using UnityEngine;

public enum QuarterState
{
  WaitForBuilding,
  Building,
  Working,
  Upgrading,
  NeedClick,
}
