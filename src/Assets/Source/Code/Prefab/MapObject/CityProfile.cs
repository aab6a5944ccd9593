/*
 * Serializable city profile that holds the item ids linking it to city data.
 */
using System;
using UnityEngine;

[Serializable]
public sealed class CityProfile : MapObjectProfile
{
    public int m_ItemId; // Айди города

    public int m_InstanceItemId;

}
