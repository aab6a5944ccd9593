/*
 * Route building direction. Undefined (0) is the default value.
 */
using UnityEngine;

public enum RouteBuildingDirection
{
  Undefined,
  FromHead,
  FromTail
}
