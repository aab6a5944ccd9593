using System;

[Serializable]
public class MapEventItem : BaseItem
{
    public TransportType m_TransportType;
    public float m_Probability;
    public bool m_ShowAd;
    public int[] m_RequiredLocationLevels = new int[0];
    public int m_CharacterItemId;
    public string m_SuccessMessageKey;
    public string m_FailureMessageKey;
    public int m_SuccessMoenyGame;
    public int m_SuccessMoenyReal;
    public int m_SuccessExpereince;
    public ItemPrice[] m_SuccessItems = new ItemPrice[0];
    public int m_FailureMoneyGame;
    public int m_FailureMoneyReal;
    public ItemPrice[] m_FailureItems = new ItemPrice[0];

    public override BaseItem.ItemType Type { get { return ItemType.MapEvent; } }

    public int GetCharacterItemId()
    {
        return m_CharacterItemId != 0 ? m_CharacterItemId : CharacterItem.CHARACTER_LYNN;
    }
}
