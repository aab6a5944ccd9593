using System;

[Serializable]
public sealed class BridgeProfile
{
    public int m_Id;
    public int m_ItemId; // BridgeItem
    public int m_InstanceItemId;
}
