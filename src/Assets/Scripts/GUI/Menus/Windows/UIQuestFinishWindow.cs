/*
 * Quest completion window showing the quest's name, its completion text, its character image in
 * three places and a scrollable grid of reward panels. OnOpened subscribes the buttons, plays a
 * sound and fills the texts and rewards. OnClosed unsubscribes them and, if the quest is still
 * Completed, collects every drop it creates and closes it, so rewards are granted when the window
 * closes. The close button is exposed as the default button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIQuestFinishWindow : UIBaseWindow,
    IDefaultButtonContainer
{
    [SerializeField]
    private UILabel m_questNameLabel;

    [SerializeField]
    private UILabel m_questFinishDescriptionLabel;

    [SerializeField]
    private UIGrid m_rewardPanelsGrid;

    [SerializeField]
    private UIBaseImage m_characterTop;

    [SerializeField]
    private UIBaseImage m_characterLeft;

    [SerializeField]
    private UIBaseImage m_characterRight;

    [SerializeField]
    private UIBaseButton m_crossButton;

    [SerializeField]
    private UIBaseButton m_closeButton;

    [SerializeField]
    private UIDraggablePanel m_RewardDraggablePanel;

    [SerializeField]
    private UIBaseButton m_ScrollLeft;
    [SerializeField]
    private UIBaseButton m_ScrollRight;

    /// <summary>
    /// The list only grows; RefreshRewards creates panels only when it holds fewer than it needs.
    /// </summary>
    private List<UIQuestRewardPanel> m_rewardPanels = new List<UIQuestRewardPanel>();

    /// <summary>
    /// Set from the open context and read by OnClosed and both refresh methods, so the context must
    /// be a Quest.
    /// </summary>
    public Quest m_quest { get; private set; }

    public UIBaseButton DefaultButton
    {
        get { return m_closeButton; }
    }

    protected override void OnOpened(object context)
    {
        m_quest = context as Quest;

        m_crossButton.OnButtonClick += OnCloseButtonClicked;
        m_closeButton.OnButtonClick += OnCloseButtonClicked;
        m_ScrollLeft.OnButtonClick += OnScrollLeft;
        m_ScrollRight.OnButtonClick += OnScrollRight;

        SoundManager.Instance.PlaySound("sfx_005");
        RefreshInformation();
        RefreshRewards();
    }

    protected override void OnClosed()
    {
        // Removing exactly the handlers added in OnOpened keeps a reopened window from receiving
        // each click twice.
        m_closeButton.OnButtonClick -= OnCloseButtonClicked;
        m_crossButton.OnButtonClick -= OnCloseButtonClicked;
        m_ScrollLeft.OnButtonClick -= OnScrollLeft;
        m_ScrollRight.OnButtonClick -= OnScrollRight;

        // the quest is taken: its reward is given and it closes, as PhaseCloseCompletedQuests does
        if (m_quest.State == QuestState.Completed)
        {
            foreach (Drop drop in m_quest.CreateDrop())
            {
                drop.Collect();
            }
            m_quest.Close();
        }
    }

    private void OnCloseButtonClicked(UIBaseControl obj)
    {
        Close();
    }

    private void RefreshInformation()
    {
        m_questNameLabel.text = LocMan.GetStr(m_quest.ItemData.m_itemNameKey);
        m_questFinishDescriptionLabel.text = LocMan.GetStr(m_quest.ItemData.m_CompleteMessageKey);

        m_characterTop.TextureId = m_quest.ItemData.m_CharacterItemId;
        m_characterLeft.TextureId = m_quest.ItemData.m_CharacterItemId;
        m_characterRight.TextureId = m_quest.ItemData.m_CharacterItemId;
    }

    private void RefreshRewards()
    {
        // Items with a zero or negative amount get no panel.
        var rewardItems = m_quest.ItemData.m_RewardItems.Where(ip => ip.m_Amount > 0).ToArray();
        // Counts the item rewards plus one for each positive game money, real money, experience
        // and reputation value; two items with game money 100 and experience 50 need four panels.
        int needed = rewardItems.Length;

        if (m_quest.ItemData.m_RewardGameMoney > 0)
        {
            ++needed;
        }

        if (m_quest.ItemData.m_RewardRealMoney > 0)
        {
            ++needed;
        }

        if (m_quest.ItemData.m_RewardExperience > 0)
        {
            ++needed;
        }

        if(m_quest.ItemData.m_RewardReputation > 0)
        {
            ++needed;
        }

        Drameren.Tools.DestroyAllChildren(m_rewardPanelsGrid.transform);

        // Negative when enough panels already exist, in which case no panel is created.
        int missing = needed - m_rewardPanels.Count;

        for (int i = 0; i < missing; ++i)
        {
            CreateRewardPanel();
        }

        int currentPanel = 0;

        // Panels are filled in a fixed order and named "01" game money, "02" real money, "03"
        // experience, "04" reputation and "05" items.
        if (m_quest.ItemData.m_RewardGameMoney > 0)
        {
            m_rewardPanels[currentPanel].name = "01";
            m_rewardPanels[currentPanel].Display(900004, m_quest.ItemData.m_RewardGameMoney);
            ++currentPanel;
        }

        if (m_quest.ItemData.m_RewardRealMoney > 0)
        {
            m_rewardPanels[currentPanel].name = "02";
            m_rewardPanels[currentPanel].Display(900003, m_quest.ItemData.m_RewardRealMoney);
            ++currentPanel;
        }

        if (m_quest.ItemData.m_RewardExperience > 0)
        {
            m_rewardPanels[currentPanel].name = "03";
            m_rewardPanels[currentPanel].Display(900005, m_quest.ItemData.m_RewardExperience);
            ++currentPanel;
        }

        if(m_quest.ItemData.m_RewardReputation > 0)
        {
            m_rewardPanels[currentPanel].name = "04";
            m_rewardPanels[currentPanel].Display(900006, m_quest.ItemData.m_RewardReputation);
            ++currentPanel;
        }

        foreach (var rewardItem in rewardItems)
        {
            if (rewardItem.m_Amount == 0)
            {
                continue;
            }
            m_rewardPanels[currentPanel].name = "05";
            m_rewardPanels[currentPanel].Display(rewardItem.m_ItemId, rewardItem.m_Amount);
            ++currentPanel;
        }

        // Panels beyond the needed count are cleared and hidden.
        for (int i = needed; i < m_rewardPanels.Count; ++i)
        {
            m_rewardPanels[i].Display(0, 0);
            m_rewardPanels[i].gameObject.SetActive(false);
        }

        // With sorted set, the grid orders children by name before laying them out, so the "01" to
        // "05" names decide the display order.
        m_rewardPanelsGrid.sorted = true;
        m_rewardPanelsGrid.Reposition();
    }

    private void CreateRewardPanel()
    {
        // The prefab is loaded by path each time a panel is created.
        GameObject rewardPanelPrefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/QuestRewardItem") as GameObject;

        UIQuestRewardPanel rewardsPanel = Drameren.Tools.Instantiate(rewardPanelPrefab, m_rewardPanelsGrid.gameObject).GetComponent<UIQuestRewardPanel>();
     
        m_rewardPanels.Add(rewardsPanel);
    }

    private void OnScrollLeft(UIBaseControl obj)
    {
        // Negative amounts scroll left and positive ones right, by 1.5 per click.
        m_RewardDraggablePanel.Scroll(-1.5f);
    }

    private void OnScrollRight(UIBaseControl obj)
    {
        m_RewardDraggablePanel.Scroll(1.5f);
    }
}
