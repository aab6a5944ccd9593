/*
 * Sell confirmation window. OnOpened takes the item from the context, wires the close and sell
 * buttons, and shows the item's icon, name and a single silver price entry; OnClosed unwires the
 * same handlers. The sell handler may refuse to sell the last train. Otherwise it sells the item,
 * credits silver only if the sale succeeds, and closes the window.
 */
using System;
using UnityEngine;

public class UISellItemWindow : UIBaseWindow
{
    [SerializeField]
    private UIBaseButton m_closeButton;
    
    [SerializeField]
    private UIAllignedGridPlus m_resourceList;
    
    [SerializeField]
    private UIBaseButton m_sellButton;
    
    [SerializeField]
    private UIBaseImage m_sellItemIcon;
    
    [SerializeField]
    private UILabel m_sellItemNameLabel;

    public IInventoryItem SellItem { get; private set; }

    protected override void OnOpened(object context)
    {
        // The context must be an IInventoryItem, because SellItem is used below without a null
        // check.
        SellItem = context as IInventoryItem;
        m_closeButton.OnButtonClick += OnCloseButtonClick;
        m_sellButton.OnButtonClick += OnBuildButtonClick;
        CreateResourceList();
        m_sellItemIcon.TextureId = SellItem.Item.m_itemId;
        m_sellItemNameLabel.text = LocMan.GetStr(SellItem.Item.m_itemNameKey);
    }

    protected override void OnClosed()
    {
        m_closeButton.OnButtonClick -= OnCloseButtonClick;
        m_sellButton.OnButtonClick -= OnBuildButtonClick;
    }

    private int GetGameMoneySellPrice()
    {
        float m_sellFactor = GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.TransportSellFactor);
        float m_realToGameRate = GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.RealToGameMoneyRate);
        // Both prices are converted to silver, scaled by the sell factor and then floored. For
        // example, 1000 silver, 5 real money, rate 100 and factor 0.5 give 500 + 250 = 750.
        return Mathf.FloorToInt(SellItem.Item.m_priceGame * m_sellFactor + SellItem.Item.m_priceReal * m_realToGameRate * m_sellFactor);
    }
    
    private void CreateResourceList()
    {
        Drameren.Tools.DestroyAllChildren(m_resourceList.transform);

        int price = GetGameMoneySellPrice();
        UIResourceItem resourceItem = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
        resourceItem.EnableLack = false;
        resourceItem.EnableLackWithPrice = false;
        resourceItem.EnablePrice = false;
        resourceItem.Init(UIResourceItem.SILVER, price);
        m_resourceList.repositionNow = true;
    }

    private void CloseWindow()
    {
        Close();
    }
    
    private void OnCloseButtonClick(UIBaseControl obj)
    {
        CloseWindow();
    }

    private void OnBuildButtonClick(UIBaseControl obj)
    {
        if (SellItem.Item is TransportItem)
        {
            var transportItem = SellItem.Item as TransportItem;
            if (transportItem == null)
                return;

            if (transportItem.m_transportType == TransportType.Train)
            {
                // With fewer than two trains owned, the sale is refused and an info window opens,
                // while this window stays open.
                if (TransportManager.Instance.GetTrainTransport().Length < 2)
                {
                    var data = new UIInfoWindow.ContextData();
                    data.m_Message = LocMan.GetStr("last_train_message");
                    WindowsManager.Instance.OpenWindow("UIInfoWindow", data);
                    return;
                }
            }  
        }

        // The price is worked out again here and credited only when Sell reports success; the
        // window closes either way.
        if (SellItem.Sell())
            PlayerProfileManager.Instance.AddMoney(GetGameMoneySellPrice(), 0);
        CloseWindow();
    }
}
