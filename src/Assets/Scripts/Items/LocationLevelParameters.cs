using System;
using System.Linq;

[Serializable]
public class LocationLevelParameters
{
    public static readonly LocationLevelParameters Default = new LocationLevelParameters();

    public int m_Level;
    public int m_TransitionVictoryCount = 1;
    public int m_GloryReward;
    public float m_OpponentRefreshIntervalMin = 1f;
    public float m_OpponentRefreshIntervalMax = 1f;
    public float m_OpponentCurveAmountMin = 1f;
    public float m_OpponentCurveAmountMax = 1f;
    public float m_OpponentCurveTimeMin = 1f;
    public float m_OpponentCurveTimeMax = 1f;
    public LocationLevelReward[] m_Rewards = new LocationLevelReward[0];

    /// <summary>The best reward whose threshold the player's value reaches.</summary>
    public LocationLevelReward FindRewardForPlayerValue(int playerValue)
    {
        return m_Rewards == null ? null : m_Rewards.Where(r => r != null && r.m_MinPlayerValue <= playerValue).OrderByDescending(r => r.m_MinPlayerValue).FirstOrDefault();
    }
}
