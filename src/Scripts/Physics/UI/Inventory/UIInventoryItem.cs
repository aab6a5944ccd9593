/*
 * Drives one inventory panel row for an IInventoryItem. Init stores the item, subscribes to its
 * OnRefresh and calls Refresh. Refresh fills the attached UIItemPanelView with images, labels,
 * rating, contract or location info, the main button's colour and text, and the durability bar.
 * View clicks come back to handlers that repeat Refresh's branching on transport window mode,
 * Usable, Occupied and m_UseExploitable to decide the action. The current contract is subscribed
 * during Refresh, so its completion causes a full redraw and an OnRefresh notification. Init must
 * run with a non-null item before Refresh or the click handlers are used.
 */
using System;
using System.Linq;

using UnityEngine;


public class UIInventoryItem : MonoBehaviour
{
    /// <summary>
    /// Raised by the main button when an item is used or picked in transport window mode; the price
    /// is null in transport window mode and otherwise is whatever InventoryItem.Use returned.
    /// </summary>
    public event Action <UIInventoryItem, ItemPrice> OnItemUse;
    /// <summary>
    /// Raised after a contract completes and after the item reports a refresh; external listeners
    /// use it to re-sort or rebuild their lists.
    /// </summary>
    public event Action<UIInventoryItem> OnRefresh;
    /// <summary>
    /// Raised with this panel's GameObject when an unoccupied transport's button is clicked while
    /// m_UseExploitable is set.
    /// </summary>
    public event Action<GameObject> OnExploitChange;

    public UIItemPanelView PanelView { get; private set; }

    public IInventoryItem InventoryItem { get; private set; }

    public Transform FlyShieldPosition { get { return PanelView.m_FlyShieldPosition; } }

    /// <summary>
    /// Gates OnTooltip: the description tooltip is shown only while this is true.
    /// </summary>
    public bool ActiveInfoButton { get; private set; }

    /// <summary>
    /// Used only outside transport window mode, where it decides whether the top cable object is
    /// shown.
    /// </summary>
    public bool m_ShowTopCableFix = true;
    private const int CHRISTMAS_EXCHANGE_ITEM_ID_MOGUL = 16;
    private const int CHRISTMAS_EXCHANGE_ITEM_ID_CHRIST = 2618;
    private bool m_IsTransportWindowPanel;
    private bool m_UseExploitable;

    /// <summary>
    /// Contract of the occupied item as found by Refresh; Refresh subscribes to its completion
    /// events and OnDisable removes those subscriptions.
    /// </summary>
    private Contract m_Contract;
    /// <summary>
    /// Set by Init; a null or empty value hides the warning block in Refresh.
    /// </summary>
    private string m_WarningMessage = string.Empty;
    private bool m_ItemInUse;

    /// <summary>
    /// The early return lets Init call Awake by hand before Unity does; when Unity later runs
    /// Awake, handlers are not subscribed a second time.
    /// </summary>
    void Awake()
    {
        if (PanelView != null)
        {
            return;
        }

        PanelView = GetComponent<UIItemPanelView>();

        if (PanelView == null)
        {
            return;
        }

        PanelView.OnMainButtonClick += OnMainButtonClick;
        // The whole-panel click and the main button share one handler, so clicking anywhere on the
        // panel acts like the main button.
        PanelView.OnPanelButtonClick += OnMainButtonClick;
        PanelView.OnInfoButtonClick += OnInfoButtonClick;
        PanelView.OnSpecialButtonClick += OnSpecialButtonClick;
        PanelView.OnTooltip += OnTooltip;
    }

    /// <summary>
    /// A tooltip shows the localized item description only when an item is set and ActiveInfoButton
    /// is true; hiding it has no such conditions.
    /// </summary>
    private void OnTooltip(UIItemPanelView arg1, bool show)
    {
        if (show)
        {
            if (InventoryItem == null)
            {
                return;
            }

            if (!ActiveInfoButton)
            {
                return;
            }

            if (GUIManager.Instance.TooltipCamera != null)
            {
                GUIManager.Instance.TooltipCamera.ShowTooltipWithText(LocMan.GetStr(InventoryItem.Item.m_itemDescriptionKey));
            }
        }
        else
        {
            if (GUIManager.Instance.TooltipCamera != null)
            {
                GUIManager.Instance.TooltipCamera.HideTooltipWithText();
            }
        }
    }

    /// <summary>
    /// Clears every external subscriber on this panel's events, so listeners must subscribe again
    /// after the panel is re-enabled.
    /// </summary>
    void OnDisable()
    {
        OnExploitChange = null;
        OnItemUse = null;
        OnRefresh = null;

        if (m_Contract != null)
        {
            m_Contract.OnComplete -= OnContractComplete;
            m_Contract.OnExecutionComplete -= OnContractComplete;
        }
    }

    /// <summary>
    /// Detaches from the item and the view so neither keeps calling into a destroyed component.
    /// </summary>
    void OnDestroy()
    {
        if (InventoryItem != null)
        {
            InventoryItem.OnRefresh -= OnUpdateInventoryItem;
        }

        if (PanelView != null)
        {
            PanelView.OnMainButtonClick -= OnMainButtonClick;
            PanelView.OnPanelButtonClick -= OnMainButtonClick;
            PanelView.OnInfoButtonClick -= OnInfoButtonClick;
            PanelView.OnSpecialButtonClick -= OnSpecialButtonClick;
            PanelView.OnTooltip -= OnTooltip;
        }
    }

    /// <summary>
    /// Rebinds the panel to a new item. A null item leaves the panel empty, unsubscribed and
    /// unrefreshed. Otherwise the previous item is released and the flags are stored before Refresh
    /// reads them.
    /// </summary>
    public void Init(
				IInventoryItem item,
				bool transportPanel = false,
				bool itemInUse = false,
				string warningMessage = null,
				bool useExploitable = false)
    {
        // Drop the old item's subscription first, so refreshes of an item no longer shown do not
        // reach this panel.
        if (InventoryItem != null)
        {
            InventoryItem.OnRefresh -= OnUpdateInventoryItem;
        }

        InventoryItem = item;
        m_UseExploitable = useExploitable;

        // Awake has not run yet (for example on an inactive object), so resolve the view and its
        // handlers now.
        if (PanelView == null)
        {
            Awake();
        }

        if (PanelView != null)
        {
            PanelView.SetEmpty();
        }
        else
        {
            Debug.LogError("!");
        }

        if (item == null)
        {
            return;
        }

        item.OnRefresh += OnUpdateInventoryItem;
        m_IsTransportWindowPanel = transportPanel;
        m_ItemInUse = itemInUse;

        m_WarningMessage = warningMessage;

        // Reset the content offset and hide the durability bar; RefreshDurabilityBar at the end of
        // Refresh shows them again only for damageable items.
        PanelView.SetMainContentOffset(Vector3.zero);

        if (PanelView.DurabilityBar != null)
        {
            PanelView.DurabilityBar.gameObject.SetActive(false);
        }

        Refresh();
    }

    /// <summary>
    /// Rebuilds every part of the view from InventoryItem and the flags stored by Init. It
    /// dereferences InventoryItem.Item without checks, so it must only run after Init with a
    /// non-null item.
    /// </summary>
    public void Refresh()
    {
        bool isLeasehold = false;

        if (InventoryItem.Item.Type == BaseItem.ItemType.Transport)
        {
            TransportItem transportItem = InventoryItem.Item as TransportItem;

            int slotSize;

            // A TransportEngine instance carries its own slot size, which takes precedence over
            // the static m_SlotSize of its item definition.
            if (InventoryItem is TransportEngine)
            {
                slotSize = (InventoryItem as TransportEngine).SlotSize;
            }
            else
            {
                slotSize = transportItem.m_SlotSize;
            }

            isLeasehold = transportItem.m_Leasehold;

            // The exploitable badge needs all three conditions. For example, with m_UseExploitable
            // true, slot size 0 and no transport window mode it shows; slot size 2 hides it.
            PanelView.m_ExploitableBadgeObject.SetActive(
                                  m_UseExploitable
                                  && slotSize == 0
                                  && !m_IsTransportWindowPanel
                                                        );
        }
        else if (InventoryItem.Item.Type == BaseItem.ItemType.Wagon)
        {
            isLeasehold = (InventoryItem.Item as WagonItem).m_Leasehold;
        }

        PanelView.m_RentLabel.SetActive(isLeasehold);
        PanelView.m_IconBackground.gameObject.SetActive(true);
        PanelView.m_InfoButton.gameObject.SetActive(true);

        // For an occupied item, find either its contract or the location where it sits.
        // locationItemId starts as the current location and is replaced by a dummy transport's own
        // location.
        if (InventoryItem.Occupied)
        {
            int locationItemId = GameManager.LocationItemId;

            if (InventoryItem.Item.Type == BaseItem.ItemType.Transport)
            {
                TransportEngine engine = InventoryItem as TransportEngine;
                m_Contract = engine.Contract;

                if (engine.Transport is TransportDummy)
                {
                    TransportDummy dummy = engine.Transport as TransportDummy;

                    if (dummy != null)
                    {
                        locationItemId = dummy.LocationItemId;
                    }
                }
                else if (engine.Transport is AirTransportDummy)
                {
                    AirTransportDummy airTransport = engine.Transport as AirTransportDummy;

                    if (airTransport != null)
                    {
                        locationItemId = airTransport.LocationItemId;
                    }
                }
            }
            else if (InventoryItem.Item.Type == BaseItem.ItemType.Wagon)
            {
                TransportWagon wagon = InventoryItem as TransportWagon;
                TransportLogic transportLogic = wagon.Transport as TransportLogic;

                if (transportLogic != null)
                {
                    m_Contract = transportLogic.Contract;
                }
                else
                {
                    m_Contract = null;
                    TransportDummy dummy = wagon.Transport as TransportDummy;

                    if (dummy != null)
                    {
                        locationItemId = dummy.LocationItemId;
                    }
                }
            }

            PanelView.m_InfoPanel.gameObject.SetActive(false);
            PanelView.m_InfoLabel.gameObject.SetActive(false);
            PanelView.m_RepairPanel.gameObject.SetActive(false);

            // A contract takes priority over location info. Otherwise the "occupied on location"
            // text appears only when the item sits somewhere other than the current location. When
            // it sits here without a contract, the info panels stay hidden.
            if (m_Contract != null)
            {
                PanelView.m_ContractInfo.gameObject.SetActive(true);
                PanelView.m_ContractInfo.SetContract(m_Contract);

                // Removing the handlers before adding them keeps repeated Refresh calls from
                // stacking duplicates, which would run OnContractComplete several times per
                // completion.
                m_Contract.OnComplete -= OnContractComplete;
                m_Contract.OnExecutionComplete -= OnContractComplete;

                m_Contract.OnComplete += OnContractComplete;
                m_Contract.OnExecutionComplete += OnContractComplete;
            }
            else if (locationItemId != GameManager.LocationItemId)
            {
                PanelView.m_InfoPanel.gameObject.SetActive(true);
                PanelView.m_InfoLabel.gameObject.SetActive(true);

                BaseItem locationItem = ItemManager.Instance.GetItem(locationItemId);

                if (locationItem != null)
                {
                    PanelView.m_InfoLabel.text = LocMan.GetStrFormat(
                        "occupied_on_location",
                        LocMan.GetStr(locationItem.m_itemNameKey)
                                                    );
                }
                else
                {
                    PanelView.m_InfoLabel.text = string.Empty;
                }
            }
        }
        else
        {
            PanelView.m_InfoPanel.gameObject.SetActive(false);
            PanelView.m_RepairPanel.gameObject.SetActive(false);
            PanelView.m_ContractInfo.gameObject.SetActive(false);
        }

        if (InventoryItem.Item.Type == BaseItem.ItemType.Transport)
        {
            PanelView.m_itemImageTransport.gameObject.SetActive(true);
            PanelView.m_RatingObject.gameObject.SetActive(true);

            PanelView.m_itemImageTransport.TextureId = InventoryItem.Item.m_itemId;
            PanelView.m_itemImageGoods.gameObject.SetActive(false);

            TransportEngine engine = null;

            // A grouped proxy has no engine of its own, so its first grouped item supplies the
            // upgrade rating.
            if (InventoryItem is InventoryItemProxy)
            {
                IInventoryItem item = (InventoryItem as InventoryItemProxy).InventoryItems.FirstOrDefault();

                if (item != null && item is TransportEngine)
                {
                    engine = item as TransportEngine;
                }
            }
            else if (InventoryItem is TransportEngine)
            {
                engine = InventoryItem as TransportEngine;
            }

            if (engine != null)
            {
                PanelView.m_RatingObject.SetMaxRating(engine.Modification.MaxLevel);
                PanelView.m_RatingObject.SetRating(engine.Modification.Level);
            }
        }
        else
        {
            PanelView.m_itemImageGoods.gameObject.SetActive(true);

            PanelView.m_itemImageGoods.TextureId = InventoryItem.Item.m_itemId;
            PanelView.m_itemImageTransport.gameObject.SetActive(false);
            PanelView.m_RatingObject.gameObject.SetActive(false);
        }

        PanelView.m_ItemNameLabel.text = LocMan.GetStr(InventoryItem.Item.m_itemNameKey);

        // In transport window mode the main button is always visible and only its text and colour
        // change: reserve-use when exploitable mode is on and the item is not exploitable,
        // deselect when already in use, otherwise select.
        if (m_IsTransportWindowPanel)
        {
            PanelView.m_TopCableFix.gameObject.SetActive(false);
            PanelView.m_MainButton.gameObject.SetActive(true);

            if (m_UseExploitable)
            {
                if (!InventoryItem.Exploitable)
                {
                    PanelView.m_ExploitableMessageObject.SetActive(true);

                    PanelView.m_MainButton.Init(new PanelButtonConfig(
                        PanelButtonConfig.BackgroundColor.Blue,
                        LocMan.GetStr("transport_select_reserve_use_btn")
                    ));
                }
            }
            else if (m_ItemInUse)
            {
                PanelView.m_MainButton.Init(new PanelButtonConfig(
                PanelButtonConfig.BackgroundColor.Red,
                LocMan.GetStr("transport_deselect")
                ));
            }
            else
            {
                PanelView.m_MainButton.Init(new PanelButtonConfig(
                    PanelButtonConfig.BackgroundColor.Green,
                    LocMan.GetStr("select_button")
                ));
            }
        }
        else
        {
            // Outside transport window mode the button is chosen in order: use for usable items,
            // speed-up for occupied transports or wagons, reserve actions for free transports in
            // exploitable mode, and otherwise hidden.
            PanelView.m_TopCableFix.gameObject.SetActive(m_ShowTopCableFix);

            if (InventoryItem.Usable)
            {
                PanelView.m_MainButton.gameObject.SetActive(true);

                PanelView.m_MainButton.Init(new PanelButtonConfig(
                    PanelButtonConfig.BackgroundColor.Green,
                    LocMan.GetStr("inventory_use_item")
                ));
            }
            else if (
                InventoryItem.Item.Type == BaseItem.ItemType.Transport
                || InventoryItem.Item.Type == BaseItem.ItemType.Wagon
            )
            {
                if (InventoryItem.Occupied)
                {
                    PanelView.m_MainButton.gameObject.SetActive(true);

                    PanelView.m_MainButton.Init(new PanelButtonConfig(
                        PanelButtonConfig.BackgroundColor.Green,
                        LocMan.GetStr("speedup_button_simple")
                    ));
                }
                else if (
                    m_UseExploitable
                    && InventoryItem.Item.Type == BaseItem.ItemType.Transport
                )
                {
                    PanelView.m_MainButton.gameObject.SetActive(true);

                    if (InventoryItem.Exploitable)
                    {
                        PanelView.m_MainButton.Init(new PanelButtonConfig(
                            PanelButtonConfig.BackgroundColor.Blue,
                            LocMan.GetStr("reserve_window_to_reserve_btn")
                        ));
                    }
                    else
                    {
                        PanelView.m_MainButton.Init(new PanelButtonConfig(
                            PanelButtonConfig.BackgroundColor.Blue,
                            LocMan.GetStr("reserve_window_use_btn")
                        ));
                    }
                }
                else
                {
                    PanelView.m_MainButton.gameObject.SetActive(false);
                }
            }
            else
            {
                PanelView.m_MainButton.gameObject.SetActive(false);
            }
        }

        if (!string.IsNullOrEmpty(m_WarningMessage))
        {
            PanelView.m_WaningMessageObject.SetActive(true);
            PanelView.m_WarningMessageLabel.text = m_WarningMessage;
        }
        else
        {
            PanelView.m_WaningMessageObject.SetActive(false);
        }

        if (InventoryItem.Item.m_InventoryBack == ItemInventoryBack.Gold)
        {
            PanelView.SetBackground(UIItemPanelView.BackgroundType.Gold);
        }
        else
        {
            PanelView.SetBackground(UIItemPanelView.BackgroundType.Default);
        }

        // Both run last because the amount label and the durability offset depend on the final
        // item type and state.
        UpdateExistingAmount();
        RefreshDurabilityBar();
    }

    /// <summary>
    /// A finished contract changes the occupied state, so the whole panel is rebuilt before
    /// listeners are told.
    /// </summary>
    private void OnContractComplete(Contract obj)
    {
        Refresh();

        if (OnRefresh != null)
        {
            OnRefresh(this);
        }
    }

    /// <summary>
    /// Only the amount label is updated here, not the full Refresh; listeners are notified only
    /// when a non-null item is passed.
    /// </summary>
    private void OnUpdateInventoryItem(IInventoryItem item)
    {
        UpdateExistingAmount();

        if (item != null && OnRefresh != null)
        {
            OnRefresh(this);
        }
    }

    /// <summary>
    /// Repeats the branch order Refresh used for the button text, so each visible label maps to the
    /// action taken here.
    /// </summary>
    private void OnMainButtonClick(UIItemPanelView itemPanelView)
    {
        if (m_IsTransportWindowPanel)
        {
            if (OnItemUse != null)
            {
                OnItemUse(this, null);
            }
        }
        else
        {
            if (InventoryItem != null)
            {
                if (InventoryItem.Usable)
                {
                    // Use returns the price that was paid, and the amount is redrawn at once
                    // before listeners receive that price.
                    ItemPrice itemUsePrice = InventoryItem.Use();
                    UpdateExistingAmount();

                    if (OnItemUse != null)
                    {
                        OnItemUse(this, itemUsePrice);
                    }
                }
                else if (
                    InventoryItem.Item.Type == BaseItem.ItemType.Transport
                    || InventoryItem.Item.Type == BaseItem.ItemType.Wagon
                )
                {
                    if (InventoryItem.Occupied)
                    {
                        // An occupied item with a contract opens the rapid contract window.
                        // Without one, a dummy transport's location is looked up, all windows are
                        // closed, and either that location's shield or the global map button is
                        // highlighted through a delayed action.
                        if (m_Contract != null)
                        {
                            WindowsManager.Instance.OpenWindow("UIRapidContractWindow", m_Contract, true, false);
                        }
                        else
                        {
                            if (InventoryItem.Item.Type == BaseItem.ItemType.Transport)
                            {
                                TransportEngine engine = InventoryItem as TransportEngine;
                                TransportDummy transport = engine.Transport as TransportDummy;

                                if (transport != null)
                                {
                                    UIHUDShieldController shield = LocationManager.Instance
                                        .GetEventLocationShield(transport.LocationItemId);

                                    if (shield != null)
                                    {
                                        WindowsManager.Instance.CloseAllWindows();

                                        DelayedActionController.Instance.SetDelayedAction(
                                            () => Guide.HighlightShield(shield)
                                        );
                                    }
                                    else
                                    {
                                        WindowsManager.Instance.CloseAllWindows();

                                        DelayedActionController.Instance.SetDelayedAction(
                                            () => Guide.HighlightGlobalMapButton()
                                        );
                                    }
                                }
                            }

                            if (InventoryItem.Item.Type == BaseItem.ItemType.Wagon)
                            {
                                TransportWagon wagon = InventoryItem as TransportWagon;
                                TransportDummy transport = wagon.Transport as TransportDummy;

                                if (transport != null)
                                {
                                    UIHUDShieldController shield = LocationManager.Instance
                                        .GetEventLocationShield(transport.LocationItemId);

                                    if (shield != null)
                                    {
                                        WindowsManager.Instance.CloseAllWindows();

                                        DelayedActionController.Instance.SetDelayedAction(
                                            () => Guide.HighlightShield(shield)
                                        );
                                    }
                                    else
                                    {
                                        WindowsManager.Instance.CloseAllWindows();

                                        DelayedActionController.Instance.SetDelayedAction(
                                            () => Guide.HighlightGlobalMapButton()
                                        );
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A free transport in exploitable mode does nothing itself; it only raises
                        // OnExploitChange for the owning list.
                        if (m_UseExploitable
                            && InventoryItem.Item.Type == BaseItem.ItemType.Transport)
                        {
                            if (OnExploitChange != null)
                            {
                                OnExploitChange(gameObject);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Chooses what the information window describes: a proxy's first grouped item, an inventory
    /// slot's item definition, or the inventory item itself.
    /// </summary>
    private void OnInfoButtonClick(UIItemPanelView itemPanelView)
    {
        if (InventoryItem != null)
        {
            if (InventoryItem is InventoryItemProxy)
            {
                UiUtility.ShowObjectInformationWindow(
                    (InventoryItem as InventoryItemProxy).InventoryItems.FirstOrDefault()
                );
            }
            else if (InventoryItem is InventorySlot)
            {
                UiUtility.ShowObjectInformationWindow(InventoryItem.Item);
            }
            else
            {
                UiUtility.ShowObjectInformationWindow(InventoryItem);
            }
        }
    }

    /// <summary>
    /// Only engines reach the exchange window. The engine with the MOGUL id can become the CHRIST
    /// one only while the Christmas location exists and is Working, priced by the target's upgrade
    /// price. The CHRIST one can always go back, priced by its own item data. Any other engine
    /// passes a null target and an empty price, and CheckExchangeEngine decides whether the window
    /// opens.
    /// </summary>
    private void OnSpecialButtonClick(UIItemPanelView itemPanelView)
    {
        if (InventoryItem is TransportEngine)
        {
            TransportEngine engine = InventoryItem as TransportEngine;

            TransportItem toItem;
            Drameren.Pay exchangePrice;

            Location christmasLocation = LocationManager.Instance.FindLocation(Location.CHRISTMAS_ITEM_ID);

            if (
                engine.ItemData.m_itemId == CHRISTMAS_EXCHANGE_ITEM_ID_MOGUL
                && christmasLocation != null
                && christmasLocation.State == LocationState.Working
            )
            {
                toItem = ItemManager.Instance.GetItem(CHRISTMAS_EXCHANGE_ITEM_ID_CHRIST) as TransportItem;
                exchangePrice = toItem.GetUpgradePrice();
            }
            else if (engine.ItemData.m_itemId == CHRISTMAS_EXCHANGE_ITEM_ID_CHRIST)
            {
                toItem = ItemManager.Instance.GetItem(CHRISTMAS_EXCHANGE_ITEM_ID_MOGUL) as TransportItem;
                exchangePrice = engine.ItemData.GetUpgradePrice();
            }
            else
            {
                toItem = null;
                exchangePrice = Drameren.Pay.Empty;
            }

            if (TransportManager.Instance.CheckExchangeEngine(
				                engine,
				                toItem,
				                true
			                                                ))
            {
                UIExchangeEngineWindow.ContextData ctxData = new UIExchangeEngineWindow.ContextData();
                ctxData.m_FromEngine = engine;
                ctxData.m_ToItem = toItem;
                ctxData.m_ExchangePrice = exchangePrice;

                WindowsManager.Instance.OpenWindow("UIExchangeEngineWindow", ctxData, false, false);
            }
        }
    }

    /// <summary>
    /// The text is always written, but for transports the label is visible only when Amount exceeds
    /// 1. For example, Amount 1 hides it and Amount 3 shows it; other item types always show it.
    /// </summary>
    private void UpdateExistingAmount()
    {
        if (PanelView.m_ExistingAmountLabel != null)
        {
            PanelView.m_ExistingAmountLabel.text = LocMan.GetStrFormat("existing_item_amount_label", InventoryItem.Amount);

            if (InventoryItem.Item.Type == BaseItem.ItemType.Transport)
            {
                if (InventoryItem.Amount > 1)
                {
                    PanelView.m_ExistingAmountLabel.gameObject.SetActive(true);
                }
                else
                {
                    PanelView.m_ExistingAmountLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                PanelView.m_ExistingAmountLabel.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Takes durability from the item itself or, for a proxy, from its first grouped item. When a
    /// bar exists it shifts the content 10 units right and sets the bar's value and class colour;
    /// otherwise it resets the offset and hides the bar.
    /// </summary>
    public void RefreshDurabilityBar()
    {
        if (PanelView != null)
        {
            IDamageableTransport damageable = null;

            if (InventoryItem is IDamageableTransport)
            {
                damageable = InventoryItem as IDamageableTransport;
            }
            else if (InventoryItem is InventoryItemProxy)
            {
                object item = (InventoryItem as InventoryItemProxy).InventoryItems.FirstOrDefault();

                if (item is IDamageableTransport)
                {
                    damageable = item as IDamageableTransport;
                }
            }

            if (damageable != null)
            {
                if (PanelView.DurabilityBar != null)
                {
                    PanelView.SetMainContentOffset(new Vector3(10, 0, 0));

                    var durabilityValue = damageable.GetCurrentDurabilityNormalized();
                    PanelView.DurabilityBar.Value = durabilityValue;
                    PanelView.DurabilityBar.Color = TransportDamageUtility.CalculateDurabilityClassColor(
                        durabilityValue
                    );

                    PanelView.DurabilityBar.gameObject.SetActive(true);
                }
                else
                {
                    PanelView.SetMainContentOffset(Vector3.zero);
                }
            }
            else
            {
                PanelView.SetMainContentOffset(Vector3.zero);

                if (PanelView.DurabilityBar != null)
                {
                    PanelView.DurabilityBar.gameObject.SetActive(false);
                }
            }
        }
    }
}
