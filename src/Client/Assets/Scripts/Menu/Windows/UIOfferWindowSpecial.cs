/*
 * Displays a special offer window for a NewOffer passed as the open context. It is built by
 * separate Refresh steps: character, texts, a reward resource list with a badge, price, countdown
 * and a snow decoration. A context that is not a NewOffer makes OnOpened return before any setup
 * or subscription, and OnFocused then closes the window. Store prices come back through
 * BillingManager.RequestProducts into UpdatePriceLabels. Buying applies the offer directly, with
 * no confirmation, and closes the window on success. Server offer loading is suspended while the
 * window has focus.
 */
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using Drameren;
using UI;
using UnityEngine;

public class UIOfferWindowSpecial : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_crossButton;

    [SerializeField]
    private UIBaseButton m_buyButton;
    
    [SerializeField]
    private UIBaseButton m_buyInAppButton;

    [SerializeField]
    private UILabel m_buyButtonLabel;
    
    [SerializeField]
    private UILabel m_buyInAppButtonLabel;

    [SerializeField]
    private UIBaseImage m_buyButtonIcon;

    [SerializeField]
    private UIWindowCaption m_WindowCaption;

    [SerializeField]
    private UILabel m_Description;

    [SerializeField]
    private UIBaseImage m_ItemImage;

    [SerializeField]
    private Transform m_CharacterContainer;

    [SerializeField]
    private GameObject m_SnowDecoration;
    
    [SerializeField]
    private GameObject m_BadgeObject;
    
    [SerializeField]
    private UILabel m_BadgeLabel;

    [SerializeField]
    private GameObject m_TimerContainer;

    [SerializeField]
    private UITimer m_Timer;

    [SerializeField]
    private UIAllignedGridPlus m_resourceList;

    private NewOffer m_Offer;

    public UIBaseButton DefaultButton
    {
        get { return m_buyButton; }
    }

    protected override void OnOpened(object context)
    {
        base.OnOpened(context);

        m_Offer = context as NewOffer;
        // Returning here also skips the button subscriptions. Removing them in OnClosed is still
        // harmless, because removing a handler that was never added has no effect.
        if (m_Offer == null)
        {
            return;
        }

        RefreshCharacter();
        RefreshText();
        RefreshRewards();
        RefreshPrice();
        RefreshTimer();
        RefreshDecorations();
        
        // Attached after all Refresh steps and detached in OnClosed.
        m_crossButton.OnButtonClick += OnCloseButtonClick;
        m_buyButton.OnButtonClick += OnBuyButtonClick;
        m_buyInAppButton.OnButtonClick += OnBuyButtonClick;
    }

    private void RefreshCharacter()
    {
        CharacterUtility.CreateCharacterFull(m_CharacterContainer, m_Offer.CharacterItemid);
    }

    private void RefreshText()
    {
        m_WindowCaption.SetText(LocMan.GetStr(m_Offer.NameKey));
        m_Description.text = LocMan.GetStr(m_Offer.DescKey);

        m_buyButtonLabel.text = LocMan.GetStr("buy_button");
        m_buyInAppButtonLabel.text = LocMan.GetStr("buy_button");
    }

    /// <summary>
    /// Rebuilds the reward list from scratch each time, destroying any existing children. When the
    /// first reward is a crate, the image and list come from the crate's id and its contents.
    /// Otherwise the image uses ShieldIconItemId and the list uses the offer's own rewards. Rewards
    /// with an amount of zero or less get no slot, and the badge shows only for a non-empty
    /// TagText.
    /// </summary>
    private void RefreshRewards()
    {
        // Unity's bool conversion treats a missing or destroyed object as false, so a window
        // without a reward list skips this step.
        if (m_resourceList)
        {
            m_resourceList.transform.DestroyAllChildren();
            
            ItemPrice itemPrice = m_Offer.RewardItems.FirstOrDefault();
            if (itemPrice != null)
            {
                BaseItem item = PrefabData<ItemManager>.Instance.GetItem(itemPrice.m_ItemId);
                if (item != null)
                {
                    int itemId;
                    List<ItemPrice> itemPriceList;

                    CrateItem crateItem = item as CrateItem;
                    if (crateItem != null)
                    {
                        itemId = crateItem.m_itemId;
                        itemPriceList = crateItem.m_rewardItems;
                    }
                    else
                    {
                        itemId = m_Offer.ShieldIconItemId;
                        itemPriceList = m_Offer.RewardItems;
                    }

                    m_ItemImage.TextureId = itemId;

                    if (itemPriceList != null)
                    {
                        foreach (ItemPrice reward in itemPriceList)
                        {
                            if (reward.m_Amount > 0)
                            {
                                UIResourceItem slotIndividualResource = m_resourceList.gameObject.CreateResourceItem("ResourceItem");
                                slotIndividualResource.EnableLack = false;
                                slotIndividualResource.Init(reward.m_ItemId, reward.m_Amount, true);
                            }
                        }

                        m_resourceList.Reposition();
                    }
                }
            }
        }

        if (m_BadgeObject)
        {
            m_BadgeObject.SetActive(!string.IsNullOrEmpty(m_Offer.TagText));
        }
        
        if (m_BadgeLabel)
        {
            m_BadgeLabel.text = m_Offer.TagText;
        }
    }

    /// <summary>
    /// In-app offers show the store button and wait for UpdatePriceLabels. Otherwise gold takes
    /// precedence over silver. When both are zero, the plain buy label from RefreshText remains.
    /// </summary>
    private void RefreshPrice()
    {
        if (!string.IsNullOrEmpty(m_Offer.InAppPriceProductId))
        {
            m_buyButton.gameObject.SetActive(false);
            m_buyInAppButton.gameObject.SetActive(true);

            List<string> products = new List<string>();
            
            if (!string.IsNullOrEmpty(m_Offer.InAppPriceProductId))
            {
                products.Add(m_Offer.InAppPriceProductId); 
            }
                    
            if (!string.IsNullOrEmpty(m_Offer.InAppPriceProductIdParent))
            {
                products.Add(m_Offer.InAppPriceProductIdParent); 
            }
                    
            if (products.Count > 0)
            {
                BillingManager.Instance.RequestProducts(products, UpdatePriceLabels);
            }
        }
        else
        {
            m_buyButton.gameObject.SetActive(true);
            m_buyInAppButton.gameObject.SetActive(false);

            // Any non-zero gold value, including a negative one, selects the gold label.
            if (m_Offer.InGamePriceGold != 0)
            {
                m_buyButtonIcon.TextureId = 900003;
                m_buyButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", m_Offer.InGamePriceGold);
            }
            else if (m_Offer.InGamePriceSilver != 0)
            {
                m_buyButtonIcon.TextureId = 900004;
                m_buyButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", m_Offer.InGamePriceSilver);
            }
        }
    }

    /// <summary>
    /// Timed offers start from the remaining time, and all others show zero. Update keeps the
    /// countdown running afterwards.
    /// </summary>
    private void RefreshTimer()
    {
        if (m_Offer.RemainTime > 0)
        {
            m_Timer.UpdateTime(m_Offer.GetRemainingTime());
        }
        else
        {
            m_Timer.UpdateTime(0);
        }
    }
    
    private void RefreshDecorations()
    {
        if (m_SnowDecoration)
        {
            // Shown only for the offer whose Id equals NewOffer.CHRISTMAS_OFFER_ID.
            m_SnowDecoration.SetActive(m_Offer != null && m_Offer.Id == NewOffer.CHRISTMAS_OFFER_ID);
        }
    }

    /// <summary>
    /// Besides suspending server loading, closes the window when OnOpened found no offer.
    /// </summary>
    protected override void OnFocused()
    {
        base.OnFocused();
        NewOfferManager.Instance.DoNotLoadOffersFormServer = true;
        
        if (m_Offer == null)
        {
            Close();
        }
    }

    /// <summary>
    /// Updates only the in-app button label with the product's formatted price. The parent product
    /// is requested but not read here.
    /// </summary>
    private void UpdatePriceLabels(List<BillingProduct> products)
    {
        BillingProduct product = !string.IsNullOrEmpty(m_Offer.InAppPriceProductId)
            ? products.FirstOrDefault(arg => arg.Id == m_Offer.InAppPriceProductId)
            : null;

        if (product != null)
        {
            m_buyInAppButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", product.FormattedPrice);
        }
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        m_crossButton.OnButtonClick -= OnCloseButtonClick;
        m_buyButton.OnButtonClick -= OnBuyButtonClick;
        m_buyInAppButton.OnButtonClick -= OnBuyButtonClick;
        
        NewOfferManager.Instance.DoNotLoadOffersFormServer = false;
    }
    
    private void Update()
    {
        if (m_Offer.RemainTime > 0)
        {
            m_Timer.UpdateTime(m_Offer.GetRemainingTime());
        }
    }
    
    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }

    /// <summary>
    /// Applies the offer with no purchase confirmation and closes only when ApplyOffer succeeds.
    /// </summary>
    private void OnBuyButtonClick(UIBaseControl obj)
    {
        if (NewOfferManager.Instance.ApplyOffer(m_Offer.Id))
        {
            Close();
        }
    }

    /// <summary>
    /// Test hook: relays the close-button event name to the cross button as a Unity message, and
    /// returns false in every case.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonClose)
        {
            m_crossButton.SendMessage(eventIdentifier.GetStringValue());
        }

        return false;
    }
}
