using System;

[Serializable]
public class LocationLevelReward
{
    public int m_MinPlayerValue;
    public int m_SilverReward;
    public int m_GoldReward;
    public int m_ExpReward;
    public ItemPrice[] m_Items = new ItemPrice[0];
    public CityReputation[] m_Reputations = new CityReputation[0];
}
