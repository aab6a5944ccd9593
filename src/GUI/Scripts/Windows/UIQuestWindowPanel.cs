/*
 * Keeps a vertical stack of quest HUD items in step with QuestManager's actual quests, reusing a
 * pool of item objects that only ever grows. Refresh creates any missing items from a prefab,
 * binds each active quest to the item at the same index, and hides the surplus. ResetTaskGrid then
 * resets the draggable panel and shows both scroll buttons only when it can move vertically. Start
 * subscribes to quest changes, refreshes, and waits two frame ends before the first reset. Later
 * changes refresh and reset at once, and OnDestroy unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof (UIDraggablePanel), typeof (UIPanel))]
public class UIQuestHudPanel : MonoBehaviour
{
    [SerializeField]
    private UIBaseButton m_ScrollUpButton;

    [SerializeField]
    private UIBaseButton m_ScrollDownButton;

    private int m_FilterObjectId;

    [SerializeField]
    private float m_ScrollDelta = 100;

    [SerializeField]
    private float m_ItemSize = 200;

    /// <summary>
    /// Items are never removed, only deactivated, so item i always shows actualQuests[i] while i is
    /// below the quest count.
    /// </summary>
    private List<UIQuestHudPanelItem> m_QuestPanels = new List<UIQuestHudPanelItem>();

    public List<UIQuestHudPanelItem> QuestPanels
    {
        get
        {
            return m_QuestPanels;
        }
    }

    private IEnumerator Start()
    {
        if (m_ScrollUpButton != null)
        {
            m_ScrollUpButton.OnButtonClick += OnScrollUpButtonClicked;
        }

        if (m_ScrollDownButton != null)
        {
            m_ScrollDownButton.OnButtonClick += OnScrollDownButtonClicked;
        }

        QuestManager.Instance.ActualQuestsChanged += OnActualQuestsChanged;

        Refresh();

        // The first reset runs only after two frame ends, whereas OnActualQuestsChanged resets
        // right after Refresh.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        ResetTaskGrid();
    }

    private void OnDestroy()
    {
        QuestManager qm = QuestManager.Instance;

        if (qm != null)
        {
            qm.ActualQuestsChanged -= OnActualQuestsChanged;
        }
    }

    private void OnScrollDownButtonClicked(UIBaseControl button)
    {
        GetComponent<UIDraggablePanel>().Scroll(m_ScrollDelta);
    }

    private void OnScrollUpButtonClicked(UIBaseControl button)
    {
        GetComponent<UIDraggablePanel>().Scroll(-m_ScrollDelta);
    }

    private void OnActualQuestsChanged(IEnumerable<Quest> actualQuests)
    {
        Refresh();
        ResetTaskGrid();
    }

    private void Refresh()
    {
        List<Quest> actualQuests = QuestManager.Instance.ActualQuests;

        // This goes negative when the pool is already large enough: with 3 quests and 5 items it
        // is -2, nothing is created, and items 3 and 4 are hidden below.
        int createCount = actualQuests.Count - m_QuestPanels.Count;
        for (int i = 0; i < createCount; i++)
        {
            CreateQuestPanel();
        }

        for (int i = 0; i < actualQuests.Count; i++)
        {
            m_QuestPanels[i].gameObject.SetActive(true);
            m_QuestPanels[i].Quest = actualQuests[i];
            // The item id is padded to six digits, so id 42 names the object "000042".
            m_QuestPanels[i].name = actualQuests[i].ItemData.m_itemId.ToString("D6");
            // Items are stacked by index: with the default size of 200, item 2 sits at y = 400.
            m_QuestPanels[i].transform.localPosition = new Vector3(0, m_ItemSize*i, 0);
        }

        for (int i = actualQuests.Count; i < m_QuestPanels.Count; i++)
        {
            m_QuestPanels[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Compares the total item height (count times m_ItemSize) with the clip height held in
    /// clipRange.w.
    /// </summary>
    private bool ShouldShowScrollButtons(int itemsCount)
    {
        float panelRange = GetComponent<UIPanel>().clipRange.w;
        float itemsRange = (itemsCount)*m_ItemSize;

        return itemsRange > panelRange;
    }

    private void ResetTaskGrid()
    {
        UIDraggablePanel draggablePanel = GetComponent<UIDraggablePanel>();
        draggablePanel.ResetPosition();

        // Both buttons follow the panel's own shouldMoveVertically result, read after the position
        // reset.
        bool visible = draggablePanel.shouldMoveVertically;
        if (m_ScrollDownButton != null)
        {
            m_ScrollDownButton.gameObject.SetActive(visible);
        }

        if (m_ScrollUpButton != null)
        {
            m_ScrollUpButton.gameObject.SetActive(visible);
        }
    }

    private UIQuestHudPanelItem CreateQuestPanel()
    {
        // The prefab is loaded again for every new item. The instance is parented here with unit
        // scale, and Refresh positions it afterwards.
        GameObject prefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/QuestPanelItem") as GameObject;
        GameObject instance = GameObject.Instantiate(prefab) as GameObject;
        instance.transform.parent = transform;
        instance.transform.localScale = Vector3.one;
        instance.transform.localPosition = Vector3.zero;
        UIQuestHudPanelItem questPanel = instance.GetComponent<UIQuestHudPanelItem>();

        // Appending keeps pool indices aligned with quest indices.
        m_QuestPanels.Add(questPanel);

        return questPanel;
    }
}
