using System;

[Serializable]
public class QuestItem : BaseItem
{
    public QuestCategory m_Category = QuestCategory.Regular;
    public bool m_Plot;
    public int m_CharacterItemId;
    public string m_CompleteMessageKey;
    public int[] m_TaskItemIds = new int[0];
    public int[] m_ParentQuestItemIds = new int[0];
    public int m_DiscardLevel;
    public int m_RewardExperience;
    public int m_RewardGameMoney;
    public int m_RewardRealMoney;
    public int m_RewardReputation;
    public int m_LinkedObjectId;
    public ItemPrice[] m_RewardItems = new ItemPrice[0];
}
