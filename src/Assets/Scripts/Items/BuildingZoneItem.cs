/*
 * Building-zone item data: the owning city by m_cityItemId and a zone type, Ground unless set
 * otherwise.
 */
using UnityEngine;

[System.Serializable]
public class BuildingZoneItem : BaseItem
{
    public enum BuildingZoneType
    {
        Ground = 1,
        Avia = 2,
        Water = 3
    }

    public int m_cityItemId;
    public BuildingZoneType m_zoneType = BuildingZoneType.Ground;
    public override BaseItem.ItemType Type{get{return ItemType.BuildingZone;}}
}
