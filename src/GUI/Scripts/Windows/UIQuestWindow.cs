/*
 * Shows one quest, passed in as the open context: its name, description and character, a progress
 * bar, one panel per task and one panel per reward. Opening activates the quest if needed, hooks
 * the buttons and the quest's Completed event, and then fills those areas. Closing unhooks the
 * same handlers, and completing the quest closes the window. Task and reward panels are pooled:
 * they are created from prefabs only when more are needed than exist, they are kept across
 * openings, and surplus panels are hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class UIQuestWindow : UIBaseWindow, IDefaultButtonContainer
{
    /// <summary>
    /// Description height, in the label's relative size units, above which the description becomes
    /// draggable and the scroll arrow appears.
    /// </summary>
    private const float DESCRIPTION_SCROLL_SIZE_THRESHOLD = 5f;

    [SerializeField]
    private UILabel m_QuestNameLabel;

    [SerializeField]
    private UILabel m_QuestDescriptionLabel;

    [SerializeField]
    private UIQuestProgressBar m_QuestProgressBar;

    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIBaseButton m_OkButton;

    [SerializeField]
    private UIGrid m_TaskPanelsGrid;

    [SerializeField]
    private UIGridPlus m_RewardPanelsGrid;

    [SerializeField]
    private UIDraggablePanel m_RewardDraggablePanel;

    [SerializeField]
    private UIBaseButton m_ScrollLeft;

    [SerializeField]
    private UIBaseButton m_ScrollRight;

    [SerializeField]
    private Transform m_CharacterAnchor;

    [SerializeField]
    private UILabel m_CharacterName;

    [SerializeField]
    private UIDraggablePanel m_DescriptionDraggablePanel;

    [SerializeField]
    private GameObject m_DescriptionScrollArrow;

    [SerializeField]
    private Transform[] m_WindowBackgroundObjects;

    [SerializeField]
    private Transform m_WindowFooterObject;

    /// <summary>
    /// These pools only grow. Index i in m_TaskPanels shows task i of the current quest.
    /// </summary>
    private List<UIQuestTaskPanel> m_TaskPanels = new List<UIQuestTaskPanel>();
    private List<UIQuestRewardPanel> m_RewardPanels = new List<UIQuestRewardPanel>();

    public List<UIQuestTaskPanel> TaskPanels
    {
        get
        {
            return m_TaskPanels;
        }
    }

    public Quest Quest
    {
        get;
        private set;
    }

    public UIBaseButton DefaultButton
    {
        get
        {
            return m_OkButton;
        }
    }

    protected override void OnOpened(object context)
    {
        Quest = context as Quest;

        // A quest that is not active is activated as soon as its window opens.
        if (Quest.State != QuestState.Active)
        {
            Quest.Activate();
        }

        // Every handler added here is removed in OnClosed, so opening the window again does not
        // stack subscriptions.
        m_OkButton.OnButtonClick += OnCloseButtonClicked;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        Quest.Completed += OnQuestCompleted;

        m_ScrollLeft.OnButtonClick += OnScrollLeft;
        m_ScrollRight.OnButtonClick += OnScrollRight;

        RefreshInformation();
        RefreshTasks();
        RefreshRewards();
    }

    protected override void OnClosed()
    {
        m_OkButton.OnButtonClick -= OnCloseButtonClicked;
        m_CloseButton.OnButtonClick -= OnCloseButtonClicked;
        Quest.Completed -= OnQuestCompleted;
        m_ScrollLeft.OnButtonClick -= OnScrollLeft;
        m_ScrollRight.OnButtonClick -= OnScrollRight;
    }

    private void OnQuestCompleted(Quest obj)
    {
        Close();
    }

    private void OnCloseButtonClicked(UIBaseControl obj)
    {
        Close();
    }

    private void RefreshInformation()
    {
        m_QuestNameLabel.text = LocMan.GetStr(Quest.ItemData.m_itemNameKey);
        m_QuestDescriptionLabel.text = LocMan.GetStr(Quest.ItemData.m_itemDescriptionKey);

        CharacterUtility.CreateCharacterHalf(m_CharacterAnchor, Quest.ItemData.m_CharacterItemId);

        BaseItem characterItem = PrefabData<ItemManager>.Instance.GetItem(Quest.ItemData.m_CharacterItemId);
        // If no item matches the character id, the name is left empty.
        m_CharacterName.text = characterItem != null ? LocMan.GetStr(characterItem.m_itemNameKey) : string.Empty;

        // The arrow and the draggable panel are switched together, so only long descriptions can
        // scroll.
        bool visible = m_QuestDescriptionLabel.relativeSize.y > DESCRIPTION_SCROLL_SIZE_THRESHOLD;
        m_DescriptionScrollArrow.SetActive(visible);
        m_DescriptionDraggablePanel.enabled = visible;
    }

    private void RefreshTasks()
    {
        // Progress counts completed tasks out of all tasks; for example, 1 done of 3 shows 1/3.
        m_QuestProgressBar.Display(Quest.Tasks.Count(t => t.State == QuestTaskState.Completed), Quest.Tasks.Length);

        List<QuestTask> tasks = new List<QuestTask>(Quest.Tasks);

        // Only the shortfall is created. With 5 pooled panels and 3 tasks nothing is created, and
        // panels 3 and 4 are cleared and hidden below.
        int createCount = tasks.Count - m_TaskPanels.Count;
        for (int i = 0; i < createCount; i++)
        {
            CreateTaskPanel();
        }

        for (int i = 0; i < tasks.Count; i++)
        {
            m_TaskPanels[i].gameObject.SetActive(true);
            m_TaskPanels[i].Task = tasks[i];
        }

        for (int i = tasks.Count; i < m_TaskPanels.Count; i++)
        {
            // Clearing Task unhooks the panel from a task of the previously shown quest before the
            // panel is hidden.
            m_TaskPanels[i].Task = null;
            m_TaskPanels[i].gameObject.SetActive(false);
        }

		// Example with 2 tasks and a cell height of 80: length is 160, so the footer moves to y
		// -160 and each background part gets a y scale of 260. The camera also moves up by (3 - 2)
		// * 80 / 2 = 40; with 3 tasks it stays put, and more tasks move it down.
		float length = tasks.Count * m_TaskPanelsGrid.cellHeight;

        m_WindowFooterObject.localPosition = Vector3.down * length;
        WindowCamera.transform.localPosition += Vector3.up*(3 - tasks.Count) * m_TaskPanelsGrid.cellHeight / 2.0f;

        foreach (var backgroundPart in m_WindowBackgroundObjects)
        {
            Vector3 newScale = backgroundPart.localScale;
			newScale.y = length + 100;
            backgroundPart.localScale = newScale;
        }
    }

    private void RefreshRewards()
    {
        // Item rewards with an amount of zero or less are dropped here, so the count below covers
        // only what will be shown.
        ItemPrice[] rewards = Quest.ItemData.m_RewardItems.Where(ip => ip.m_Amount > 0).ToArray();

        // Panels needed = item rewards plus one for each positive money, experience and reputation
        // field; for example, 2 items plus game money plus experience need 4.
        int createCount = rewards.Length;
        if (Quest.ItemData.m_RewardGameMoney > 0)
        {
            ++createCount;
        }
        if (Quest.ItemData.m_RewardRealMoney > 0)
        {
            ++createCount;
        }
        if (Quest.ItemData.m_RewardExperience > 0)
        {
            ++createCount;
        }
        if (Quest.ItemData.m_RewardReputation > 0)
        {
            ++createCount;
        }

        createCount -= m_RewardPanels.Count;
        for (int i = 0; i < createCount; i++)
        {
            CreateRewardPanel();
        }

        int count = 0;

        // Fixed rewards fill panels in this order, followed by item rewards. The names 01 to 05
        // let the sorted grid keep that order when it repositions.
        if (Quest.ItemData.m_RewardGameMoney > 0)
        {
            m_RewardPanels[count].name = "01";
            m_RewardPanels[count].Display(900004, Quest.ItemData.m_RewardGameMoney);
            ++count;
        }

        if (Quest.ItemData.m_RewardRealMoney > 0)
        {
            m_RewardPanels[count].name = "02";
            m_RewardPanels[count].Display(900003, Quest.ItemData.m_RewardRealMoney);
            ++count;
        }

        if (Quest.ItemData.m_RewardExperience > 0)
        {
            m_RewardPanels[count].name = "03";
            m_RewardPanels[count].Display(900005, Quest.ItemData.m_RewardExperience);
            ++count;
        }

        if (Quest.ItemData.m_RewardReputation > 0)
        {
            m_RewardPanels[count].name = "04";
            m_RewardPanels[count].Display(900006, Quest.ItemData.m_RewardReputation);
            ++count;
        }

        foreach (ItemPrice rewardPrice in rewards)
        {
            if (rewardPrice.m_Amount == 0)
            {
                continue;
            }

            m_RewardPanels[count].name = "05";
            m_RewardPanels[count].Display(rewardPrice.m_ItemId, rewardPrice.m_Amount);
            ++count;
        }

        // Pooled panels left over are blanked and hidden.
        for (int i = count; i < m_RewardPanels.Count; i++)
        {
            m_RewardPanels[i].Display(0, 0);
            m_RewardPanels[i].gameObject.SetActive(false);
        }

        m_RewardPanelsGrid.sorted = true;
        m_RewardPanelsGrid.Reposition();
    }

    /// <summary>
    /// Wired to every task panel's guide button. The window closes first, and the task's guide runs
    /// later through the delayed action controller, reading panel.Task at the time it runs.
    /// </summary>
    private void OnTaskPanelCompleteClicked(UIQuestTaskPanel panel)
    {
        Close();

        if (panel.Task != null)
        {
            DelayedActionController.Instance.SetDelayedAction(() => panel.Task.ShowGuide());
        }
    }

    /// <summary>
    /// Quick-completes the clicked panel's task; a panel with no task is ignored.
    /// </summary>
    private void OnTaskPanelRapidCompleteClicked(UIQuestTaskPanel panel)
    {
        if (panel.Task != null)
        {
            panel.Task.RapidComplete();
        }
    }

    private void OnScrollLeft(UIBaseControl obj)
    {
        // Scrolls the reward strip by a fixed 1.5 to the left or right.
        m_RewardDraggablePanel.Scroll(-1.5f);
    }

    private void OnScrollRight(UIBaseControl obj)
    {
        m_RewardDraggablePanel.Scroll(1.5f);
    }

    private void CreateTaskPanel()
    {
        GameObject prefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/QuestTaskPanel") as GameObject;
        GameObject instance = GameObject.Instantiate(prefab) as GameObject;
        // Places the panel under the task grid with unit scale at the origin. Its click events are
        // hooked once at creation, so reused panels do not add handlers again.
        instance.transform.parent = m_TaskPanelsGrid.transform;
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;
        UIQuestTaskPanel questPanel = instance.GetComponent<UIQuestTaskPanel>();
        questPanel.OnGuideButtonClick += OnTaskPanelCompleteClicked;
        questPanel.OnRapidCompleteButtonClick += OnTaskPanelRapidCompleteClicked;

        m_TaskPanels.Add(questPanel);
    }

    private void CreateRewardPanel()
    {
        GameObject prefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/QuestRewardItem") as GameObject;
        GameObject instance = GameObject.Instantiate(prefab) as GameObject;
        instance.transform.parent = m_RewardPanelsGrid.transform;
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;
        UIQuestRewardPanel rewardPanel = instance.GetComponent<UIQuestRewardPanel>();
        m_RewardPanels.Add(rewardPanel);
    }
}
