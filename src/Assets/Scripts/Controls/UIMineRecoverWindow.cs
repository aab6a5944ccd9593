/*
 * Lets the player restore a mine's resources with an item whose m_ResorePercent is above zero.
 * OnOpened collects every such AdministratorItem from ItemManager into m_EngineerItems, and those
 * the player holds into m_EngineerSlots. The first entry of these lists drives the text, image,
 * price and restore amount. With no held item the window shows the ask and buy buttons at
 * m_MaxSize; otherwise it shows only the recover button at m_MinSize. Recovering or buying
 * withdraws the cost, restores a fraction of ResourceCapacity and closes. CallEvent lets test
 * scripts press whichever restore button is visible.
 */
using LorvoRiaUtils.Enumerations;
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIMineRecoverWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_RecoverButton;

    [SerializeField]
    private UIBaseButton m_AskButton;

    [SerializeField]
    private UIBaseButton m_BuyButton;

    [SerializeField]
    private UIGridPlus m_Grid;

    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIBaseButton m_CloseBackground;

    [SerializeField]
    private UIBaseImage m_ItemImage;

    [SerializeField]
    private UILabel m_WindowLabel;

    [SerializeField]
    private GameObject m_ResizeObject;

    [SerializeField]
    private Vector3 m_MinSize;

    [SerializeField]
    private Vector3 m_MaxSize;

    [SerializeField]
    private UILabel m_BuyButtonLabel;

    /// <summary>
    /// Held slots (Amount &gt; 0) of restore items, in the order ItemManager returns them. An empty
    /// list switches the window to its ask/buy layout.
    /// </summary>
    private List<InventorySlot> m_EngineerSlots = new List<InventorySlot>();

    /// <summary>
    /// All restore items known to ItemManager, owned or not; index 0 supplies the text, price and
    /// restore percent for both paths.
    /// </summary>
    private List<AdministratorItem> m_EngineerItems = new List<AdministratorItem>();

    public MineLogic m_Mine
    {
        get;
        private set;
    }

    public UIBaseButton DefaultButton
    {
        get
        {
            return this.m_RecoverButton;
        }
    }

    protected override void OnOpened(object context)
    {
        this.m_Mine = (context as MineLogic);
        this.m_CloseBackground.OnButtonClick += new Action<UIBaseControl>(this.OnCloseButtonPressed);
        this.m_CloseButton.OnButtonClick += new Action<UIBaseControl>(this.OnCloseButtonPressed);
        this.m_RecoverButton.OnButtonClick += new Action<UIBaseControl>(this.OnRecoverButtonClick);
        this.m_AskButton.OnButtonClick += new Action<UIBaseControl>(this.OnAskButtonClicked);
        this.m_BuyButton.OnButtonClick += new Action<UIBaseControl>(this.OnBuyButtonClick);
        // Only items with a positive restore percent qualify.
        IEnumerable<AdministratorItem> items = PrefabData<ItemManager>.Instance.GetItems<AdministratorItem>(true).Where((AdministratorItem x) => x.m_ResorePercent > 0f);
        foreach (AdministratorItem item in items)
        {
            this.m_EngineerItems.Add(item);
            InventorySlot slot = InventoryManager.Instance.GetSlot(item.m_itemId);
            // A missing slot or a zero amount still keeps the item in m_EngineerItems, so it can
            // be bought.
            if (slot != null && slot.Amount > 0)
            {
                this.m_EngineerSlots.Add(slot);
            }
        }
        // With no restore items at all, the label, image and buy caption keep their prefab values.
        if (this.m_EngineerItems.Count > 0)
        {
            // The percent is scaled for display: an m_ResorePercent of 0.25 is shown as 25.
            this.m_WindowLabel.text = LocMan.GetStrFormat("restore_mine_window_text", new object[]
                        {
                            this.m_EngineerItems[0].m_ResorePercent * 100f,
                            LocMan.GetStr(this.m_EngineerItems[0].m_itemNameKey)
                        });
            this.m_ItemImage.TextureId = this.m_EngineerItems[0].m_itemId;
            this.m_BuyButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", new object[]
                                {
                                    this.m_EngineerItems[0].m_priceReal
                                });
        }
        this.m_AskButton.gameObject.SetActive(this.m_EngineerSlots.Count == 0);
        this.m_BuyButton.gameObject.SetActive(this.m_EngineerSlots.Count == 0);
        this.m_RecoverButton.gameObject.SetActive(this.m_EngineerSlots.Count != 0);
        this.m_Grid.Reposition();
        // Scale switches between the two serialized sizes; m_MaxSize is used when the ask and buy
        // buttons are shown.
        this.m_ResizeObject.transform.localScale = ((this.m_EngineerSlots.Count == 0) ? this.m_MaxSize : this.m_MinSize);
    }

    /// <summary>
    /// Buys the first restore item and applies it at once. CheckWithdraw gates the payment, then
    /// the cost is withdrawn and reported to statistics.
    /// </summary>
    private void OnBuyButtonClick(UIBaseControl obj)
    {
        if (this.m_EngineerItems.Count <= 0)
        {
            return;
        }
        Pay price = this.m_EngineerItems[0].GetPrice();
        if (!Tools.CheckWithdraw(price, null, null, null, null, null))
        {
            return;
        }
        // PurchasedMoneyReal is read before Withdraw; the absolute change across the withdrawal is
        // passed to ReportShopPurchase as its last argument.
        int purchasedMoneyReal = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(price, GameTransactionContextType.mine, this.m_Mine.ItemData.m_itemId);
        StatisticsManager.Instance.ReportShopPurchase(this.m_EngineerItems[0].m_itemId.ToString(), this.m_EngineerItems[0].StatisticsName, "shop", 1, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedMoneyReal));
        // The restore amount rounds up: a capacity of 150 with percent 0.25 gives 37.5, so 38 is
        // recovered.
        this.m_Mine.Recover(Mathf.CeilToInt((float)this.m_Mine.ResourceCapacity * this.m_EngineerItems[0].m_ResorePercent));
        this.Close();
    }

    private void OnRecoverButtonClick(UIBaseControl obj)
    {
        // Withdraws one unit of the first held restore item. The restore amount uses
        // m_EngineerItems[0]'s percent with the same rounding as the buy path.
        if (this.m_EngineerSlots.Count() > 0)
        {
            ItemPrice price = new ItemPrice(this.m_EngineerSlots[0].ItemId, 1);
            Pay pay = new Pay
            {
                m_Items = new ItemPrice[]
				                {
					                price
				                }
            };
            Tools.Withdraw(pay, GameTransactionContextType.mine, this.m_Mine.ItemData.m_itemId);
            this.m_Mine.Recover(Mathf.CeilToInt((float)this.m_Mine.ResourceCapacity * this.m_EngineerItems[0].m_ResorePercent));
            this.Close();
        }
    }

    private void OnAskButtonClicked(UIBaseControl sender)
    {
        // The window closes before the ask request is sent.
        this.Close();
        GiftManager.Instance.SendAskRequest();
    }

    private void OnCloseButtonPressed(UIBaseControl obj)
    {
        ActionQueue.CancelActionQueue();
        this.Close();
    }

    /// <summary>
    /// Test-script hook that handles only ComponentId.ButtonRestore and returns false for any other
    /// component. The event name is sent as a Unity message to the recover button when it is
    /// active, else to the buy button.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier != ComponentId.ButtonRestore)
        {
            return false;
        }
        if (this.m_RecoverButton.gameObject.activeSelf)
        {
            this.m_RecoverButton.SendMessage(eventIdentifier.GetStringValue());
        }
        else
        {
            this.m_BuyButton.SendMessage(eventIdentifier.GetStringValue());
        }
        return true;
    }
}
