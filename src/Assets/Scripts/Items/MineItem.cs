using System;

[Serializable]
public class MineItem : BaseItem
{
    public int m_resourceItemId;
    public int m_capacity;
    public int[] m_contractIds = new int[0];

    public override BaseItem.ItemType Type { get { return ItemType.Mine; } }
}
