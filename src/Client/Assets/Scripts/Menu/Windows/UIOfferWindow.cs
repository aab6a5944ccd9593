/*
 * Displays a purchase window for a NewOffer passed as the open context, showing the character,
 * caption, description, a timer or stock counter, and a price. OnOpened picks one of three
 * layouts: a reward item sold in-app, a reward item sold for gold or silver, or, when there are no
 * reward items, a bank service bundle in the in-app-only view. Store prices arrive later:
 * BillingManager.RequestProducts calls back into UpdatePriceLabels, which rewrites the labels. A
 * buy click may first go through a purchase confirmation window, and the window closes when the
 * offer applies. Server offer loading is suspended while the window has focus.
 */
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using UI;
using UnityEngine;

public class UIOfferWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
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
    private UILabel m_Amount;

    [SerializeField]
    private UIResourceItem m_SingleResourceItem;

    [SerializeField]
    private UIResourceItem m_OldResourceItem;

    [SerializeField]
    private UIResourceItem m_NewResourceItem;

    [SerializeField]
    private Transform m_CharacterContainer;

    [SerializeField]
    private UILabel m_InAppLabelWithGold;

    [SerializeField]
    private UILabel m_InAppLabelWithoutGold;

    [SerializeField]
    private GameObject m_TimerContainer;

    [SerializeField]
    private GameObject m_AmountContainer;

    [SerializeField]
    private UILabel m_AmountLabel;

    [SerializeField]
    private UITimer m_Timer;

    [SerializeField]
    private GameObject m_ItemOfferView;

    [SerializeField]
    private GameObject m_InappOnlyRoot;

    [SerializeField]
    private UIResourceItem m_InappOnlyGoldResourceItem;

    [SerializeField]
    private UIResourceItem m_InappOnlySilverResourceItem;

    [SerializeField]
    private UILabel m_InappOnlyBuyLabel;

    /// <summary>
    /// Set from the open context, then read by every handler, by Update and by the price callback.
    /// </summary>
    private NewOffer m_Offer;
    /// <summary>
    /// The in-app label (with or without gold) that OnOpened activated, so UpdatePriceLabels writes
    /// to the visible one. It is not assigned in the currency or bank service layouts.
    /// </summary>
    private UILabel m_InAppLabel;
    /// <summary>
    /// Decides whether a buy click asks for confirmation first. It is set true when a gold price is
    /// shown and false for an in-app item with no gold price. It is left unassigned in the silver
    /// and bank service branches.
    /// </summary>
    private bool m_ShowPurchaseConfirmation;

    public UIBaseButton DefaultButton
    {
        get { return m_buyButton; }
    }

    protected override void OnOpened(object context)
    {
        base.OnOpened(context);

        m_Offer = context as NewOffer;
        m_InappOnlyBuyLabel.gameObject.SetActive(false);

        // Subscribed on every opening and removed in OnClosed, so each open/close pair leaves one
        // subscription. Both buy buttons share OnBuyButtonClick.
        m_crossButton.OnButtonClick += OnCloseButtonClick;
        m_buyButton.OnButtonClick += OnBuyButtonClick;
        m_buyInAppButton.OnButtonClick += OnBuyButtonClick;

        CharacterUtility.CreateCharacterFull(m_CharacterContainer, m_Offer.CharacterItemid);

        m_WindowCaption.SetText(LocMan.GetStr(m_Offer.NameKey));
        m_Description.text = LocMan.GetStr(m_Offer.DescKey);

        m_buyButtonLabel.text = LocMan.GetStr("buy_button");
        m_buyInAppButtonLabel.text = LocMan.GetStr("buy_button");
        
        // Timed offers show the countdown. Otherwise a positive OriginalAmount shows stock, for
        // example "3/10" when RemainingAmount is 3. An offer with neither shows nothing.
        if (m_Offer.RemainTime > 0)
        {
            m_TimerContainer.SetActive(true);
            m_AmountContainer.SetActive(false);
            m_Timer.UpdateTime(m_Offer.GetRemainingTime());
        }
        else
        {
            if (m_Offer.OriginalAmount > 0)
            {
                m_TimerContainer.SetActive(false);
                m_AmountContainer.SetActive(true);
                m_AmountLabel.text = string.Format("{0}/{1}", m_Offer.RemainingAmount, m_Offer.OriginalAmount);
            }
            else
            {
                m_TimerContainer.SetActive(false);
                m_AmountContainer.SetActive(false);
            }
        }

        // Only the first reward item drives the image, the amount and the price. With no reward
        // items the bank service layout below is used.
        ItemPrice itemPrice = m_Offer.RewardItems.FirstOrDefault();
        if (itemPrice != null)
        {
            BaseItem item = PrefabData<ItemManager>.Instance.GetItem(itemPrice.m_ItemId);
            if (item != null)
            {
                
                m_ItemImage.TextureId = item.m_itemId;

                // For an amount of 5 the suffix "x5" is shown, and it is also formatted into the
                // description with the item name, replacing the plain text set above.
                if (itemPrice.m_Amount > 1)
                {
                    var amountString = "x" + itemPrice.m_Amount;

                    m_Description.text = LocMan.GetStrFormat(m_Offer.DescKey, LocMan.GetStr(item.m_itemNameKey), amountString);
                    m_Amount.text = amountString;
                }
                else
                {
                    m_Amount.text = string.Empty;
                }
                
                // A store product id means the item is sold for real money, so the currency button
                // is swapped for the in-app button.
                if (!string.IsNullOrEmpty(m_Offer.InAppPriceProductId))
                {
                    m_buyButton.gameObject.SetActive(false);
                    m_buyInAppButton.gameObject.SetActive(true);

                    // If the item also has a gold price, it is shown as the old price next to the
                    // gold variant of the in-app label, and confirmation is enabled. Otherwise
                    // only the plain in-app label shows, with no confirmation.
                    if (item.m_priceReal > 0)
                    {
                        m_OldResourceItem.gameObject.SetActive(true);
                        m_OldResourceItem.Init(UIResourceItem.GOLD, item.m_priceReal, true);
                        m_SingleResourceItem.gameObject.SetActive(false);
                        m_NewResourceItem.gameObject.SetActive(false);
                        m_InAppLabelWithGold.gameObject.SetActive(true);
                        m_InAppLabelWithoutGold.gameObject.SetActive(false);

                        m_InAppLabel = m_InAppLabelWithGold;
                        m_ShowPurchaseConfirmation = true;
                    }
                    else
                    {
                        m_SingleResourceItem.gameObject.SetActive(false);
                        m_OldResourceItem.gameObject.SetActive(false);
                        m_NewResourceItem.gameObject.SetActive(false);
                        m_InAppLabelWithGold.gameObject.SetActive(false);
                        m_InAppLabelWithoutGold.gameObject.SetActive(true);
                        
                        m_InAppLabel = m_InAppLabelWithoutGold;
                        m_ShowPurchaseConfirmation = false;
                    }

                    // The label shows a blank price until UpdatePriceLabels writes the store
                    // price.
                    m_InAppLabel.text = LocMan.GetStrFormat("buy_gold_window_simple_inapp_train", " ");
                    
                    // The product and its optional parent are requested together so the callback
                    // can show both prices.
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
                    m_InAppLabelWithGold.gameObject.SetActive(false);
                    m_InAppLabelWithoutGold.gameObject.SetActive(false);

                    // Gold takes precedence over silver. If neither price is positive, the buy
                    // button keeps its plain label and no price item is initialized.
                    if (m_Offer.InGamePriceGold > 0)
                    {
                        // When the item's regular price exceeds the offer price, for example 100
                        // against 60, both are shown as old and new prices. Otherwise only the
                        // offer price is shown.
                        if (item.m_priceReal > m_Offer.InGamePriceGold)
                        {
                            m_SingleResourceItem.gameObject.SetActive(false);
                            m_OldResourceItem.gameObject.SetActive(true);
                            m_NewResourceItem.gameObject.SetActive(true);
                            m_ShowPurchaseConfirmation = true;
                            m_OldResourceItem.Init(UIResourceItem.GOLD, item.m_priceReal, true);
                            m_NewResourceItem.Init(UIResourceItem.GOLD, m_Offer.InGamePriceGold, true);
                        }
                        else
                        {
                            m_SingleResourceItem.gameObject.SetActive(true);
                            m_OldResourceItem.gameObject.SetActive(false);
                            m_NewResourceItem.gameObject.SetActive(false);
                            m_ShowPurchaseConfirmation = true;
                            m_SingleResourceItem.Init(UIResourceItem.GOLD, m_Offer.InGamePriceGold, true);
                        }

                        m_buyButtonIcon.TextureId = 900003;
                        m_buyButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", m_Offer.InGamePriceGold);
                    }
                    else if (m_Offer.InGamePriceSilver > 0)
                    {
                        if (item.m_priceGame > m_Offer.InGamePriceSilver)
                        {
                            m_SingleResourceItem.gameObject.SetActive(false);
                            m_OldResourceItem.gameObject.SetActive(true);
                            m_NewResourceItem.gameObject.SetActive(true);
                            m_OldResourceItem.Init(UIResourceItem.SILVER, item.m_priceGame, true);
                            m_NewResourceItem.Init(UIResourceItem.SILVER, m_Offer.InGamePriceSilver, true);
                        }
                        else
                        {
                            m_SingleResourceItem.gameObject.SetActive(true);
                            m_OldResourceItem.gameObject.SetActive(false);
                            m_NewResourceItem.gameObject.SetActive(false);
                            m_SingleResourceItem.Init(UIResourceItem.SILVER, m_Offer.InGamePriceSilver, true);
                        }

                        m_buyButtonIcon.TextureId = 900004;
                        m_buyButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", m_Offer.InGamePriceSilver);

                    }
                }
            }
        }
        else
        {
            // With no reward item the offer is a bank service. If either amount is positive, its
            // gold (money_real) and silver (money_game) amounts fill the in-app-only view, and the
            // store price is requested as above.
            BankService service = BankManager.Instance.GetService(m_Offer.BankServiceId);
            if (service.money_game > 0 || service.money_real > 0)
            {
                m_ItemOfferView.SetActive(false);
                m_InappOnlyRoot.SetActive(true);
                
                m_InappOnlyGoldResourceItem.Init(UIResourceItem.GOLD, service.money_real, true);
                m_InappOnlyGoldResourceItem.EnableLack = false;
                m_InappOnlyGoldResourceItem.gameObject.SetActive(true);
                
                m_InappOnlySilverResourceItem.Init(UIResourceItem.SILVER, service.money_game, true);
                m_InappOnlySilverResourceItem.EnableLack = false;
                m_InappOnlySilverResourceItem.gameObject.SetActive(true);
                
                // This overrides the timer choice made earlier, so even a timed offer shows no
                // countdown in this view.
                m_TimerContainer.SetActive(false);
                
                m_InappOnlyBuyLabel.text = string.Empty;
            }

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
    }

    protected override void OnFocused()
    {
        base.OnFocused();
        // OnClosed lifts this flag again.
        NewOfferManager.Instance.DoNotLoadOffersFormServer = true;
    }

    /// <summary>
    /// Callback for RequestProducts. It finds the offer's product and parent product by id,
    /// skipping null entries, and writes formatted store prices into the labels that exist. With a
    /// parent, the in-app label shows both prices, parent first. If the product itself is missing,
    /// nothing changes, even when the parent was found.
    /// </summary>
    private void UpdatePriceLabels(List<BillingProduct> products)
    {
        if (m_Offer == null)
        {
            return;
        }

        if (products == null)
        {
            return;
        }

        BillingProduct product = !string.IsNullOrEmpty(m_Offer.InAppPriceProductId)
            ? products.FirstOrDefault(arg => arg != null && arg.Id == m_Offer.InAppPriceProductId)
            : null;

        BillingProduct productParent = !string.IsNullOrEmpty(m_Offer.InAppPriceProductIdParent)
            ? products.FirstOrDefault(arg => arg != null && arg.Id == m_Offer.InAppPriceProductIdParent)
            : null;

        if (product != null)
        {
            if (m_buyInAppButtonLabel != null)
            {
                m_buyInAppButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", product.FormattedPrice);
            }

            if (m_InappOnlyBuyLabel != null)
            {
                m_InappOnlyBuyLabel.text = LocMan.GetStrFormat("bank_store_buy_button", product.FormattedPrice);
            }

            if (m_InAppLabel != null)
            {
                if (productParent != null)
                {
                    m_InAppLabel.text = LocMan.GetStrFormat("buy_gold_window_inapp_train", productParent.FormattedPrice, product.FormattedPrice);
                }
                else
                {
                    m_InAppLabel.text = LocMan.GetStrFormat("buy_gold_window_simple_inapp_train", product.FormattedPrice);
                }
            }
        }
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        // Mirrors the subscriptions in OnOpened so a reopened window does not run the handlers
        // twice.
        m_crossButton.OnButtonClick -= OnCloseButtonClick;
        m_buyButton.OnButtonClick -= OnBuyButtonClick;
        m_buyInAppButton.OnButtonClick -= OnBuyButtonClick;
        
        NewOfferManager.Instance.DoNotLoadOffersFormServer = false;
    }

    /// <summary>
    /// Every frame, refreshes the countdown while time remains. Once RemainTime reaches zero, the
    /// timer keeps its last value.
    /// </summary>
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

    private void OnBuyButtonClick(UIBaseControl obj)
    {
        // Confirmation appears only when it is globally enabled, not locked, and requested by this
        // offer's layout. Confirming runs the same OnBuy.
        if (!GUIManager.Instance.PurchaseConfirmLocked && GUIManager.Instance.PurchaseConfirmEnabled && m_ShowPurchaseConfirmation)
        {
            UiUtility.ShowPurchaseConfirmWindow(() =>
            {
                OnBuy();
            });
        }
        else
        {
            OnBuy();
        }
    }

    /// <summary>
    /// The window closes only when NewOfferManager reports that the offer was applied, so a failed
    /// purchase leaves it open.
    /// </summary>
    private void OnBuy()
    {
        if (NewOfferManager.Instance.ApplyOffer(m_Offer.Id))
        {
            Close();
        }
    }

    /// <summary>
    /// Test hook: for the close-button id, sends the event's string value to the cross button as a
    /// Unity message. Other ids are ignored, and the result is false in every case.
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
