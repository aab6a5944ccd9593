/*
 * Keeps a vertical column of quest rows in step with a set of quests, and animates rows in and
 * out. Display only records which quests need a row and which rows are stale. Each frame, once the
 * game manager is initialized, Update drains the remove queue before the insert queue. Every
 * change is gated by State: when Closed, rows are created or destroyed at once; when Opened, they
 * are animated and a coroutine later returns State to Opened; in any transitional state the
 * pending sets wait for a later frame. Open and Close likewise run only from the settled opposite
 * state.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;
using DG.Tweening;

/// <summary>
/// Представляет из себя список отображения квестов игрока
/// </summary>
public class UIQuestList : MonoBehaviour
{
    /// <summary>
    /// Seconds given to each row's open and close tween, and to the collapse move after a removal.
    /// </summary>
    private const float ANIMATION_DURATION = 0.3f;
    private const float ANIMATION_DELAY = 0.1f;
    /// <summary>
    /// Stagger between rows: row i starts ANIMATION_INTERVAL * i later, so the fifth row (i = 4)
    /// waits 0.2 s.
    /// </summary>
    private const float ANIMATION_INTERVAL = 0.05f;

    public event Action<UIQuestList> Opened;
    public event Action<UIQuestList> Closed;
    public event Action<UIQuestList> InsertStart;
    public event Action<UIQuestList> InsertComplete;

    [SerializeField]
    private UIQuestItem m_ItemPrefab;

    [SerializeField]
    private float m_ItemsInterval = 145f;

    /// <summary>
    /// Starts Opened, so quests given to a fresh list get animated rows instead of being placed
    /// silently.
    /// </summary>
    private UIQuestListState m_State = UIQuestListState.Opened;
    public UIQuestListState State
    {
        get { return m_State; }
        private set { m_State = value; }
    }

    private List<UIQuestItem> m_Items = new List<UIQuestItem>();
    public List<UIQuestItem> Items
    {
        get { return m_Items; }
        private set { m_Items = value; }
    }

    /// <summary>
    /// Each Display call clears and refills both sets, so only the latest request survives until
    /// Update processes them; the hash sets also drop duplicates.
    /// </summary>
    private HashSet<Quest> m_PendingInsertQuests = new HashSet<Quest>();
    private HashSet<UIQuestItem> m_PendingRemoveQuestItems = new HashSet<UIQuestItem>();

    public float ItemsInterval
    {
        get { return m_ItemsInterval; }
        set { m_ItemsInterval = value; }
    }

    private void Update()
    {
        if (!GameManager.Instance.IsInitialized) return;

        ProcessRemoveQueue();
        ProcessInsertQueue();
    }

    public bool Open()
    {
        if (State == UIQuestListState.Closed)
        {
            State = UIQuestListState.Opening;

            // Rows are sorted by their own comparison and then laid out top to bottom, with row i
            // at y = -m_ItemsInterval * i; with the default 145 the third row sits at -290.
            Items.Sort();
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].transform.localPosition = new Vector3(0f, -m_ItemsInterval * i);
            }
            
            for(int i = 0; i < Items.Count; i++)
            {
                Items[i].Open(ANIMATION_DURATION, ANIMATION_INTERVAL * i);
            }

            // The settle delay grows with the stagger but is never under one second: 10 rows give
            // 0.5 s, raised to 1 s, while 30 rows give 1.5 s.
            float delay = Mathf.Max(ANIMATION_INTERVAL * Items.Count, 1f);
            StartCoroutine(OnOpeningAnimationCompleted(delay));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Remembered so that rows added by an open-state insert get the same main-info visibility as
    /// the rows already shown.
    /// </summary>
    private bool m_ShowInfo = true;
    public void ShowQuestInfo(bool show)
    {
        m_ShowInfo = show;
        foreach (var item in Items)
        {
            item.SetVisualMainInfo(show);
        }
    }

    private IEnumerator OnOpeningAnimationCompleted(float delay)
    {
        yield return new WaitForSeconds(delay);

        State = UIQuestListState.Opened;

        if (Opened != null)
        {
            Opened(this);
        }
    }
    public bool Close()
    {
        if (State == UIQuestListState.Opened)
        {
            State = UIQuestListState.Closing;
            for (int i = 0; i < Items.Count; i++) Items[i].Close(ANIMATION_DURATION, ANIMATION_INTERVAL * i);

            float delay = Mathf.Max(ANIMATION_INTERVAL * Items.Count, 1f);
            StartCoroutine(OnClosingAnimationCompleted(delay));
            return true;
        }
        return false;
    }
    private IEnumerator OnClosingAnimationCompleted(float delay)
    {
        yield return new WaitForSeconds(delay);

        State = UIQuestListState.Closed;

        if (Closed != null)
        {
            Closed(this);
        }
    }

    public void Display(IEnumerable<Quest> quests)
    {
        // Quests without a row become pending inserts, and rows whose quest is absent from quests
        // become pending removals. Both queries are enumerated right away, so quests is read more
        // than once. An empty quests queues every row for removal.
        IEnumerable<Quest> insertQuests = quests.Where<Quest>(q => Items.All<UIQuestItem>(i => i.Quest != q));
        m_PendingInsertQuests.Clear();
        foreach(Quest quest in insertQuests)
        {
            m_PendingInsertQuests.Add(quest);
        }

        IEnumerable<UIQuestItem> removeQuestItems = Items.Where<UIQuestItem>(i => quests.All<Quest>(q => q != i.Quest));
        m_PendingRemoveQuestItems.Clear();
        foreach (UIQuestItem questItem in removeQuestItems)
        {
            m_PendingRemoveQuestItems.Add(questItem);
        }
    }
    private void ProcessInsertQueue()
    {
        if (m_PendingInsertQuests.Count > 0)
        {
            // While closed, rows are created synchronously at the bottom, State passes through
            // Inserting and back to Closed, and both insert events fire in the same frame.
            if (State == UIQuestListState.Closed)
            {
                State = UIQuestListState.Inserting;

                Quest[] pendingQuests = m_PendingInsertQuests.ToArray();
                m_PendingInsertQuests.Clear();

                foreach (Quest quest in pendingQuests)
                {
                    CreateQuestItem(quest);
                }

                State = UIQuestListState.Closed;

                if (InsertStart != null)
                {
                    InsertStart(this);
                }
                if (InsertComplete != null)
                {
                    InsertComplete(this);
                }
            }
            else if (State == UIQuestListState.Opened)
            {
                State = UIQuestListState.Inserting;
                List<Quest> pendingQuests = m_PendingInsertQuests.ToList();
                m_PendingInsertQuests.Clear();

                // New quests are sorted only among themselves; their rows are appended below the
                // existing rows, which are not re-sorted.
                pendingQuests.Sort();

                for (int i = 0; i < pendingQuests.Count; i++)
                {
                    UIQuestItem questItem = CreateQuestItem(pendingQuests[i]);
                    questItem.SetVisualMainInfo(m_ShowInfo);
                    questItem.Open(ANIMATION_DURATION, ANIMATION_INTERVAL * i);
                }
                
                // Completion waits one full duration per new row plus a short pad: 3 rows give 0.3
                // * 3 + 0.1 = 1.0 s.
                float delay = ANIMATION_DURATION * pendingQuests.Count + ANIMATION_DELAY;
                StartCoroutine(OnInsertingAnimationCompleted(delay));
            }
        }
    }
    private IEnumerator OnInsertingAnimationCompleted(float delay)
    {
        yield return new WaitForSeconds(delay);

        State = UIQuestListState.Opened;

        if (InsertComplete != null)
        {
            InsertComplete(this);
        }
    }
    private void ProcessRemoveQueue()
    {
        if (m_PendingRemoveQuestItems.Count > 0)
        {
            // While closed, stale rows are destroyed at once and the survivors are packed back to
            // y = -m_ItemsInterval * i with no tween.
            if (State == UIQuestListState.Closed)
            {
                UIQuestItem[] pendingItems = m_PendingRemoveQuestItems.ToArray();
                m_PendingRemoveQuestItems.Clear();
                State = UIQuestListState.Removing;

                foreach (UIQuestItem item in pendingItems)
                {
                    DestroyQuestItem(item);
                }

                for (int i = 0; i < Items.Count; i++)
                {
                    Items[i].transform.localPosition = new Vector3(0f, -m_ItemsInterval * i);
                }

                State = UIQuestListState.Closed;
            }
            else if (State == UIQuestListState.Opened)
            {
                State = UIQuestListState.Removing;
                UIQuestItem[] pendingItems = m_PendingRemoveQuestItems.ToArray();
                m_PendingRemoveQuestItems.Clear();

                // Stale rows close with the same stagger but stay in Items until the coroutine
                // destroys them. State stays Removing meanwhile, so no insert, Open or Close can
                // start.
                for (int i = 0; i < pendingItems.Length; i++)
                {
                    pendingItems[i].Close(ANIMATION_DURATION, ANIMATION_INTERVAL * i);
                }

                // Same timing rule as inserting: 2 rows give 0.3 * 2 + 0.1 = 0.7 s.
                float delay = ANIMATION_DURATION * pendingItems.Length + ANIMATION_DELAY;
                StartCoroutine(OnRemovingAnimationCompleted(pendingItems, delay));
            }
        }
    }
    private IEnumerator OnRemovingAnimationCompleted(UIQuestItem[] removingItems, float delay)
    {
        yield return new WaitForSeconds(delay);

        foreach (UIQuestItem removingItem in removingItems)
        {
            DestroyQuestItem(removingItem);
        }

        // Survivors tween up into the gaps over one duration, and State returns to Opened 0.1 s
        // after that tween ends. With no rows left there is nothing to move, so State settles at
        // once.
        if (Items.Count > 0)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].SavedDOLocalMove(new Vector3(0f, -m_ItemsInterval * i), ANIMATION_DURATION).SetEase(Ease.Unset);
            }

            // Invoke finds the handler by its string name, so renaming
            // OnCollapsingAnimationCompleted leaves State stuck at Removing.
            Invoke("OnCollapsingAnimationCompleted", ANIMATION_DURATION + 0.1f);
        }
        else
        {
            State = UIQuestListState.Opened;
        }
    }
    private void OnCollapsingAnimationCompleted()
    {
        State = UIQuestListState.Opened;
    }

    private UIQuestItem CreateQuestItem(Quest quest)
    {
        // The clone is parented under the list. Its scale is reset to one because assigning
        // transform.parent keeps the world scale. It is placed one interval below the current last
        // row and then added to Items.
        GameObject itemObject = UnityEngine.Object.Instantiate(m_ItemPrefab.gameObject) as GameObject;
        itemObject.transform.parent = transform;
        itemObject.transform.localScale = Vector3.one;
        itemObject.transform.localPosition = new Vector3(0f, -m_ItemsInterval * Items.Count);
        UIQuestItem questItem = itemObject.GetComponent<UIQuestItem>();
        questItem.Quest = quest;
        Items.Add(questItem);
        return questItem;
    }
    private void DestroyQuestItem(UIQuestItem item)
    {
        // Unity's overloaded equality also treats an already destroyed row as null, so such a row
        // is skipped. The row leaves Items before its object is destroyed, so later layout loops
        // never index it.
        if (item == null) return;

        Items.Remove(item);
        if (item.gameObject != null) UnityEngine.Object.Destroy(item.gameObject);
    }
}
