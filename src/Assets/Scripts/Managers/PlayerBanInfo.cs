using System.Collections.Generic;

/// The server's ban records of the player.
public class PlayerBanInfo
{
    private List<PlayerBanRecord> m_Records;

    public PlayerBanInfo(List<PlayerBanRecord> records)
    {
        m_Records = records ?? new List<PlayerBanRecord>();
    }

    public bool IsBanned()
    {
        return m_Records.Count > 0;
    }

    public bool IsBannedFor(PlayerBanReason reason)
    {
        return m_Records.Exists(r => r.Reason == reason);
    }
}
