/*
 * Bridge-type item data adding one flag, m_IsTunnel, to the BaseItem fields.
 */
using UnityEngine;

[System.Serializable]
public class BridgeItem : BaseItem
{
    public bool m_IsTunnel;
    public override BaseItem.ItemType Type { get { return ItemType.Bridge; } }
}
