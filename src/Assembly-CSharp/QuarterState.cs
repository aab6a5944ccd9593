/*
 * Quarter states. WaitForBuild, Free and Closed are aliases of WaitForBuilding (0).
 */
using UnityEngine;

public enum QuarterState
{
  WaitForBuilding,
  Building,
  Working,
  Upgrading,
  NeedClick,
  WaitForBuild = WaitForBuilding, Free = WaitForBuilding, Closed = WaitForBuilding,
}
