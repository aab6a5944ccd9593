/*
 * Splits the quest manager's actual quests into plot and regular groups, leaving out tutorial
 * quests, and gives each group to its own UIQuestList. Quest change events only raise a flag. Once
 * the game is initialized, Update turns that flag into at most one Refresh per frame, and the
 * first Refresh happens the same way. Refresh stacks the regular list under the plot list and
 * sizes its clipped, draggable area from the height the plot list leaves. Insert events from the
 * plot list decide whether quest bubbles are hidden or a bubble window is queued.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Панель квестов игрока включая регулярные и сюжетные квесты
/// </summary>
public class UIQuestPanel : MonoBehaviour
{
    private float MAX_HEIGHT = 1000f;
    private float DEFAULT_WIDTH = 768f;
    
    [SerializeField]
    private UIQuestList m_PlotQuestList;
    public UIQuestList PlotQuestList
    {
        get { return m_PlotQuestList; }
    }

    [SerializeField]
    private UIQuestList m_RegularQuestList;
    public UIQuestList RegularQuestList
    {
        get { return m_RegularQuestList; }
    }

    [SerializeField]
    private UIPanel m_RegularPanel;

    [SerializeField]
    private UICustomDraggablePanel m_RegularDraggablePanel;

    private bool m_PendingRefreshFlag;

    void Start()
    {
        // The available height shrinks with the square of the HUD scale: at scale 1.25 it becomes
        // 1000 / 1.5625 = 640.
        MAX_HEIGHT = MAX_HEIGHT / (RunOptions.Container.HUDScale.GetValue() * RunOptions.Container.HUDScale.GetValue());

        m_PendingRefreshFlag = true;
        m_PlotQuestList.InsertStart += OnPlotQuestItemsInsertAnimationStarted;
        m_PlotQuestList.InsertComplete += OnPlotQuestItemsInsertAnimationCompleted;
        QuestManager.Instance.ActualQuestsChanged += OnActualQuestsChanged;
    }
    void Update()
    {
        if (!GameManager.Instance.IsInitialized) return;

        if (m_PendingRefreshFlag)
        {
            m_PendingRefreshFlag = false;
            Refresh();
        }
    }
    private void OnActualQuestsChanged(List<Quest> quests)
    {
        m_PendingRefreshFlag = true;
    }

    public void Refresh()
    {
        Quest[] plotQuests = QuestManager.Instance.ActualQuests.Where(
            arg => arg.ItemData.m_Plot && arg.ItemData.m_Category != QuestCategory.Tutorial).ToArray();

        Quest[] regularQuests = QuestManager.Instance.ActualQuests.Where(
            arg => !arg.ItemData.m_Plot && arg.ItemData.m_Category != QuestCategory.Tutorial).ToArray();

        PlotQuestList.Display(plotQuests);
        RegularQuestList.Display(regularQuests);

        // Heights are row count times row spacing. With 2 plot quests at 145 the plot list takes
        // 290, which leaves a clip height of 710 for regular quests from a MAX_HEIGHT of 1000. The
        // regular content height never drops below 16, and the clip height never below 0.
        float plotQuestsHeight = plotQuests.Length * PlotQuestList.ItemsInterval;
        float regularQuestsHeight = Mathf.Max(regularQuests.Length * RegularQuestList.ItemsInterval, 16f);
        float regularClipHeight = Mathf.Max(MAX_HEIGHT - plotQuestsHeight, 0f);

        PlotQuestList.transform.localPosition = new Vector3(0f, 0f);
        // The regular list sits below the plot list, shifted by the clip softness and raised 60
        // units. The clip rectangle is centred half a width to the right and half its height down,
        // so its top edge lies at the panel's origin.
        RegularQuestList.transform.localPosition = new Vector3(m_RegularPanel.clipSoftness.x, -(plotQuestsHeight + m_RegularPanel.clipSoftness.y) + 60);
        m_RegularPanel.clipRange = new Vector4(DEFAULT_WIDTH * 0.5f, regularClipHeight * -0.5f, DEFAULT_WIDTH, regularClipHeight);
        m_RegularDraggablePanel.Size = new Vector2(DEFAULT_WIDTH, regularQuestsHeight);
		m_RegularDraggablePanel.RestrictWithinBounds(true);
        
        // The drag content is first clamped to its bounds and then nudged 25 units down.
        m_RegularDraggablePanel.MoveRelative(new Vector3(0, -25, 0));
    }

    public void Show()
    {
        transform.localPosition = Vector3.zero;
    }
    public void Hide()
    {
        // The panel is hidden by shifting it 2048 units to the left instead of deactivating it, so
        // its Update keeps running.
        transform.localPosition = new Vector3(-2048f, 0f);
    }

    private void OnPlotQuestItemsInsertAnimationStarted(UIQuestList sender)
    {
        // Bubbles are hidden on every plot row when the global bubble lock is on or the list
        // reports Opened.
        if (GUIManager.Instance.m_QuestBubblesLock || sender.State == UIQuestListState.Opened)
        {
            foreach (var item in sender.Items)
            {
                item.HideBubble(true);
            }
        }
    }
    private void OnPlotQuestItemsInsertAnimationCompleted(UIQuestList sender)
    {
        // After an animated insert has settled to Opened, a bubble window is queued unless the
        // lock is set, in which case all bubbles are hidden. After an insert in any other state,
        // all bubbles are hidden.
        if (sender.State == UIQuestListState.Opened)
        {
            if (GUIManager.Instance.m_QuestBubblesLock)
            {
                foreach (var item in sender.Items)
                {
                    item.HideBubble(true);
                }
            }
            else
            {
                WindowsManager.Instance.EnqueueWindow("UIQuestBubbleWindow", null);
            }
        }
        else
        {
            foreach (var item in sender.Items)
            {
                item.HideBubble(true);
            }
        }
    }
}
