using UnityEngine;

[System.Serializable]
public class AreaItem : BaseItem
{
    public int m_CharacterItemId;
	/// <summary>
	/// Each array holds ids of other items and starts empty, not null.
	/// </summary>
	public int[] m_mineGroupIds = new int[] { }; // ids of MineGroupItem
	public int[] m_cityItemIds = new int[] { }; // ids of CityItem
    public int[] m_bridgeItemIds = new int[] { }; // ids of BridgeItem
    public int[] m_mapBuildingIds = new int[] { }; // ids of MapBuildingItem

	public override BaseItem.ItemType Type { get { return ItemType.Area; } }
    public override bool Shared { get { return true; } }
}
