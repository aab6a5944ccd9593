/*
 * Shows the result of a won location: the opponent character, the victory message, both scores and
 * one reward panel per non-empty reward. OnOpened takes a LocationCompletedWindowContext directly
 * or parses one from an AssuredWindowContext string, and closes at once if neither yields one.
 * While the window is open, FacebookManager's change event keeps the accept label in step with the
 * sharing flags. Both buttons report an assured view before closing, and accept also shares a
 * story when player sharing is on. OnClosed returns to the default location if the completed
 * location is still loaded.
 */
using System.Collections.Generic;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

public class UILocationVictoryWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField]
    private Transform m_CharacterContainer;
    [SerializeField]
    private UILabel m_MessageLabel;
    [SerializeField]
    private UILabel m_AcceptButtonLabel;
    [SerializeField]
    private UIGridPlus m_RewardGrid;
    [SerializeField]
    private UIDraggablePanel m_RewardDraggablePanel;
    [SerializeField]
    private UIBaseButton m_ScrollLeftButton;
    [SerializeField]
    private UIBaseButton m_ScrollRightButton;
    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private UIBaseButton m_AcceptButton;
    [SerializeField]
    private UILabel m_PlayerScoreLabel;
    [SerializeField]
    private UILabel m_OpponentScoreLabel;
    [SerializeField]
    private UILabel m_OpponentNameLabel;

    /// <summary>
    /// Result data for the window. It is null when the context could not be read, and the window
    /// then closes.
    /// </summary>
    private LocationCompletedWindowContext m_Context;

    /// <summary>
    /// Each panel made by CreateRewardPanel is appended here.
    /// </summary>
    private List<UIQuestRewardPanel> m_RewardPanels = new List<UIQuestRewardPanel>();

    private void CreateCharacter(int characterItemId)
    {
        // Clears any earlier character before building the new one under the container.
        Drameren.Tools.DestroyAllChildren(m_CharacterContainer);
        CharacterUtility.CreateCharacterFull(m_CharacterContainer, characterItemId);
    }

    private void OnSharingChange(bool obj)
    {
        RefreshAcceptButtonLabel();
    }

    protected override void OnOpened(object baseContext) 
    {
        base.OnOpened(baseContext);
        // Two context shapes are accepted: a ready LocationCompletedWindowContext, or an
        // AssuredWindowContext whose m_ContextString is parsed into one.
        if (baseContext is LocationCompletedWindowContext)
        {
            m_Context = baseContext as LocationCompletedWindowContext;
        }
        else if (baseContext is AssuredWindowContext)
        {
            string contextString = (baseContext as AssuredWindowContext).m_ContextString;
            LocationCompletedWindowContext.TryParseContextString(contextString, out m_Context);
        }
        
        // Covers both an unknown context type and a failed parse. No handlers have been hooked yet
        // at this point.
        if (m_Context == null) 
        {
            Close();
            return;  
        }

        // Subscribed only after the context check, matching the unsubscribe in OnClosed.
        FacebookManager.Instance.PlayerSharingEnabledChangeEvent += OnSharingChange;

        var location = LocationManager.Instance.FindLocation(m_Context.m_LocationItemId);
        CreateCharacter(location.Item.m_CharacterItemId);
        m_MessageLabel.text = LocMan.GetStr(location.Item.m_VictoryMessageKey);
        RefreshAcceptButtonLabel();

        m_ScrollLeftButton.OnButtonClick += OnScrollLeftButtonClicked;
        m_ScrollRightButton.OnButtonClick += OnScrollRightButtonClicked;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_AcceptButton.OnButtonClick += OnAcceptButtonClicked;

        // The opponent is the location's character item. The name label is set only if that item
        // is a CharacterItem.
        CharacterItem opponent = ItemManager.Instance.GetItem(location.Item.m_CharacterItemId) as CharacterItem;
        if (opponent != null)
        {
            m_OpponentNameLabel.text = LocMan.GetStr(opponent.m_itemNameKey);
        }

        // The "faster" condition shows amount / target for each side, and the "greater" condition
        // shows raw amounts. Any other condition leaves the labels untouched. Example: player 80,
        // opponent 60, target 100 give "80 / 100" and "60 / 100".
        if (location.VictoryCondition is LocationVictoryConditionResourceAmountFaster)
        {
            m_PlayerScoreLabel.text = string.Format("{0} / {1}", m_Context.m_VictoryConditionInfo.m_PlayerResourceAmount, m_Context.m_VictoryConditionInfo.m_TargetResourceAmount);
            m_OpponentScoreLabel.text = string.Format("{0} / {1}", m_Context.m_VictoryConditionInfo.m_OpponentResourceAmount, m_Context.m_VictoryConditionInfo.m_TargetResourceAmount);
        }
        else if (location.VictoryCondition is LocationVictoryConditionResourceAmountGreater)
        {                                                                         
            m_PlayerScoreLabel.text = m_Context.m_VictoryConditionInfo.m_PlayerResourceAmount.ToString();
            m_OpponentScoreLabel.text = m_Context.m_VictoryConditionInfo.m_OpponentResourceAmount.ToString();
        }
        
        if (m_Context.m_Reward.m_GameMoney > 0)
        {
            var panel = CreateRewardPanel();
            // Each reward kind gets a fixed panel name from 01 to 05. All item panels share 04 and
            // all reputation panels share 05.
            panel.name = "01";
            panel.Display(900004, m_Context.m_Reward.m_GameMoney);
        }

        if (m_Context.m_Reward.m_RealMoney > 0)
        {
            var panel = CreateRewardPanel();
            panel.name = "02";
            panel.Display(900003, m_Context.m_Reward.m_RealMoney);
        }

        if (m_Context.m_Reward.m_Experience > 0)
        {
            var panel = CreateRewardPanel();
            panel.name = "03";
            panel.Display(900005, m_Context.m_Reward.m_Experience);            
        }

        if (m_Context.m_Reward.m_Items != null)
        {
            foreach (ItemPrice itemPrice in m_Context.m_Reward.m_Items)
            {
                // Item rewards with an amount of zero or less are skipped, whereas every
                // reputation entry below gets a panel.
                if (itemPrice.m_Amount > 0)
                {
                    var panel = CreateRewardPanel();
                    panel.name = "04";
                    panel.Display(itemPrice.m_ItemId, itemPrice.m_Amount);
                }
            }
        }

        if (m_Context.m_Reward.m_CityReputations != null)
        {
            foreach (CityReputation cityReputation in m_Context.m_Reward.m_CityReputations)
            {
                var panel = CreateRewardPanel();
                panel.name = "05";
                // Only the reputation amount is passed to the panel, together with a fixed icon
                // id.
                panel.Display(900014, cityReputation.Amount);
            }
        }
    }

    private void RefreshAcceptButtonLabel()
    {  
        // The share label appears only when both app and player sharing are enabled; otherwise the
        // plain accept label is used.
        if (FacebookManager.Instance.AppSharingEnabled && FacebookManager.Instance.PlayerSharingEnabled)
        {
            m_AcceptButtonLabel.text = LocMan.GetStr("share_label");
        }
        else
        {
            m_AcceptButtonLabel.text = LocMan.GetStr("level_up_window_accept");
        }
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        FacebookManager.Instance.PlayerSharingEnabledChangeEvent -= OnSharingChange;
        // Leaves the location only if it is still the one this result is for and is not already
        // the default location.
        if (m_Context != null && GameManager.LocationItemId == m_Context.m_LocationItemId && GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
        {
            GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
        }
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        ReportAssuredWindowView();
        Close();
    }

    private void OnAcceptButtonClicked(UIBaseControl sender)
    {
        ReportAssuredWindowView();

        // Sharing checks only PlayerSharingEnabled, while the label also requires
        // AppSharingEnabled.
        if (FacebookManager.Instance.PlayerSharingEnabled)
        {
            var graphStory = FacebookGraphStoryBuilder.BuildLocationVictory(m_Context.m_LocationItemId);
            FacebookManager.Instance.ShareGraphStory(graphStory, false);            
        }

        Close();
    }

    private void ReportAssuredWindowView()
    {
        // Only windows opened from an assured request report a view, using the request id from the
        // current WindowContext.
        if (WindowContext is AssuredWindowContext)
        {
            var requestId = (WindowContext as AssuredWindowContext).m_AssuredWindowRequestId;
            WindowsManager.Instance.ReportAssuredWindowView(requestId);
        }
    }

    private void OnScrollLeftButtonClicked(UIBaseControl sender)
    {
        // Each click scrolls the reward strip by 1.5 in its direction.
        m_RewardDraggablePanel.Scroll(-1.5f);
    }

    private void OnScrollRightButtonClicked(UIBaseControl sender)
    {
        m_RewardDraggablePanel.Scroll(1.5f);
    }

    private UIQuestRewardPanel CreateRewardPanel()
    {
        // Each panel is a new instance of the reward prefab, placed under the grid with unit scale
        // and zero position.
        GameObject rewardItemPrefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/QuestRewardItem") as GameObject;
        GameObject rewardItem = Object.Instantiate(rewardItemPrefab) as GameObject;
        rewardItem.transform.parent = m_RewardGrid.transform;
        rewardItem.transform.localScale = Vector3.one;
        rewardItem.transform.localPosition = Vector3.zero;
        UIQuestRewardPanel rewardPanel = rewardItem.GetComponent<UIQuestRewardPanel>();
        m_RewardPanels.Add(rewardPanel);
        return rewardPanel;
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        // Only ButtonClose is handled for test scripts: the event name is sent as a message to the
        // close button.
        if (componentIdentifier == ComponentId.ButtonClose)
        {
            m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        return false;
    }
}
