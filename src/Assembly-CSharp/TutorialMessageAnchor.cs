/*
 * Tutorial message anchors: None is 0, then four positions take 1 to 4.
 */
using UnityEngine;

public enum TutorialMessageAnchor
{
  None,
  BottomLeft,
  BottomRight,
  Left,
  Right,
}
