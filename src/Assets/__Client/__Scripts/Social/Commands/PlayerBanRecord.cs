/// A ban that the server reports for the player (GameResumeCommand's "ban_info").
public class PlayerBanRecord
{
	public PlayerBanRecord(PlayerBanReason reason, long timestamp)
	{
		Reason = reason;
		Timestamp = timestamp;
	}

	public PlayerBanReason Reason { get; private set; }

	public long Timestamp { get; private set; }
}
