/*
 * Engine states. The fourth member, value 3, has an OBSOLETE_ prefix.
 */
using UnityEngine;

public enum TransportEngineState
{
  Idle,
  Broken,
  Repairing,
  OBSOLETE_Upgrading
}
