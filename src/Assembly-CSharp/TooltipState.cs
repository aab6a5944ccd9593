/*
 * Tooltip states: Hiden is 0 and Showing is 1.
 */
using UnityEngine;

public enum TooltipState
{
  Hiden,
  Showing
}
