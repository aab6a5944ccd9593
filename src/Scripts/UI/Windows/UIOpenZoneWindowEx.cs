/*
 * Lets the player unlock a global-map zone. It shows the zone's description, a character portrait
 * and name, the lock requirements (items, transport, user rating, city level) and one purchase
 * entry per positive price. Opening takes a ContextData holding the zone; Refresh fills every
 * section and then repositions both grids. Buying checks that the zone can open and the price can
 * be withdrawn, then withdraws it, reports the purchase, opens the zone and closes the window. The
 * details button opens the zone content window, and two public methods serve scripted guides and
 * test events.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using LorvoRiaUtils.Enumerations;

public class UIOpenZoneWindowEx : UIBaseWindow, ITestScriptEntity
{
    #region Internal

    /// <summary>
    /// Open context for this window. m_Zone must be set because every refresh step dereferences it.
    /// </summary>
    public class ContextData
    {
        public GlobalMapZone m_Zone;
    }

    #endregion

    #region Inspector

    [SerializeField]
    private UIResourceItem m_ResourceItemPrefab;

    [SerializeField] 
    private UIZonePurchaseItem m_PurchaseItemPrefab;

    [SerializeField]
    private UIGridPlus m_ResourceGrid;

    [SerializeField]
    private UIGridPlus m_PurchaseGrid;

    [SerializeField]
    private UIBaseButton m_DetailsButton;

    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UILabel m_DescriptionLabel;

    [SerializeField]
    private UILabel m_CityLevelLabel;

    [SerializeField]
    private UILabel m_CharacterLabel;
    
    [SerializeField]
    private Transform m_CharacterContainer;

    #endregion

    private GlobalMapZone m_Zone;

    #region UIBaseWindow

    protected override void OnOpened(object baseContext)
    {
        base.OnOpened(baseContext);

        // The context must be a ContextData. Any other object makes the cast null, and the next
        // line throws.
        ContextData data = baseContext as ContextData;
        m_Zone = data.m_Zone;

        Refresh();

        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_DetailsButton.OnButtonClick += OnDetailsButtonClicked;
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        
        // Unity's implicit bool is false for destroyed objects, so unsubscribing is skipped when a
        // button is already gone during teardown.
        if (m_CloseButton)
        {
            m_CloseButton.OnButtonClick -= OnCloseButtonClicked;
        }

        if (m_DetailsButton)
        {
            m_DetailsButton.OnButtonClick -= OnDetailsButtonClicked;
        }
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Both grids are repositioned only after every section has created its entries.
    /// </summary>
    private void Refresh()
    {
        m_DescriptionLabel.text = LocMan.GetStr(m_Zone.Item.m_itemDescriptionKey);
        RefreshCharacter();
        RefreshRequiredItems();
        RefreshPurchaseSection();
        m_ResourceGrid.Reposition();
        m_PurchaseGrid.Reposition();
    }

    private void RefreshCharacter()
    {
        // Builds the character half-figure in the container. The label gets the localized name
        // only when the id resolves to a CharacterItem; otherwise it is cleared.
        CharacterUtility.CreateCharacterHalf(m_CharacterContainer, m_Zone.Item.m_CharacterItemId);

        var item = PrefabData<ItemManager>.Instance.GetItem(m_Zone.Item.m_CharacterItemId) as CharacterItem;
        if (item != null)
        {
            m_CharacterLabel.text = LocMan.GetStr(item.m_itemNameKey);
        }
        else
        {
            m_CharacterLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// Rebuilds the requirement entries. CreateResourceItem registers each new entry in
    /// m_ResourcesItems, so only the destroy-and-clear happens here. Each entry shows its required
    /// value with lack display enabled.
    /// </summary>
    private void RefreshRequiredItems()
    {
        for (int i = 0; i < m_ResourcesItems.Count; ++i)
        {
            Destroy(m_ResourcesItems[i].gameObject);
        }
        m_ResourcesItems.Clear();

        #region ShowPrice

        if (m_Zone.Item.m_LockParametersEx != null)
        {
            if (m_Zone.Item.m_LockParametersEx.ContainsItems)
            {
                foreach (var item in m_Zone.Item.m_LockParametersEx.m_Items)
                {
                    UIResourceItem resourceItem = CreateResourceItem();
                    resourceItem.name = "00_Resource";
                    resourceItem.Init(item.m_Id, item.m_Value, true);
                    resourceItem.EnableLack = true;
                }
            }

            if (m_Zone.Item.m_LockParametersEx.ContainsTransport)
            {
                foreach (var containerValue in m_Zone.Item.m_LockParametersEx.m_Transport)
                {
                    int transportTypeId;

                    // Transport id 2 maps to water and 3 to air; every other id falls back to
                    // train.
                    if (containerValue.m_Id == 2)
                    {
                        transportTypeId = UIResourceItem.WATER_TRANSPORT;
                    }
                    else if (containerValue.m_Id == 3)
                    {
                        transportTypeId = UIResourceItem.AIR_TRANSPORT;
                    }
                    else
                    {
                        transportTypeId = UIResourceItem.TRAIN_TRANSPORT;
                    }

                    UIResourceItem resourceItem = CreateResourceItem();
                    resourceItem.name = "01_Transport";
                    resourceItem.EnableLack = true;
                    resourceItem.Init(transportTypeId, containerValue.m_Value, true);
                }
            }

            if (m_Zone.Item.m_LockParametersEx.ContainsUserRating)
            {
                UIResourceItem resourceItem = CreateResourceItem();
                resourceItem.name = "02_UserRating";
                resourceItem.Init(UIResourceItem.USER_RATING, m_Zone.Item.m_LockParametersEx.m_UserRating, true);
                resourceItem.EnableLack = true;
            }
        }

        // Only the first city-level entry is used: its id selects the city and its value fills the
        // formatted label. The label is blank when there are no lock parameters, no city level, or
        // no matching city.
        if (m_Zone.Item.m_LockParametersEx != null && m_Zone.Item.m_LockParametersEx.ContainsCityLevel)
        {
            var city = CityScreenManager.Instance.GetCity(m_Zone.Item.m_LockParametersEx.m_CityLevel[0].m_Id);
            if (city != null)
            {
                m_CityLevelLabel.text = LocMan.GetStrFormat("open_zone_window_city_level_label",
                    LocMan.GetStr(city.m_item.m_itemNameKey),
                    m_Zone.Item.m_LockParametersEx.m_CityLevel[0].m_Value);
            }
            else
            {
                m_CityLevelLabel.text = string.Empty;
            }
        }
        else
        {
            m_CityLevelLabel.text = string.Empty;
        }
        
        #endregion
    }

    /// <summary>
    /// Adds a silver entry for a positive game price and a gold entry for a positive real price; a
    /// zero or negative price adds nothing. Click handlers are attached to the entry instances,
    /// which the next refresh destroys.
    /// </summary>
    private void RefreshPurchaseSection()
    {
        for (int i = 0; i < m_PurchaseItems.Count; ++i)
        {
            Destroy(m_PurchaseItems[i].gameObject);
        }
        m_PurchaseItems.Clear();

        if (m_Zone != null)
        {
            if (m_Zone.Item.m_priceGame > 0)
            {
                var purchaseItem = CreatePurchaseItem();
                purchaseItem.name = "00 Silver";
                purchaseItem.PurchaseButtonClicked += OnPurchaseSilverButtonClicked;
                purchaseItem.Refresh(UIResourceItem.SILVER, m_Zone.Item.m_priceGame);
            }

            if (m_Zone.Item.m_priceReal > 0)
            {
                var purchaseItem = CreatePurchaseItem();
                purchaseItem.name = "01 Gold";
                purchaseItem.PurchaseButtonClicked += OnPurchaseGoldButtonClicked;
                purchaseItem.Refresh(UIResourceItem.GOLD, m_Zone.Item.m_priceReal);
            }
        }
    }

    #endregion

    #region Events

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }

    private void OnDetailsButtonClicked(UIBaseControl sender)
    {
        // Passes the zone itself rather than a ContextData, because UIOpenZoneContentWindow casts
        // its context to GlobalMapZone.
        WindowsManager.Instance.OpenWindow("UIOpenZoneContentWindow", m_Zone, false, false);
    }
    
    private void OnPurchaseGoldButtonClicked(UIZonePurchaseItem sender)
    {
        if (m_Zone != null)
        {
            Purchase(new Drameren.Pay { m_RealMoney = m_Zone.Item.m_priceReal });
        }
    }

    private void OnPurchaseSilverButtonClicked(UIZonePurchaseItem sender)
    {
        if (m_Zone != null)
        {
            Purchase(new Drameren.Pay { m_GameMoney = m_Zone.Item.m_priceGame });
        }
    }

    /// <summary>
    /// Does nothing unless the zone can be opened and the price can be withdrawn. Purchased real
    /// money is read before and after the withdraw, and the absolute difference is reported; for
    /// example, 10 before and 7 after reports 3. The zone is opened and the window closed only
    /// after the withdraw.
    /// </summary>
    private void Purchase(Drameren.Pay price)
    {
        if (m_Zone.CanOpen(true))
        {
            if (Drameren.Tools.CheckWithdraw(price))
            {
                int purchaseMoneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;

                Drameren.Tools.Withdraw(price, GameTransactionContextType.zone, m_Zone.m_itemId);

                StatisticsManager.Instance.ReportMapZoneOpen(m_Zone.Item.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchaseMoneyBefore));

                m_Zone.Open();
                Close();

                SoundManager.Instance.PlaySound("sfx_021");
            }
        }
    }
    #endregion

    #region Purchases

    private List<UIZonePurchaseItem> m_PurchaseItems = new List<UIZonePurchaseItem>();

    #endregion

    #region Resources

    private List<UIResourceItem> m_ResourcesItems = new List<UIResourceItem>();

    #endregion

    #region Builders

    /// <summary>
    /// Local position and scale are reset after parenting because transform.parent keeps world
    /// values. The entry is registered in m_ResourcesItems here, so callers do not add it.
    /// </summary>
    private UIResourceItem CreateResourceItem()
    {
        UIResourceItem newObject = Instantiate(m_ResourceItemPrefab) as UIResourceItem;
        newObject.transform.parent = m_ResourceGrid.transform;
        newObject.transform.localPosition = Vector3.zero;
        newObject.transform.localScale = Vector3.one;
        m_ResourcesItems.Add(newObject);
        return newObject;
    }

    private UIZonePurchaseItem CreatePurchaseItem()
    {
        UIZonePurchaseItem newObject = Instantiate(m_PurchaseItemPrefab) as UIZonePurchaseItem;
        newObject.transform.parent = m_PurchaseGrid.transform;
        newObject.transform.localPosition = Vector3.zero;
        newObject.transform.localScale = Vector3.one;
        m_PurchaseItems.Add(newObject);
        return newObject;
    }

    #endregion

    #region Test Script Entity

    /// <summary>
    /// Guide hook. If the shown zone's id is not in IDs, the action queue is cancelled; otherwise
    /// every purchase entry carrying a BaseGuide shows its guide.
    /// </summary>
    public void ShowOpenZoneGuide(int[] IDs)
    {
        if (!IDs.Contains(m_Zone.Item.m_itemId))
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        for (int i = 0; i < m_PurchaseItems.Count; ++i)
        {
            BaseGuide guide = m_PurchaseItems[i].GetComponent<BaseGuide>();
            if (guide != null)
            {
                guide.ShowGuide();
            }
        }
    }

    /// <summary>
    /// Handles only the territory purchase component. It sends the event's string value as a
    /// message to the purchase button of whichever UIZonePurchaseItem FindObjectOfType returns, and
    /// returns true only when one was found.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonPurshaseTerritory)
        {
            UIZonePurchaseItem button = FindObjectOfType<UIZonePurchaseItem>();
            if (button != null)
            {
                button.GetPurchaseButton().SendMessage(eventIdentifier.GetStringValue());
                return true;
            }

            return false;
        }

        return false;
    }

    #endregion
}
