/*
 * Pairs a location item id with a cap that BaseItem.IsAvailable compares against this item's
 * counter at that location.
 */
using System;
using UnityEngine;

[Serializable]
public class AvailabilityLocationLimitParameters
{
	public int m_LocationItemId;
	public int m_CountLimit;
}
