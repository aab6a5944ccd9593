using System.Collections.Generic;

/// <summary>The amounts of a victory condition at a moment (shown by the victory/defeat windows).</summary>
public class LocationVictoryConditionInfo
{
    public int m_PlayerResourceAmount;
    public int m_OpponentResourceAmount;
    public int m_TargetResourceAmount;

    public Dictionary<string, object> Store()
    {
        return new Dictionary<string, object>
        {
            { "player", m_PlayerResourceAmount },
            { "opponent", m_OpponentResourceAmount },
            { "target", m_TargetResourceAmount }
        };
    }

    public void Restore(Dictionary<string, object> data)
    {
        m_PlayerResourceAmount = data.GetInt("player", 0);
        m_OpponentResourceAmount = data.GetInt("opponent", 0);
        m_TargetResourceAmount = data.GetInt("target", 0);
    }
}
