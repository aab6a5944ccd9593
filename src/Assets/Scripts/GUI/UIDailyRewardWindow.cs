/*
 * Shows the daily-reward calendar for a pending server reward passed in ContextData. Opening
 * starts a coroutine that builds one cell per reward in the scrolling list. It also builds up to
 * five special-reward cells for the current 30-day period in a grid, hooks up the buttons and
 * scrolls to today. The close button grants the reward by emitting drops and accepting it, then
 * closes. Closing stops the coroutine, so a window closed before the build ends is left half
 * built.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;

public class UIDailyRewardWindow : UIBaseWindow, ITestScriptEntity
{
    private const int SPECIAL_REWARDS_LIMIT = 5;
    private const int EMIT_DROP_PART_DIVISOR = 7;
    /// <summary>
    /// Days are grouped into periods of this length when choosing which special rewards go in the
    /// grid.
    /// </summary>
    private const int SPECIAL_REWARD_PERIOD = 30;

    [SerializeField] private UIDailyRewardItem m_ItemPrefab;
    [SerializeField] private UIDailyRewardItem m_SpecialItemPrefab;
    [SerializeField] private UIDailyRewardItem m_ArrowItemPrefab;
    [SerializeField] private UIDailyRewardItem m_SpecialArrowItemPrefab;
    [SerializeField] private UIBaseButton m_CloseButton;
    [SerializeField] private UIBaseButton m_ScrollLeftButton;
    [SerializeField] private UIBaseButton m_ScrollRightButton;
    [SerializeField] private UIListView m_RewardListView;
    [SerializeField] private UIGrid m_SpecialRewardGrid;

    /// <summary>
    /// Set in OnOpened and read by the build coroutine.
    /// </summary>
    private ContextData m_ContextData;

    protected override void OnOpened(object baseContext)
    {
        base.OnOpened(baseContext);

        m_ContextData = baseContext as ContextData;

        StartCoroutine(OnOpenedCoroutine());
        m_RewardListView.SetWindow(this);
        m_WindowCamera.m_disableClear = true;
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        StopAllCoroutines();
    }

    private IEnumerator OnOpenedCoroutine()
    {
        // StartCoroutine runs the body up to the first yield at once, so this wait makes the build
        // run after SetWindow has been called on the list view below.
        yield return new WaitForEndOfFrame();

        var currentDayNumber = m_ContextData.m_ServerReward.Meta.CurrentDayNumber;
        // Sorts a copy, using the ordering that DailyReward defines, and leaves the server's list
        // untouched.
        var rewards = new List<DailyReward>(m_ContextData.m_ServerReward.Meta.DailyRewards);
        rewards.Sort();

        var rewardListViewItems = new List<GameObject>(rewards.Count);

        for (int i = 0; i < rewards.Count; ++i)
        {
            var reward = rewards[i];
            var item = reward.m_Special ? CreateSpecialRewardItem() : CreateRewardItem();
            // Zero-padded names such as 000, 001 and 002 keep name order the same as index order.
            item.name = i.ToString("D3");
            // The cell for the current day is highlighted, and earlier days are marked completed.
            item.Display(reward.m_Reward, reward.m_DayNumber, reward.m_DayNumber == currentDayNumber, reward.m_DayNumber < currentDayNumber);
            rewardListViewItems.Add(item.gameObject);
        }

        m_RewardListView.AddItemsRange(rewardListViewItems);

        // Integer division rounds down to the start of the period, counted before the current day:
        // day 45 gives (44 / 30) * 30 = 30, day 30 gives 0, so day 30 still belongs to days 1 to
        // 30.
        var startDay = (currentDayNumber - 1) / SPECIAL_REWARD_PERIOD * SPECIAL_REWARD_PERIOD;
        var specialRewards = new List<DailyReward>(rewards.Where(arg => arg.m_Special && arg.m_DayNumber > startDay));

        specialRewards.Sort();

        if (specialRewards.Count > SPECIAL_REWARDS_LIMIT)
        {
            // Keeps the first five specials after sorting and drops the rest.
            specialRewards.RemoveRange(SPECIAL_REWARDS_LIMIT, specialRewards.Count - SPECIAL_REWARDS_LIMIT);
        }

        var specialRewardListViewItems = new List<GameObject>(specialRewards.Count);

        for (int i = 0; i < specialRewards.Count; ++i)
        {
            var reward = specialRewards[i];
            // The last special cell uses the special arrow prefab and the others use the plain
            // arrow prefab.
            var item = i == specialRewards.Count - 1 ? CreateSpecialRewardArrowItem() : CreateRewardArrowItem();
            item.name = i.ToString("D3");
            item.Display(reward.m_Reward, reward.m_DayNumber, reward.m_DayNumber == currentDayNumber, reward.m_DayNumber < currentDayNumber);
            specialRewardListViewItems.Add(item.gameObject);
        }

        foreach (GameObject specialReward in specialRewardListViewItems)
        {
            // The cells are moved under the grid with unit scale and zero position, so that
            // Reposition lays them out.
            specialReward.transform.parent = m_SpecialRewardGrid.transform;
            specialReward.transform.localScale = Vector3.one;
            specialReward.transform.localPosition = Vector3.zero;
        }

        // The grid sorts its children by name, which the zero-padded names turn into index order.
        m_SpecialRewardGrid.sorted = true;
        m_SpecialRewardGrid.Reposition();

        // The buttons are hooked up only after the cells exist, so clicks before that do nothing.
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_ScrollLeftButton.OnButtonClick += OnScrollLeftButtonClicked;
        m_ScrollRightButton.OnButtonClick += OnScrollRightButtonClicked;

        yield return new WaitForEndOfFrame();

        var todayReward = rewards.FirstOrDefault(arg => arg.m_DayNumber == currentDayNumber);
        if (todayReward != null)
        {
            // Scrolls so that today sits two entries into the view, clamped at the start: index 5
            // scrolls to 3, and index 1 scrolls to 0.
            var index = Mathf.Max(0, rewards.IndexOf(todayReward) - 2);
            m_RewardListView.ScrollToItem(index);
        }
    }

    /// <summary>
    /// The four factory methods differ only in their prefab: each clones the prefab's GameObject
    /// and returns the UIDailyRewardItem on the clone.
    /// </summary>
    private UIDailyRewardItem CreateRewardItem()
    {
        var instance = Instantiate(m_ItemPrefab.gameObject) as GameObject;

        return instance.GetComponent<UIDailyRewardItem>();
    }

    private UIDailyRewardItem CreateSpecialRewardItem()
    {
        var instance = Instantiate(m_SpecialItemPrefab.gameObject) as GameObject;

        return instance.GetComponent<UIDailyRewardItem>();
    }

    private UIDailyRewardItem CreateRewardArrowItem()
    {
        var instance = Instantiate(m_ArrowItemPrefab.gameObject) as GameObject;

        return instance.GetComponent<UIDailyRewardItem>();
    }

    private UIDailyRewardItem CreateSpecialRewardArrowItem()
    {
        var instance = Instantiate(m_SpecialArrowItemPrefab.gameObject) as GameObject;

        return instance.GetComponent<UIDailyRewardItem>();
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        // The reward is granted before Close, while the window context is still set.
        GrantReward();
        Close();
    }

    private void OnScrollLeftButtonClicked(UIBaseControl sender)
    {
        m_RewardListView.ScrollUp();
    }

    private void OnScrollRightButtonClicked(UIBaseControl sender)
    {
        m_RewardListView.ScrollDown();
    }

    private void GrantReward()
    {
        var contextData = (this.WindowContext as ContextData);
        // The guard lets the drops be emitted and the reward accepted only when the manager
        // reports the reward id as acceptable.
        if (ServerPendingRewardManager.Instance.IsRewardAccepable(contextData.m_ServerReward.Id))
        {
            var position = GameManager.Instance.MainCamera.transform.position;
            var drops = Tools.CreateDropFromPay(contextData.m_ServerReward.Pay, false, GameTransactionContextType.DailyReward, 0);

            // The drops start and end at the main camera's position.
            DropManager.Instance.EmitDrop(position, position, drops, EMIT_DROP_PART_DIVISOR);
            ServerPendingRewardManager.Instance.AcceptServerPendingReward(contextData.m_ServerReward);
        }
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonClose:
                // Only the close button is forwarded, by sending the event's string value as a
                // Unity message to its GameObject; the method returns false in every case.
                m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
                break;
        }

        return false;
    }

    public class ContextData : WindowContext
    {
        public ServerPendingRewardDailyBonus m_ServerReward;

        public override bool IsValid()
        {
            // The window context is valid only when it carries a server reward.
            return m_ServerReward != null;
        }
    }
}
