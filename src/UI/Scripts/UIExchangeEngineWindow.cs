/*
 * Confirmation window for swapping a transport engine for another item. It shows both items side
 * by side with their names and level ratings, and lists the exchange price as a grid of resource
 * items. OnOpened reads all of this from a ContextData passed as the window context. Pressing
 * upgrade asks TransportManager whether the exchange is allowed, checks that the price can be
 * paid, withdraws it, exchanges the engine and closes the window.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Drameren;

public class UIExchangeEngineWindow : UIBaseWindow, IDefaultButtonContainer
{
    [SerializeField]
    private UIBaseImage m_ItemImage1;

    [SerializeField]
    private UIBaseImage m_ItemImage2;

    [SerializeField]
    private UILabel m_ItemNameLabel1;

    [SerializeField]
    private UILabel m_ItemNameLabel2;

    [SerializeField]
    private UIRating m_ItemRating1;

    [SerializeField]
    private UIRating m_ItemRating2;

    [SerializeField]
    private UIBaseButton m_UpgradeButton;

    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIGridPlus m_ResourceItemGrid;

    private List<UIResourceItem> m_ResourceItems = new List<UIResourceItem>();

    private ContextData m_ContextData;

    /// <summary>
    /// This is exposed through IDefaultButtonContainer, which makes upgrade the default action.
    /// </summary>
    public UIBaseButton DefaultButton
    {
        get
        {
            return m_UpgradeButton;
        }
    }

    protected override void OnOpened(object contextObject)
    {
        base.OnOpened(contextObject);

        // Precondition: the context must be a ContextData with all three fields set.
        m_ContextData = contextObject as ContextData;

        m_ItemImage1.TextureId = m_ContextData.m_FromEngine.ItemData.m_itemId;
        m_ItemImage2.TextureId = m_ContextData.m_ToItem.m_itemId;

        m_ItemNameLabel1.text = LocMan.GetStr(m_ContextData.m_FromEngine.ItemData.m_itemNameKey);
        m_ItemNameLabel2.text = LocMan.GetStr(m_ContextData.m_ToItem.m_itemNameKey);

        m_ItemRating1.SetRating(m_ContextData.m_FromEngine.ItemData.m_itemLevel);
        m_ItemRating2.SetRating(m_ContextData.m_ToItem.m_itemLevel);

        // The grid gets one cell for gold, then one for silver, then one for each item cost with a
        // positive amount. Zero amounts are skipped.
        var upgradePrice = m_ContextData.m_ExchangePrice;

        if (upgradePrice.m_RealMoney > 0)
        {
            CreateResourceItem(UIResourceItem.GOLD, upgradePrice.m_RealMoney);
        }

        if (upgradePrice.m_GameMoney > 0)
        {
            CreateResourceItem(UIResourceItem.SILVER, upgradePrice.m_GameMoney);
        }

        if (upgradePrice.m_Items != null)
        {
            foreach (var itemPrice in upgradePrice.m_Items)
            {
                if (itemPrice.m_Amount > 0)
                {
                    CreateResourceItem(itemPrice.m_ItemId, itemPrice.m_Amount);
                }
            }
        }

        m_ResourceItemGrid.sorted = true;
        m_ResourceItemGrid.Reposition();

        m_UpgradeButton.OnButtonClick += OnUpgradeButtonClicked;
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
    }

    private void OnUpgradeButtonClicked(UIBaseControl sender)
    {
        if (TransportManager.Instance.CheckExchangeEngine(m_ContextData.m_FromEngine, m_ContextData.m_ToItem))
        {
            Exchange(m_ContextData.m_FromEngine, m_ContextData.m_ToItem, m_ContextData.m_ExchangePrice);
        }
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }

    private void Exchange(TransportEngine fromEngine, TransportItem toItem, Pay price)
    {
        // The closure refers to itself through repeat, so it calls Exchange again with the same
        // arguments. It is passed to CheckWithdraw as the retry action.
        Action repeat = null;
        repeat = () =>
        {
            Exchange(fromEngine, toItem, price);
        };

        if (Tools.CheckWithdraw(price, null, null, repeat))
        {
            // The withdrawal is tagged with the transport context and the old engine's item id.
            Tools.Withdraw(m_ContextData.m_ExchangePrice, GameTransactionContextType.transport, fromEngine.ItemData.m_itemId);

            TransportManager.Instance.ExchangeEngine(fromEngine, toItem);

            Close();
        }
    }

    /// <summary>
    /// Instantiates one price cell under the grid, resets its local transform so the grid can lay
    /// it out, and records it in m_ResourceItems.
    /// </summary>
    private UIResourceItem CreateResourceItem(int itemId, int amount)
    {
        var viewPrefab = DynamicContentProvider.Load("prefabs/GUI/Windows/GridItems/UpgradeTransportResourceItem") as GameObject;
        var viewGameObject = Instantiate(viewPrefab) as GameObject;
        viewGameObject.transform.parent = m_ResourceItemGrid.transform;
        viewGameObject.transform.localScale = Vector3.one;
        viewGameObject.transform.localPosition = Vector3.zero;

        var uiResourceItem = viewGameObject.GetComponent<UIResourceItem>();
        uiResourceItem.Init(itemId, amount, true);

        m_ResourceItems.Add(uiResourceItem);
        // Cells are named with zero-padded creation counters such as 001, 002 and 010, so they
        // sort the same way as text and as numbers.
        viewGameObject.name = m_ResourceItems.Count.ToString("D3");

        return uiResourceItem;
    }

    /// <summary>
    /// Input the caller fills in for OnOpened: the engine being replaced, the item it becomes and
    /// the price.
    /// </summary>
    public class ContextData
    {
        public TransportEngine m_FromEngine;

        public TransportItem m_ToItem;

        public Pay m_ExchangePrice;
    }
}
