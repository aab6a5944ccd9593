/*
 * Provides the bottom panels that UIBuyGoldTrainWindow instantiates for crates, plain items and
 * offers. Every panel relays its buy button click as the parameterless OnBuyButtonClick event.
 * Each subclass fills its own content in Initialize. The additional-rewards panel lists
 * non-transport rewards and asks billing for a localized price. The crate panel lists the crate's
 * contents apart from its transport, and the in-game panel lists price resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

#region usings
#endregion

public class UIGoldTrainWindowBottomPanel : MonoBehaviour
{
    public UIBaseButton m_BuyButton = null;

    public event Action OnBuyButtonClick;

    // Use this for initialization
    private void Start()
    {
        // The subscription happens in Start, after the window has called Initialize and added its
        // handler, and is skipped when no button is assigned.
        if (m_BuyButton != null)
        {
            m_BuyButton.OnButtonClick += OnBuyButtonClicked;    
        }
    }

    private void OnBuyButtonClicked(UIBaseControl obj)
    {
        if (OnBuyButtonClick != null)
        {
            OnBuyButtonClick();
        }
    }
	
    /// <summary>
    /// The base panel ignores its context; subclasses cast it to the type they expect.
    /// </summary>
    public virtual void Initialize(object context){}
}

public class UIGoldTrainWindowBottomPanelAdditionalRewards : UIGoldTrainWindowBottomPanel
{
    [SerializeField] private UIGoldTrainWindowBottomPanelAdditionalRewardsItem m_ScrollItemTemplate = null;
    [SerializeField] private UIAllignedGridPlus m_ScrollGrid = null;
    [SerializeField] private UILabel m_BuyButtonLabel = null;
    
    private NewOffer m_Offer;

    /// <summary>
    /// One template copy is made per reward that resolves to a non-transport item, each hooked to
    /// the grid's draggable panel. Both the product id and its parent are requested from billing
    /// when set.
    /// </summary>
    public override void Initialize(object context)
    {
        m_Offer = context as NewOffer;

        var rewards = m_Offer.RewardItems.Where(ri =>
        {
            var item = PrefabData<ItemManager>.Instance.GetItem(ri.m_ItemId);
            return item != null && !(item is TransportItem);
        }).ToArray();

        foreach (var reward in rewards)
        {
            var item = Instantiate(m_ScrollItemTemplate);
            item.transform.parent = m_ScrollGrid.transform;
            item.gameObject.SetActive(true);
            item.GetComponent<UIDragPanelContents>().draggablePanel = m_ScrollGrid.GetComponent<UIDraggablePanel>();
            item.InitWithItemId(reward.m_ItemId);
        }

        m_ScrollGrid.repositionNow = true;
        m_BuyButtonLabel.text = LocMan.GetStr("buy_button");

        var ids = new List<string>();
        if (!string.IsNullOrEmpty(m_Offer.InAppPriceProductId))
        {
            ids.Add(m_Offer.InAppPriceProductId);
        }

        if (!string.IsNullOrEmpty(m_Offer.InAppPriceProductIdParent))
        {
            ids.Add(m_Offer.InAppPriceProductIdParent);
        }

        if (ids.Count > 0)
        {
            BillingManager.Instance.RequestProducts(ids, UpdatePriceLabels);
        }
    }

    /// <summary>
    /// Only the offer's own product id changes the label; the button keeps the plain "buy_button"
    /// text when billing returns no match.
    /// </summary>
    private void UpdatePriceLabels(List<BillingProduct> products)
    {
        var subProduct = !string.IsNullOrEmpty(m_Offer.InAppPriceProductId) 
            ? products.FirstOrDefault(arg => arg.Id == m_Offer.InAppPriceProductId) 
            : null;

        if (subProduct != null)
        {
            m_BuyButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", subProduct.FormattedPrice);
        }
    }
}

public class UIGoldTrainWindowBottomPanelAdditionalRewardsItem : MonoBehaviour
{
    [SerializeField] private UIBaseImage m_WagonSprite = null;

    public void InitWithItemId(int itemId)
    {
        m_WagonSprite.TextureId = itemId;
    }
}

public class UIGoldTrainWindowBottomPanelCrate : UIGoldTrainWindowBottomPanel
{
    [SerializeField] private UIGoldTrainWindowBottomPanelAdditionalRewardsItem m_ItemPrefab = null;
    public UIGoldTrainWindowBottomPanelAdditionalRewardsItem ItemPrefab { get { return m_ItemPrefab; } }
    [SerializeField] private UIAllignedGridPlus m_ScrollGrid = null;
    public UIAllignedGridPlus ScrollGrid { get { return m_ScrollGrid; } }

    /// <summary>
    /// List.Remove drops the first occurrence of the transport id, which the window shows as the
    /// main item. The price is shown only when the button is a UIPurchaseButton, and any other
    /// context leaves the panel empty.
    /// </summary>
    public override void Initialize(object context)
    {
        if (context is CrateItem)
        {
            var crate = context as CrateItem;
            var items = crate.GetContainingItemIds();
            var transport = crate.GetContainingTransportItem();
            if (transport != null)
            {
                items.Remove(transport.m_itemId);
            }
            
            foreach (var item in items)
            {
                var itemGo = Instantiate(ItemPrefab);
                itemGo.transform.parent = m_ScrollGrid.transform;
                itemGo.gameObject.SetActive(true);
                itemGo.GetComponent<UIDragPanelContents>().draggablePanel = m_ScrollGrid.GetComponent<UIDraggablePanel>();
                itemGo.InitWithItemId(item);
            }

            m_ScrollGrid.repositionNow = true;

            m_BuyButton.Caption = LocMan.GetStr("buy_button");
            var purchaseButton = m_BuyButton as UIPurchaseButton;
			if (purchaseButton != null)
			{
			    purchaseButton.Display(crate.GetPrice());
			}
        }
    }
}

public class UIGoldTrainWindowBottomPanelInGame : UIGoldTrainWindowBottomPanel
{
    public UIAllignedGridPlus m_ResourceList = null;

    public BaseItem ItemData { get; private set; }

    public override void Initialize(object context)
    {
        ItemData = context as BaseItem;

        CreateResourceList(m_ResourceList);
    }

    /// <summary>
    /// Clears m_ResourceList, then adds one entry for gold and one for silver when each is above
    /// zero, plus one for every price item with a positive amount, e.g. a price of 0 gold and 500
    /// silver yields one silver entry.
    /// </summary>
    private void CreateResourceList(UIAllignedGridPlus resourceList)
    {
        Tools.DestroyAllChildren(m_ResourceList.transform);

        Pay price = ItemData.GetPrice();

        // Gold
        if (price.m_RealMoney > 0)
        {
            UIResourceItem resourceItem = Tools.CreateResourceItem(resourceList.gameObject, "ResourceItem");
            resourceItem.EnableLackWithPrice = false;
            resourceItem.Init(UIResourceItem.GOLD, price.m_RealMoney, true);
        }

        // Silver
        if (price.m_GameMoney > 0)
        {
            UIResourceItem resourceItem = Tools.CreateResourceItem(resourceList.gameObject, "ResourceItem");
            resourceItem.EnableLackWithPrice = false;
            resourceItem.Init(UIResourceItem.SILVER, price.m_GameMoney, true);
        }

        // Items
        foreach (ItemPrice itemPrice in price.m_Items)
        {
            if (itemPrice.m_Amount > 0)
            {
                UIResourceItem resourceItem = Tools.CreateResourceItem(resourceList.gameObject, "ResourceItem");
                resourceItem.EnableLackWithPrice = false;
                resourceItem.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
            }
        }

        resourceList.repositionNow = true;
    }
}
