/*
 * Route segment display modes. Invisible is 0, so a default value means Invisible.
 */
using UnityEngine;

public enum RouteSegmentDisplayMode
{
  Invisible,
  Normal,
  NormalSemitransparent,
  NormalSemitransparentOverlap,
  NormalGlow,
  NormalGlowOverlap,
  Decay,
}
