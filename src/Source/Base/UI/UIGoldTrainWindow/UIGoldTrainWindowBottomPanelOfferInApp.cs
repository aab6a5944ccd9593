/*
 * Fills the bottom panel of a gold train offer that is bought with a real-money in-app purchase.
 * Initialize reads the NewOffer context and resolves its first reward item into ItemData. It then
 * shows a countdown, a remaining/original counter or neither, picks one of two in-app labels from
 * the item's real price, asks the billing manager for store prices, and builds the resource list
 * from the item's price. When the billing manager returns products, UpdatePriceLabels writes
 * localized prices into the buy button and the label that Initialize chose, so m_InAppLabel is
 * always set before the request goes out.
 */
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIGoldTrainWindowBottomPanelOfferInApp : UIGoldTrainWindowBottomPanel {
    public UIAllignedGridPlus m_ResourceList;
    public GameObject m_ContaiterTimer;
    public GameObject m_ContaiterAmount;
    public UILabel m_AmountLabel;
    public UITimer m_Timer;
    public UILabel m_BuyButtonLabel;
    public UILabel m_InAppLabelWithGold;
    public UILabel m_InAppLabelWithoutGold;
    public GameObject m_InAppDisplay;

    /// <summary>
    /// Offer from the context, kept so the asynchronous price callback can read its product ids.
    /// </summary>
    private NewOffer m_Offer;
    /// <summary>
    /// Whichever of the two in-app labels Initialize made visible; UpdatePriceLabels writes its
    /// price text here.
    /// </summary>
    private UILabel m_InAppLabel;

    /// <summary>
    /// Item of the offer's first reward; its real price picks the label and its full price fills
    /// the resource list.
    /// </summary>
    public BaseItem ItemData { get; private set; }

    public override void Initialize(object context) {
        m_Offer = context as NewOffer;

        var rewardItemPrice = m_Offer.RewardItems.FirstOrDefault();
        // A plain caption is set first so the button has text until store prices arrive and
        // UpdatePriceLabels replaces it.
        m_BuyButtonLabel.text = LocMan.GetStr("buy_button");
        if ( rewardItemPrice != null ) {
            ItemData = PrefabData<ItemManager>.Instance.GetItem(rewardItemPrice.m_ItemId);
        }

        // The countdown wins over the counter: an offer with time left shows only the timer. With
        // no time left, RemainingAmount 3 and OriginalAmount 10 show "3/10".
        if ( m_Offer.RemainTime > 0 ) {
            m_ContaiterTimer.SetActive(true);
            m_ContaiterAmount.SetActive(false);
            // The time is passed once here; nothing in this class updates it afterwards.
            m_Timer.UpdateTime(m_Offer.GetRemainingTime());
        }
        else if ( m_Offer.OriginalAmount > 0 ) {
            m_ContaiterTimer.SetActive(false);
            m_ContaiterAmount.SetActive(true);
            m_AmountLabel.text = string.Format("{0}/{1}", m_Offer.RemainingAmount, m_Offer.OriginalAmount);
        }
        else {
            m_ContaiterTimer.SetActive(false);
            m_ContaiterAmount.SetActive(false);
        }

        // A positive real price shows the in-app display and the "with gold" label; zero or less
        // hides the display and uses the "without gold" label.
        if ( ItemData.m_priceReal > 0 ) {
            m_InAppDisplay.SetActive(true);
            m_InAppLabelWithGold.gameObject.SetActive(true);
            m_InAppLabelWithoutGold.gameObject.SetActive(false);
            m_InAppLabel = m_InAppLabelWithGold;
        }
        else {
            m_InAppDisplay.SetActive(false);
            m_InAppLabelWithGold.gameObject.SetActive(false);
            m_InAppLabelWithoutGold.gameObject.SetActive(true);
            m_InAppLabel = m_InAppLabelWithoutGold;
        }

        // Both ids go in one request and empty ids are skipped; if both are empty, no request is
        // made and the labels keep their default text.
        var productIds = new List<string>();
        if ( !string.IsNullOrEmpty(m_Offer.InAppPriceProductId) ) {
            productIds.Add(m_Offer.InAppPriceProductId);
        }
        if ( !string.IsNullOrEmpty(m_Offer.InAppPriceProductIdParent) ) {
            productIds.Add(m_Offer.InAppPriceProductIdParent);
        }
        if ( productIds.Count > 0 ) {
            BillingManager.Instance.RequestProducts(productIds, UpdatePriceLabels);
        }

        CreateResourceList(m_ResourceList);
    }

    /// <summary>
    /// Old entries are removed first so that initializing again does not stack them. Then one entry
    /// is added for each positive part of the price: gold for real money, silver for game money,
    /// then every item with a positive amount.
    /// </summary>
    private void CreateResourceList(UIAllignedGridPlus resourceList) {
        m_ResourceList.transform.DestroyAllChildren();

        var itemPrice = ItemData.GetPrice();
        if ( itemPrice.m_RealMoney > 0 ) {
            var resourceItem = Tools.CreateResourceItem(resourceList.gameObject);
            resourceItem.EnableLackWithPrice = false;
            resourceItem.Init(UIResourceItem.GOLD, itemPrice.m_RealMoney);
        }
        if ( itemPrice.m_GameMoney > 0 ) {
            var resourceItem = Tools.CreateResourceItem(resourceList.gameObject);
            resourceItem.EnableLackWithPrice = false;
            resourceItem.Init(UIResourceItem.SILVER, itemPrice.m_GameMoney);
        }
        foreach ( var itemItemPrice in itemPrice.m_Items ) {
            if ( itemItemPrice.m_Amount > 0 ) {
                var resourceItem = Tools.CreateResourceItem(resourceList.gameObject);
                resourceItem.EnableLackWithPrice = false;
                resourceItem.Init(itemItemPrice.m_ItemId, itemItemPrice.m_Amount);
            }
        }
        // Asks the grid to lay out the newly added children.
        resourceList.repositionNow = true;
    }

    /// <summary>
    /// Both products are matched by id. If the special product is missing from the reply, nothing
    /// changes. With both products, the label shows the regular and the special price; with only
    /// the special product, the simple text is used.
    /// </summary>
    private void UpdatePriceLabels(List<BillingProduct> products) {
        var specialProduct = string.IsNullOrEmpty(m_Offer.InAppPriceProductId) ? null : products.FirstOrDefault(arg => arg.Id == m_Offer.InAppPriceProductId);
        var regularProduct = string.IsNullOrEmpty(m_Offer.InAppPriceProductIdParent) ? null : products.FirstOrDefault(arg => arg.Id == m_Offer.InAppPriceProductIdParent);

        if ( specialProduct != null ) {
            m_BuyButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", specialProduct.FormattedPrice);
            if ( regularProduct != null ) {
                m_InAppLabel.text = LocMan.GetStrFormat("buy_gold_window_inapp_train", regularProduct.FormattedPrice, specialProduct.FormattedPrice);
            } else {
                m_InAppLabel.text = LocMan.GetStrFormat("buy_gold_window_simple_inapp_train", specialProduct.FormattedPrice);
            }
        }
    }
}
