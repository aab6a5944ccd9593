using System;

[Serializable]
public class MapBuildingItem : BaseItem
{
    public int m_contractId;

    public override BaseItem.ItemType Type { get { return ItemType.MapBuilding; } }
}
