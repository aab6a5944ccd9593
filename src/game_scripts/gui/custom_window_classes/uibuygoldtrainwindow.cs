/*
 * Shows a purchase window for a single item, opened with a CrateItem, a plain BaseItem or a
 * NewOffer as context. OnOpened sets the displayed item (ItemData) and the item to buy
 * (PurchaseItemData), then creates the matching bottom-panel prefab and subscribes to its buy
 * event. It then fills the picture, name, background, description labels and rating icons for the
 * displayed item. Buying either applies the offer through NewOfferManager, or checks, withdraws
 * and deposits the item directly. While focused, the window stops offers loading from the server,
 * and closing allows it again.
 */
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

#region usings
#endregion

public class UIBuyGoldTrainWindow : UIBaseWindow
{
    /// <summary>
    /// These item ids pick special text in FillDescription; the Hurricane id also switches the
    /// background and rating styling to the gold variant.
    /// </summary>
    private const int     HARDWICK_TRAIN_ID   = 3094;

    private const int HURRICANE_TRAIN_ID = 3095;

    private const int SKYWHALE_AIRSHIP_ID = 746;
    #region serialized members
    [SerializeField] private UIBaseButton m_closeButton                   = null;
	[SerializeField] private UIBaseButton m_backButton                   = null;
    [SerializeField] private UIRatingGold m_raiting                       = null;
    [SerializeField] private UIRatingGold m_strong                        = null;
    [SerializeField] private UIRatingGold m_vagon                       = null;
    [SerializeField] private UITexturePlus m_texture                      = null;
    [SerializeField] private UILabel      m_windowLabel                   = null;
    [SerializeField] private UILabel      m_SpeedLabel                    = null;
    [SerializeField] private UILabel      m_WagonLabel                    = null;
    [SerializeField] private UILabel      m_ReliabilityLabel              = null;
    [SerializeField] private UILabel      m_DescriptionLabel              = null;
    [SerializeField] private GameObject   m_Sticker                       = null;
    [SerializeField] private GameObject   m_InGameBottomPanelPrefab       = null;
    [SerializeField] private GameObject   m_OfferInGameBottomPanelPrefab  = null;
    [SerializeField] private GameObject   m_OfferInAppBottomPanelPrefab   = null;
    [SerializeField] private GameObject   m_OfferWithAdditionalRewardsBottomPanelPrefab = null;
    [SerializeField] private GameObject   m_CrateBottomPanelPrefab        = null;

    [SerializeField] private UISprite m_TrainBack = null;
    [SerializeField] private UITexturePlus m_GoldTrainBack = null;
    [SerializeField] private UISprite m_TrainBackBorder = null;
    [SerializeField] private UISprite m_TrainRaitingBack = null;

    #endregion

    #region non-serialized members

    /// <summary>
    /// Text colour for the three info labels on the regular background; INFO_TEXT_COLOR_GOLD
    /// replaces it on the gold background.
    /// </summary>
    private readonly Color INFO_TEXT_COLOR = new Color(0.23921569f, 0.17647059f, 0.050980393f, 1);
    private readonly Color INFO_TEXT_COLOR_GOLD = Color.white;

    /// <summary>
    /// Set only when the window is opened with a NewOffer; OnBuyButtonClicked uses its presence to
    /// choose between applying the offer and buying PurchaseItemData.
    /// </summary>
    private NewOffer                                     m_Offer             = null;
    private UILabel                                      m_InAppLabel        = null;
    /// <summary>
    /// The bottom panel instantiated in OnOpened; OnBuy reads its buy button position as the start
    /// of the fly animation.
    /// </summary>
    private UIGoldTrainWindowBottomPanel                 m_BottomPanel       = null;
    #endregion

    #region properties

    /// <summary>
    /// The item whose picture, texts and ratings are shown; for a crate this is the transport
    /// inside it if it holds one.
    /// </summary>
    public BaseItem ItemData { get;private set; }

    /// <summary>
    /// The item actually priced and bought by OnBuy, which is the crate itself when a crate is
    /// shown.
    /// </summary>
    public BaseItem PurchaseItemData { get; private set; }

    #endregion

    #region base class overrides

    /// <summary>
    /// Both close buttons are subscribed here and unsubscribed in OnClosed. A context of any other
    /// type leaves ItemData and PurchaseItemData null, so OnFocused closes the window.
    /// </summary>
    protected override void OnOpened(object context)
    {
        base.OnOpened(context);

        m_backButton.OnButtonClick += OnCloseButtonClicked;
        m_closeButton.OnButtonClick += OnCloseButtonClicked;

        var isInAppWindow = false;
        // Checked before BaseItem because a crate is also a BaseItem and would otherwise get the
        // plain in-game panel.
        if (context is CrateItem)
        {
            var crate = context as CrateItem;
            // When the crate holds a transport, the window shows that transport but still sells
            // the crate.
            var transportItem = crate.GetContainingTransportItem();
            if (transportItem != null)
            {
                ItemData = transportItem;
            }
            else
            {
                ItemData = crate;                
            }
            PurchaseItemData = crate;

            isInAppWindow = false;
            // The panel is parented to the window and placed at its origin, so its layout comes
            // from the prefab.
            var panelGo = Instantiate(m_CrateBottomPanelPrefab) as GameObject;
            panelGo.transform.parent = this.transform;
            panelGo.transform.localPosition = Vector3.zero;

            m_BottomPanel = panelGo.GetComponent<UIGoldTrainWindowBottomPanel>();
            m_BottomPanel.Initialize(crate);

            m_BottomPanel.OnBuyButtonClick += OnBuyButtonClicked;
        }
        else if (context is BaseItem)
		{
			ItemData = context as BaseItem;
            PurchaseItemData = ItemData;
            
			isInAppWindow = false;
            var panelGo = Instantiate(m_InGameBottomPanelPrefab) as GameObject;
            panelGo.transform.parent = this.transform;
            panelGo.transform.localPosition = Vector3.zero;
            
            m_BottomPanel = panelGo.GetComponent<UIGoldTrainWindowBottomPanel>();
            m_BottomPanel.Initialize(ItemData);
            
            m_BottomPanel.OnBuyButtonClick += OnBuyButtonClicked;
		}
		else if (context is NewOffer)
		{
			m_Offer = context as NewOffer;
		    // Only the first reward whose item is a TransportItem becomes the displayed item.
		    var transport = m_Offer.RewardItems.FirstOrDefault(ri => PrefabData<ItemManager>.Instance.GetItem(ri.m_ItemId) is TransportItem);
            // An offer counts as an in-app purchase whenever it has a product id.
            isInAppWindow = !string.IsNullOrEmpty(m_Offer.InAppPriceProductId);

			// With no transport reward ItemData stays null, the display block below is skipped,
			// and OnFocused later closes the window.
			if (transport != null)
			{
				ItemData = PrefabData<ItemManager>.Instance.GetItem(transport.m_ItemId);
                PurchaseItemData = ItemData;
			}

		    // True if any reward is not a transport, including rewards whose id ItemManager cannot
		    // resolve.
		    bool addRewards = m_Offer.RewardItems.Any(ri => !(PrefabData<ItemManager>.Instance.GetItem(ri.m_ItemId) is TransportItem));

            GameObject panelGo;
            // The additional-rewards panel wins over the in-app panel, and the in-app panel wins
            // over the in-game one.
            if (addRewards)
                panelGo = Instantiate(m_OfferWithAdditionalRewardsBottomPanelPrefab) as GameObject;
            else if (isInAppWindow)
                panelGo = Instantiate(m_OfferInAppBottomPanelPrefab) as GameObject;
            else
                panelGo = Instantiate(m_OfferInGameBottomPanelPrefab) as GameObject;
		    panelGo.transform.parent = this.transform;
            panelGo.transform.localPosition = Vector3.zero;

            m_BottomPanel = panelGo.GetComponent<UIGoldTrainWindowBottomPanel>();
            m_BottomPanel.Initialize(m_Offer);

            m_BottomPanel.OnBuyButtonClick += OnBuyButtonClicked;
		}

        // The texture path pads the id to six digits, so 746 gives "Textures/Dynamic/000746".
        if (ItemData != null)
        {
            var train = ItemData as TransportItem;
            if (train != null)
            {
                // The sticker appears only for transports with a zero slot size; every other item
                // hides it.
                if (train.m_SlotSize == 0)
                {
                    m_Sticker.SetActive(true);
                }
                else
                {
                    m_Sticker.SetActive(false);
                }
            }
            else
            {
                m_Sticker.SetActive(false);
            }     

            // Item
            m_texture.TextureName = "Textures/Dynamic/" + ItemData.m_itemId.ToString("D6");
            m_windowLabel.text = LocMan.GetStr(ItemData.m_itemNameKey);

            SetupTrainBackground(ItemData.m_itemId);

            FillDescription(ItemData.m_itemId);

            FillRaitingsTable();

            // Runs after FillDescription, so the crate's own description replaces the text chosen
            // for the contained item.
            if (context is CrateItem)
            {
                m_DescriptionLabel.text = LocMan.GetStr((context as CrateItem).m_itemDescriptionKey);
            }
        }
    }

    /// <summary>
    /// The Hurricane id shows only the gold backdrop; every other id shows the three regular
    /// background sprites and hides the gold one.
    /// </summary>
    private void SetupTrainBackground(int itemId)
    {
        if (itemId == HURRICANE_TRAIN_ID)
        {
            m_TrainBack.gameObject.SetActive(false);
            m_TrainBackBorder.gameObject.SetActive(false);
            m_TrainRaitingBack.gameObject.SetActive(false);

            m_GoldTrainBack.gameObject.SetActive(true);
        }
        else
        {
            m_TrainBack.gameObject.SetActive(true);
            m_TrainBackBorder.gameObject.SetActive(true);
            m_TrainRaitingBack.gameObject.SetActive(true);

            m_GoldTrainBack.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Picks localisation keys by item id, and several ids share keys, for example 2294 and 2846
    /// use the same four. An id without a branch clears all four labels.
    /// </summary>
    private void FillDescription(int itemId)
    {
        if (itemId == 13)
        {
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_train");
            m_SpeedLabel.text       = LocMan.GetStr("buy_gold_window_info_top_train");
            m_WagonLabel.text       = LocMan.GetStr("buy_gold_window_info_mid_train");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train");
        }
        else if (itemId == 1713)
        {
            // Lightning Train
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_train_lightning");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train_lightning");
            m_WagonLabel.text = LocMan.GetStr("buy_gold_window_info_mid_train_lightning");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train_lightning");
        }
        else if (itemId == 2294)
        {
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_train_challenger");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train_challenger");
            m_WagonLabel.text = LocMan.GetStr("buy_gold_window_info_mid_train_lightning");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train_lightning");
        }
        else if (itemId == 2845)
        {
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_train_mallet");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train_mallet");
            m_WagonLabel.text = LocMan.GetStr("polar_train_window_info_mid_train");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train_mallet");
        }
        else if (itemId == 2846)
        {
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_train_challenger");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train_challenger");
            m_WagonLabel.text = LocMan.GetStr("buy_gold_window_info_mid_train_lightning");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train_lightning");
        }
        else if (itemId == 2847)
        {
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_train_ridding");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train_ridding");
            m_WagonLabel.text = LocMan.GetStr("buy_gold_window_info_mid_train_lightning");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train_ridding");
        }
        else if (itemId == 3180)
        {
            // Liberation Train
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_train_liberation");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train_liberation");
            m_WagonLabel.text = LocMan.GetStr("buy_gold_window_info_mid_train_liberation");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train_liberation");
        }
        else if (itemId == HURRICANE_TRAIN_ID)
        {
            // Gold Train
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_train_hurricane");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train_hurricane");
            m_WagonLabel.text = LocMan.GetStr("buy_gold_window_info_mid_train_hurricane");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train_hurricane");
        }
        else if (itemId == HARDWICK_TRAIN_ID)
        {            
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_train_hardwick");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train_hardwick");
            m_WagonLabel.text = LocMan.GetStr("buy_gold_window_info_mid_train_hardwick");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train_hardwick");
        }        
        else if (itemId == SKYWHALE_AIRSHIP_ID)
        {
            m_DescriptionLabel.text = LocMan.GetStr("buy_gold_window_label_airship_skywhale");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train_airship_skywhale");
            m_WagonLabel.text = LocMan.GetStr("buy_gold_window_info_mid_train_airship_skywhale");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_airship_skywhale");
        }
        else if (itemId == 3503)
        {
            m_DescriptionLabel.text = LocMan.GetStr("item_desc_3503");
            m_SpeedLabel.text = LocMan.GetStr("buy_gold_window_info_top_train");
            m_WagonLabel.text = LocMan.GetStr("buy_gold_window_info_mid_train_liberation");
            m_ReliabilityLabel.text = LocMan.GetStr("buy_gold_window_info_bot_train_liberation");
        }
        else
        {
            m_DescriptionLabel.text = string.Empty;
            m_SpeedLabel.text       = string.Empty;
            m_WagonLabel.text       = string.Empty;
            m_ReliabilityLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Offer loading is switched off on every focus, and OnClosed switches it back on.
    /// </summary>
    protected override void OnFocused()
    {
        base.OnFocused();
        NewOfferManager.Instance.DoNotLoadOffersFormServer = true;
        // Closes the window when OnOpened could not resolve a displayed or purchasable item.
        if (ItemData == null || PurchaseItemData == null)
        {
            Close();
        }
    }
    
    /// <summary>
    /// The reliability rating is the level of the ItemManager entry for the shown id. The wagon and
    /// strength ratings stay 0 unless the item is a transport or wagon that is not leasehold.
    /// </summary>
    private void FillRaitingsTable()
    {
        BaseItem item = PrefabData<ItemManager>.Instance.GetItem(ItemData.m_itemId);

        int reliability = item.m_itemLevel;
        int vagon = 0;
        int strong = 0;

        m_raiting.ChangeSprite("tooltip_raiting1");

        if (ItemData.Type == BaseItem.ItemType.Transport)
        {
            TransportItem itemData = ItemData as TransportItem;
            if (itemData != null && !itemData.m_Leasehold) 
            {
                // Trains rate by wagon count limit; other transports rate by capacity and use the
                // stuff icon.
                if (itemData.m_transportType == TransportType.Train)
                {
                    vagon = itemData.m_WagonCountLimit;                    
                }
                else
                {
                    vagon = itemData.m_Capacity;                    
                    m_vagon.ChangeSprite("tooltip_stuff");
                }

                strong = itemData.GetStarsRating();
            }
        }
        else if (ItemData.Type == BaseItem.ItemType.Wagon)
        {
            WagonItem itemData = ItemData as WagonItem;
            if (itemData != null && !itemData.m_Leasehold)
            {
                vagon = itemData.m_Capacity;

                strong = itemData.GetStarsRating();

                m_vagon.ChangeSprite("tooltip_stuff");
            }
        }

        // The Hurricane id gets gold slot backgrounds and white label text to match its gold
        // backdrop.
        if (item.m_itemId == HURRICANE_TRAIN_ID)
        {
            m_raiting.ChangeBackgroundSprite("gold_slot");
            m_vagon.ChangeBackgroundSprite("gold_slot");
            m_strong.ChangeBackgroundSprite("gold_slot");

            m_SpeedLabel.color = INFO_TEXT_COLOR_GOLD;
            m_WagonLabel.color = INFO_TEXT_COLOR_GOLD;
            m_ReliabilityLabel.color = INFO_TEXT_COLOR_GOLD;
        }
        else
        {
            m_raiting.ChangeBackgroundSprite("tooltip_icon_base");
            m_vagon.ChangeBackgroundSprite("tooltip_icon_base");
            m_strong.ChangeBackgroundSprite("tooltip_icon_base");

            m_SpeedLabel.color = INFO_TEXT_COLOR;
            m_WagonLabel.color = INFO_TEXT_COLOR;
            m_ReliabilityLabel.color = INFO_TEXT_COLOR;
        }

        m_raiting.SetRating(reliability);
        m_vagon.SetRating(vagon);
        m_strong.SetRating(strong);
    }
    #endregion

    #region event handlers
    
    /// <summary>
    /// The confirmation dialog appears only when confirmations are enabled and not locked. It also
    /// needs a gold price: InGamePriceGold for offers, or the item's m_RealMoney. Otherwise the
    /// purchase runs at once.
    /// </summary>
    private void OnBuyButtonClicked()
    {
        if (m_Offer != null)
        {
            if (!GUIManager.Instance.PurchaseConfirmLocked && GUIManager.Instance.PurchaseConfirmEnabled)
            {
                if (m_Offer.InGamePriceGold > 0)
                {
                    UiUtility.ShowPurchaseConfirmWindow(() => OnBuyOffer());
                }
                else
                {
                    OnBuyOffer();
                }
            }
            else
            {
                OnBuyOffer();
            }
        }
        else
        {
            // Check confirm purchase setting
            Pay price = PurchaseItemData.GetPrice();
            if (!GUIManager.Instance.PurchaseConfirmLocked && GUIManager.Instance.PurchaseConfirmEnabled)
            {
                if (price.m_RealMoney > 0)
                {
                    UiUtility.ShowPurchaseConfirmWindow(() => OnBuy());
                }
                else
                {
                    OnBuy();
                }

            }
            else
            {
                OnBuy();
            }
        }
    }

    /// <summary>
    /// Applies the offer by its id and closes the window straight away.
    /// </summary>
    private void OnBuyOffer()
    {
        NewOfferManager.Instance.ApplyOffer(m_Offer.Id);
        Close();
    }

    /// <summary>
    /// Buys one PurchaseItemData. It stops silently when there is no inventory slot, and stops
    /// through GameErrorHandler when the item is locked. The order is: check funds, withdraw,
    /// report, deposit one unit, animate. The window stays open afterwards.
    /// </summary>
    private void OnBuy()
    {
        var inventorySlot = InventoryManager.Instance.GetSlot(PurchaseItemData.m_itemId);
        if (inventorySlot == null)
            return;

        var item = PrefabData<ItemManager>.Instance.GetItem(PurchaseItemData.m_itemId);
        OptionalOut<GameError> outError = new OptionalOut<GameError>();
        var isUnlocked = item.CheckUnlock(outError);
        if (!isUnlocked)
        {
            GameErrorHandler.Handle(outError.Value);
            return;
        }
        Drameren.Pay payment = PurchaseItemData.GetPrice();
        // OnBuy itself is passed as the callback; when the check fails this call returns before
        // anything is withdrawn.
        if (!Drameren.Tools.CheckWithdraw(payment, "shop_purpose_buy_item", PurchaseItemData.m_itemNameKey,
            () => OnBuy()))
            return;

        // Captures purchased real money before the withdrawal so the report can give the change,
        // e.g. 120 before and 100 after reports 20.
        int realDelta = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Drameren.Tools.Withdraw(payment,
            GameTransactionContextType.shop,
            inventorySlot.ItemId);
        StatisticsManager.Instance.ReportShopPurchase(inventorySlot.ItemId.ToString(), 
            inventorySlot.Item.StatisticsName, "shop", 1, payment, 
            Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - realDelta));

        // Deposits one unit of the slot's item into the player's holdings.
        Drameren.Tools.Deposit(new Pay { m_Items = new List<ItemPrice> { new ItemPrice(inventorySlot.ItemId, 1) } },
                GameTransactionContextType.shop,
                inventorySlot.ItemId,
                true);

        // The buy button's position is converted from the window camera to the top-layer camera so
        // the fly animation starts over the button.
        Vector3 buyButtonPos = Drameren.Tools.ConvertFromOneCameraToAnother(m_WindowCamera.GetComponent<Camera>(),
            GUIManager.Instance.m_TopLayerCamera, m_BottomPanel.m_BuyButton.transform.position);

        UiUtility.ShowFlyAnimationForItem(buyButtonPos, 1, item.m_itemId);
    }

    #endregion
    #region protected members
    protected override void OnClosed()
    {
        m_backButton.OnButtonClick -= OnCloseButtonClicked;
        m_closeButton.OnButtonClick -= OnCloseButtonClicked;

        base.OnClosed();
        // Lets offers load from the server again after OnFocused blocked them.
        NewOfferManager.Instance.DoNotLoadOffersFormServer = false;
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }

    #endregion
}
