/*
 * Item data of type Administrator, marked shared, carrying the float m_ResorePercent.
 */
using UnityEngine;

[System.Serializable]
public class AdministratorItem : BaseItem
{
    public float m_ResorePercent;
    public override BaseItem.ItemType Type { get { return ItemType.Administrator; } }
    public override bool Shared { get { return true; } }
}
