/// <summary>
/// Read-only summary of one transport group: item id, number of engines sharing that item and
/// level, and the level, with a ToString listing all three.
/// </summary>
public class PlayerProfileTransportInfo
{
	public PlayerProfileTransportInfo(int transportItemId, int amount, int level)
	{
		TransportItemId = transportItemId;
		Amount = amount;
		Level = level;
	}

	public int TransportItemId { get; private set; }

	public int Amount { get; private set; }

	public int Level { get; private set; }

	public override string ToString()
	{
		return string.Format("[PlayerProfileTransportInfo: TransportItemId={0}, Amount={1}, Level={2}]", TransportItemId, Amount, Level);
	}
}
