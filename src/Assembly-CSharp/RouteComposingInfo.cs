/*
 * Value pair that holds a Pay price and a float duration.
 */
using UnityEngine;
using Drameren;

public struct RouteComposingInfo
{
  public Pay m_Price;
  public float m_Duration;
}
