using System;

[Serializable]
public class LocationItem : BaseItem
{
    public LocationType m_LocationType;
    public int m_CharacterItemId;
    public LocationVictoryConditionType m_ConditionType;
    public float m_ConditionDuration;
    public int m_ConditionResourceItemId;
    public int m_ConditionResourceAmount;
    public int m_CompleteCountLimit;
    public string m_VictoryMessageKey;
    public string m_DefeatMessageKey;
    public LocationLevelParameters[] m_LevelParameters = new LocationLevelParameters[0];
    public ItemPrice[] m_StartItems = new ItemPrice[0];
    public TransportBuffDebuff[] m_TranportBuffDebuffs = new TransportBuffDebuff[0];
    public float m_BuffTransportSpeedCoeff = 1f;
    public float m_DebuffTransportSpeedCoeff = 1f;
    public float m_BuffContractCoeff = 1f;
    public float m_DebuffContractCoeff = 1f;
}
