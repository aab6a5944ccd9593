using System;

[Serializable]
public class WagonItem : DeviceItem
{
    public TransportType m_transportType = TransportType.Train;
    public bool m_isTender;

    public override BaseItem.ItemType Type { get { return ItemType.Wagon; } }
}
