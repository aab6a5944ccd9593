/*
 * Info window for a gift train or wagon. It shows the item's texture, name and localized texts,
 * plus three gold ratings for level, capacity and stars. When the Christmas location has a
 * resource-race victory condition, it also shows the player's progress toward it. The buy button
 * closes the window, as the other two buttons do. While the window is focused, NewOfferManager is
 * told not to load offers from the server, and closing the window switches that back.
 */
using UnityEngine;

public class UIGiftTrainWindow : UIBaseWindow
{
    [SerializeField]
    private UIBaseButton    m_closeButton;

    [SerializeField]
    private UIBaseButton    m_backButton;

    [SerializeField]
    private UIBaseButton    m_buyButton;

    [SerializeField]
    private UIRatingGold    m_raiting;

    [SerializeField]
    private UIRatingGold    m_strong;

    [SerializeField]
    private UIRatingGold    m_vagon;

    [SerializeField]
    private UITexturePlus   m_texture;

    [SerializeField]
    private UILabel         m_windowLabel;

    [SerializeField]
    private UILabel         m_buyButtonLabel;

    [SerializeField]
    private UILabel         m_SpeedLabel;

    [SerializeField]
    private UILabel         m_WagonLabel;

    [SerializeField]
    private UILabel         m_ReliabilityLabel;

    [SerializeField]
    private UILabel         m_DescriptionLabel;

    [SerializeField]
    private GameObject      m_GiftPanel;

    [SerializeField]
    private UILabel         m_GiftAmount;

    /// <summary>
    /// Set from the window context in OnOpened, and read by the rest of the window.
    /// </summary>
    public BaseItem ItemData
    {
        get;
        private set;
    }

    protected override void OnOpened(object context)
    {
        base.OnOpened(context);

        m_backButton.OnButtonClick += OnCloseButtonClicked;
        m_closeButton.OnButtonClick += OnCloseButtonClicked;
        m_buyButton.OnButtonClick += OnCloseButtonClicked;

        m_buyButtonLabel.text = LocMan.GetStr("buy_button");

        // Precondition: the context must be a BaseItem.
        ItemData = context as BaseItem;

        // The texture path uses the item id padded to six digits, so id 42 gives
        // Textures/Dynamic/000042.
        m_texture.TextureName = "Textures/Dynamic/" + (ItemData.m_itemId).ToString("D6");
        m_windowLabel.text = LocMan.GetStr(ItemData.m_itemNameKey);
        m_DescriptionLabel.text = LocMan.GetStr("polar_train_window_label_train");

        m_SpeedLabel.text = LocMan.GetStr("polar_train_window_info_top_train");
        m_WagonLabel.text = LocMan.GetStr("polar_train_window_info_mid_train");
        m_ReliabilityLabel.text = LocMan.GetStr("polar_train_window_info_bot_train");

        // The gift panel appears only when the Christmas location exists and its victory condition
        // is LocationVictoryConditionResourceAmountFaster. It then shows player amount over
        // target, for example 12 / 50.
        Location location = LocationManager.Instance.FindLocation(Location.CHRISTMAS_ITEM_ID);
        if (location != null && location.VictoryCondition is LocationVictoryConditionResourceAmountFaster)
        {
            LocationVictoryConditionResourceAmountFaster victoryCondition = location.VictoryCondition as LocationVictoryConditionResourceAmountFaster;
            m_GiftPanel.gameObject.SetActive(true);
            m_GiftAmount.text = string.Format("{0} / {1}", victoryCondition.PlayerResourceAmount, victoryCondition.TargetResourceAmount);
        }
        else
        {
            m_GiftPanel.gameObject.SetActive(false);
        }

        FillRaitingsTable();
    }

    protected override void OnFocused()
    {
        base.OnFocused();
        // OnClosed sets this back to false.
        NewOfferManager.Instance.DoNotLoadOffersFormServer = true;
    }

    /// <summary>
    /// Level comes from the ItemManager prefab with the same id, while capacity and stars come from
    /// the context item. Leasehold items and other item types keep capacity and stars at 0.
    /// </summary>
    private void FillRaitingsTable()
    {
        BaseItem itemPrefab = PrefabData<ItemManager>.Instance.GetItem(ItemData.m_itemId);

        int itemLevel = itemPrefab.m_itemLevel;
        int vagon = 0;
        int strong = 0;

        switch(ItemData.Type)
        {
            case BaseItem.ItemType.Transport:
                {
                    TransportItem transportItemData = ItemData as TransportItem;

                    if (transportItemData != null && !transportItemData.m_Leasehold)
                    {
                        // Trains are rated by wagon slots. Other transports are rated by cargo
                        // capacity and switch the icon to the stuff sprite.
                        if (transportItemData.m_transportType == TransportType.Train)
                        {
                            vagon = transportItemData.m_WagonCountLimit;
                        }
                        else
                        {
                            vagon = transportItemData.m_Capacity;
                            m_vagon.ChangeSprite("tooltip_stuff");
                        }

                        strong = transportItemData.GetStarsRating();
                    }
                    break;
                }
            case BaseItem.ItemType.Wagon:
                {
                    WagonItem wagonItemData = ItemData as WagonItem;
                    if (wagonItemData != null && !wagonItemData.m_Leasehold)
                    {
                        vagon = wagonItemData.m_Capacity;
                        strong = wagonItemData.GetStarsRating();
                        m_vagon.ChangeSprite("tooltip_stuff");
                    }
                    break;
                }
        }

        m_raiting.SetRating(itemLevel);
        m_vagon.SetRating(vagon);
        m_strong.SetRating(strong);
    }

    protected override void OnClosed()
    {
        // Removes the same three handlers that OnOpened adds, so reopening the window does not
        // stack them.
        m_backButton.OnButtonClick -= OnCloseButtonClicked;
        m_closeButton.OnButtonClick -= OnCloseButtonClicked;
        m_buyButton.OnButtonClick -= OnCloseButtonClicked;

        base.OnClosed();
        NewOfferManager.Instance.DoNotLoadOffersFormServer = false;
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }
}
