/// <summary>
/// Сообщение о поломке / окончании ремонта транспорта
/// </summary>
public class PushMessageTransport : PushMessage
{
	public enum PushMessageTransportType
	{
		broke,
		repaired
	}

	private readonly IRepairableItem m_Transport;

	public PushMessageTransport(IRepairableItem transport, PushMessageTransportType pushType)
	{
		m_Transport = transport;
		m_itemID = transport.Item.m_itemId;
		m_message = LocMan.GetStrFormat(pushType == PushMessageTransportType.broke ? "Message_Transport_Broke" : "Message_Transport_Repaired",
			LocMan.GetStr(transport.Item.m_itemNameKey));
	}

	public override void OnMessageClick()
	{
		var engine = m_Transport as TransportEngine;
		var context = new UIDepoWindow.Context { m_HiglitedEngine = engine, m_DepoSection = DepoSection.Wagon };
		if (engine != null)
			context.m_DepoSection = engine.Type == TransportType.Air ? DepoSection.Air : engine.Type == TransportType.Water ? DepoSection.Water : DepoSection.Train;
		WindowsManager.Instance.OpenWindow("UIDepoWindow", context);
	}
}
