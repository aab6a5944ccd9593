using System;

[Serializable]
public class MapQuarterItem : BaseItem
{
    public int m_resourceItemId;
    public int[] m_contracts = new int[0];

    public override BaseItem.ItemType Type { get { return ItemType.MapQuarter; } }
}
