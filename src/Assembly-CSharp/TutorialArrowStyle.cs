/*
 * Tutorial arrow styles: None is 0, then Down, Left, Right and Up take 1 to 4.
 */
using UnityEngine;

public enum TutorialArrowStyle
{
  None,
  Down,
  Left,
  Right,
  Up,
}
