/*
 * A window that shows an item with a caption, a message, an optional reward list and one action
 * button, all taken from a ContextData passed on open. The action delegate decides whether the
 * window closes. CallEvent lets test scripts press the action button by event name.
 */
using System;
using LorvoRiaUtils.Enumerations;
using Drameren;
using UnityEngine;

public class UIItemActionWindow : UIBaseWindow, ITestScriptEntity
{
    #region SERIALIZED FIELDS

    public GameObject m_GroupReward;
    public UILabel m_LabelWindowCaption;
    public UILabel m_LabelWindowMessage;
    public UILabel m_LabelItemName;
    public UILabel m_LabelRewardMessage;
    public UILabel m_LabelActionButton;
    public UIBaseButton m_ButtonClose;
    public UIBaseButton m_ButtonAction;
    public UIBaseImage m_ImageItem;
    public UIAllignedGridPlus m_GridReward;

    #endregion


    #region Data

    private ContextData m_ContextData;

    #endregion


    #region Implementation

    /// <summary>
    /// The context object must be a non-null ContextData with m_Item set, since its fields are read
    /// without checks.
    /// </summary>
    protected override void OnOpened(object contextObject)
    {
        m_ContextData = contextObject as ContextData;

        m_ImageItem.TextureId = m_ContextData.m_Item.m_itemId;
        m_LabelWindowCaption.text = m_ContextData.m_WindowCaptionText;
        m_LabelWindowMessage.text = m_ContextData.m_WindowMessageText;
        m_LabelItemName.text = LocMan.GetStr(m_ContextData.m_Item.m_itemNameKey);
        m_LabelActionButton.text = m_ContextData.m_ActionButtonText;
        m_LabelRewardMessage.text = m_ContextData.m_RewardMessageText;

        if (m_ContextData.m_Reward.IsEmpty())
        {
            m_GroupReward.SetActive(false);
        }
        else
        {
            m_GroupReward.SetActive(true);
            RefreshReward(m_ContextData.m_Reward);
        }

        m_ButtonClose.OnButtonClick += OnCloseButtonClick;
        m_ButtonAction.OnButtonClick += OnActionButtonClick;
    }

    #region Reward

    /// <summary>
    /// Rebuilds the reward grid from scratch: gold for real money, silver for game money, then each
    /// item entry whose id and amount are both positive. For example, real money 5 and items (10,
    /// 2) and (0, 3) produce a gold entry of 5 and one entry of item 10 with amount 2.
    /// </summary>
    private void RefreshReward(Pay reward)
    {
        Tools.DestroyAllChildren(m_GridReward.transform);

        if (reward.m_RealMoney > 0)
        {
            CreateRewardItem(UIResourceItem.GOLD, reward.m_RealMoney);
        }

        if (reward.m_GameMoney > 0)
        {
            CreateRewardItem(UIResourceItem.SILVER, reward.m_GameMoney);
        }

        if (reward.m_Items != null)
        {
            foreach (ItemPrice itemPrice in reward.m_Items)
            {
                if (itemPrice != null && itemPrice.m_ItemId > 0 && itemPrice.m_Amount > 0)
                {
                    CreateRewardItem(itemPrice.m_ItemId, itemPrice.m_Amount);
                }
            }
        }

        m_GridReward.repositionNow = true;
    }

    /// <summary>
    /// The lack and price displays are turned off so each entry shows only the reward's icon and
    /// amount.
    /// </summary>
    private UIResourceItem CreateRewardItem(int itemId, int amount)
    {
        UIResourceItem item = Tools.CreateResourceItem(m_GridReward.gameObject, "ResourceItem");
        item.EnableLack = false;
        item.EnableLackWithPrice = false;
        item.EnablePrice = false;
        item.Init(itemId, amount, true);

        return item;
    }

    #endregion

    #region Events

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }

    /// <summary>
    /// The window closes only when the action returns true, so a failing action keeps it open for
    /// another try.
    /// </summary>
    private void OnActionButtonClick(UIBaseControl obj)
    {
        if (m_ContextData != null)
        {
            if (m_ContextData.m_Action != null)
            {
                if (m_ContextData.m_Action())
                {
                    Close();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Test hook: only the sell component id is handled, by sending the event's string name to the
    /// action button; the return value tells the caller whether the event was consumed.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonSell)
        {
            m_ButtonAction.SendMessage(eventIdentifier.GetStringValue());

            return true;
        }

        return false;
    }

    #endregion


    #region Class

    public class ContextData
    {
        public BaseItem m_Item;
        public Pay m_Reward;
        public string m_WindowCaptionText;
        public string m_WindowMessageText;
        public string m_RewardMessageText;
        public string m_ActionButtonText;
        /// <summary>
        /// Run by the action button; returning true closes the window.
        /// </summary>
        public Func<bool> m_Action;
    }

    #endregion
}
