/*
 * Shows what a mine's next upgrade adds and what it costs, and for item costs offers a way to find
 * the items. OnOpened takes the MineLogic from the context and subscribes the buttons. AddInfo
 * compares the current and next MineItem to fill the info label, then CreateResourceList builds
 * the clock, currency and item-price entries and resizes the layout. AddInfo must run first
 * because it enables or disables m_BackgroundResizer and may set its height, which
 * CreateResourceList reads for the label width and the resizer pass. The upgrade button goes
 * through Tools.CheckWithdraw; a shortage or a find button may open the level-4 help window with
 * two guide routes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

public class UIMineUpgradeWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_closeButton;

    [SerializeField]
    private UIBaseButton m_upgradeButton;

    [SerializeField]
    private UIAllignedGridPlus m_resourceList;

    [SerializeField]
    private UILabel m_InfoLabel;

    [SerializeField]
    private GameObject m_InfoBackground;

    [SerializeField]
    private UIResizer m_BackgroundResizer;

    [SerializeField]
    private GameObject m_Time;

    [SerializeField]
    private List<UISprite> m_resizeBackgrounds;

    [SerializeField]
    private List<GameObject> m_resizeObjects;

    /// <summary>
    /// True when AddInfo produced any text; it switches the info background, the label and the
    /// background resizer.
    /// </summary>
    private bool m_ShowInfo;

    private MineLogic m_mine;

    public UIBaseButton DefaultButton
    {
        get
        {
            return this.m_upgradeButton;
        }
    }

    protected override void OnOpened(object context)
    {
        this.m_mine = (context as MineLogic);
        this.m_closeButton.OnButtonClick += new Action<UIBaseControl>(this.OnCloseButtonClick);
        this.m_upgradeButton.OnButtonClick += new Action<UIBaseControl>(this.OnUpgradeButtonClick);
        this.AddInfo();
        this.CreateResourceList();
    }

    private void AddInfo()
    {
        // With no mine or no next level, the info widgets keep their prefab state.
        if (this.m_mine == null || this.m_mine.NextItemData == null)
        {
            return;
        }
        MineItem itemData = this.m_mine.ItemData;
        MineItem nextItemData = this.m_mine.NextItemData;
        string text = string.Empty;
        // Counts the contracts listed on each level whose own level is at most that mine level; a
        // higher count at the next level adds the more-contracts line.
        int currentContractCount = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(itemData.m_contractIds).Count((ContractItem x) => x.m_itemLevel <= itemData.m_itemLevel);
        int nextContractCount = PrefabData<ItemManager>.Instance.GetItems<ContractItem>(nextItemData.m_contractIds).Count((ContractItem x) => x.m_itemLevel <= nextItemData.m_itemLevel);
        if (nextContractCount > currentContractCount)
        {
            text += LocMan.GetStr("mine_upgrade_window_more_contracts");
        }
        // A higher next capacity adds the more-stock line. A next capacity of 0 that differs from
        // the current one adds the infinite-stock line instead. Example: 500 to 800 gives more
        // stock, 500 to 0 gives infinite stock, and 500 to 500 adds nothing.
        if (nextItemData.m_capacity > itemData.m_capacity)
        {
            // Lines are joined with a newline only when text already holds one.
            if (!string.IsNullOrEmpty(text))
            {
                text += "\n";
            }
            text += LocMan.GetStr("mine_upgrade_window_more_stock");
        }
        else if (nextItemData.m_capacity != itemData.m_capacity && nextItemData.m_capacity == 0)
        {
            if (!string.IsNullOrEmpty(text))
            {
                text += "\n";
            }
            text += LocMan.GetStr("mine_upgrade_window_infinite_stock");
        }
        this.m_InfoLabel.text = text;
        this.m_ShowInfo = !string.IsNullOrEmpty(text);
        this.m_BackgroundResizer.enabled = this.m_ShowInfo;
        // Without info the resizer is disabled and the background height (y scale) is fixed at
        // 360, keeping x and z.
        if (!this.m_ShowInfo)
        {
            this.m_BackgroundResizer.gameObject.transform.localScale = new Vector3(this.m_BackgroundResizer.gameObject.transform.localScale.x, 360f, this.m_BackgroundResizer.gameObject.transform.localScale.z);
        }
        this.m_InfoBackground.SetActive(this.m_ShowInfo);
        this.m_InfoLabel.gameObject.SetActive(this.m_ShowInfo);
    }

    protected override void OnClosed()
    {
        this.m_closeButton.OnButtonClick -= new Action<UIBaseControl>(this.OnCloseButtonClick);
        this.m_upgradeButton.OnButtonClick -= new Action<UIBaseControl>(this.OnUpgradeButtonClick);
    }

    private void CreateResourceList()
    {
        Drameren.Tools.DestroyAllChildren(this.m_resourceList.transform);
        Drameren.Tools.DestroyAllChildren(this.m_Time.transform);
        UIResourceItem timeItem = Drameren.Tools.CreateResourceItem(this.m_Time, "ResourceItem");
        timeItem.Init(UIResourceItem.CLOCK, this.m_mine.NextItemData.m_deliveryTime, true);
        int itemCount = 0;
        if (this.m_mine.NextItemData.m_priceReal > 0)
        {
            UIResourceItem goldItem = Drameren.Tools.CreateResourceItem(this.m_resourceList.gameObject, "ResourceItem");
            goldItem.Init(UIResourceItem.GOLD, this.m_mine.NextItemData.m_priceReal, true);
            itemCount++;
        }
        if (this.m_mine.NextItemData.m_priceGame > 0)
        {
            UIResourceItem silverItem = Drameren.Tools.CreateResourceItem(this.m_resourceList.gameObject, "ResourceItem");
            silverItem.Init(UIResourceItem.SILVER, this.m_mine.NextItemData.m_priceGame, true);
            itemCount++;
        }
        // A nonzero m_priceReal gives the button the gold sprite; other cost mixes get the blue
        // one.
        this.m_upgradeButton.GetComponentInChildren<UISprite>().spriteName = ((this.m_mine.NextItemData.m_priceReal > 0) ? "gold_button" : "blue_button");
        ItemManager itemManager = PrefabData<ItemManager>.Instance;
        foreach (ItemPrice itemPrice in this.m_mine.NextItemData.m_priceItems)
        {
            UIResourceItem priceItem = Drameren.Tools.CreateResourceItem(this.m_resourceList.gameObject, "ResourceItem");
            priceItem.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
            BaseItem item = itemManager.GetItem(itemPrice.m_ItemId);
            // Find buttons are enabled only for items that resolve to a ThingItem. The callback
            // ignores the ID and tries OpenInfoWindow.
            priceItem.EnableFindButton = (item != null && item is ThingItem);
            priceItem.m_OnFindButtonClick = new Action<int>(this.OnInfoButonClick);
            itemCount++;
        }
        // Flags the grid to reposition rather than laying it out immediately.
        this.m_resourceList.repositionNow = true;
        // Max clamps to zero, so with three or fewer entries the loops below add nothing. Five
        // entries give 2 × cellWidth, and each side object moves one cellWidth outward.
        float extraWidth = (float)Mathf.Max(itemCount - 3, 0) * this.m_resourceList.cellWidth;
        foreach (UISprite background in this.m_resizeBackgrounds)
        {
            background.transform.localScale += new Vector3(extraWidth, 0f, 0f);
        }
        foreach (GameObject resizeObject in this.m_resizeObjects)
        {
            resizeObject.transform.localPosition += ((resizeObject.transform.localPosition.x > 0f) ? new Vector3(extraWidth / 2f, 0f, 0f) : new Vector3(-extraWidth / 2f, 0f, 0f));
        }
        // Info text wraps 200 units narrower than the background resizer's x scale, which is read
        // after the widening above.
        this.m_InfoLabel.lineWidth = (int)this.m_BackgroundResizer.gameObject.transform.localScale.x - 200;
        // Every UIResizer below the window is collected, but only enabled ones are updated. The
        // second pass lets each one recompute again after all of them updated once in the first
        // pass.
        List<UIResizer> resizers = base.gameObject.GetComponentsInChildren<UIResizer>().ToList<UIResizer>();
        foreach (UIResizer resizer in resizers)
        {
            if (resizer.enabled)
            {
                resizer.UpdateSize();
            }
        }
        foreach (UIResizer resizer in resizers)
        {
            if (resizer.enabled)
            {
                resizer.UpdateSize();
            }
        }
    }

    /// <summary>
    /// The item id is ignored; every find button opens the same help window.
    /// </summary>
    private void OnInfoButonClick(int id)
    {
        this.OpenInfoWindow();
    }

    private void CloseWindow()
    {
        this.Close();
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        this.CloseWindow();
    }

    /// <summary>
    /// Acts only when the current mine level is exactly 4; any other level returns without showing
    /// anything. The message names the first item price of the next level's cost, and with no item
    /// price nothing opens.
    /// </summary>
    public void OpenInfoWindow()
    {
        if (this.m_mine.ItemData.m_itemLevel != 4)
        {
            return;
        }
        UIInfoWindowEx.ContextData contextData = new UIInfoWindowEx.ContextData();
        Drameren.Pay price = this.m_mine.NextItemData.GetPrice();
        ItemPrice itemPrice = price.m_Items.FirstOrDefault<ItemPrice>();
        if (itemPrice != null)
        {
            BaseItem item = PrefabData<ItemManager>.Instance.GetItem(itemPrice.m_ItemId);
            contextData.m_Message = LocMan.GetStrFormat("require_gold_mine_admin", new object[]
            {
                itemPrice.m_Amount,
                LocMan.GetStr(item.m_itemNameKey)
            });
            UIInfoWindowExButton.ButtonData buttonData = new UIInfoWindowExButton.ButtonData();
            // Each button builds and starts a new action queue when clicked, pointing the player
            // to a city looked up by item ID in CityScreenManager.
            buttonData.m_ButtonText = LocMan.GetStr("item_name_342");
            buttonData.m_ButtonAction = delegate
            {
                ActionQueue actionQueue = ActionQueue.CreateActionQueue();
                CityScreenLogic cityScreenLogic = CityScreenManager.Instance.m_cities.FirstOrDefault((CityScreenLogic x) => x.m_item.m_itemId == 259);
                // When the city is available, the queue highlights its map sprite (if it has one)
                // and its TransportAir quarter, then sends guide messages to two windows.
                // Otherwise only the city's map zone is highlighted.
                if (cityScreenLogic.CityLogic.IsAvailable)
                {
                    CityMapSprite component = cityScreenLogic.CityLogic.GetComponent<CityMapSprite>();
                    if (component != null)
                    {
                        ActionHighlightCity actionHighlightCity = BaseAction.CreateAction<ActionHighlightCity>();
                        actionHighlightCity.m_cityView = component;
                        actionQueue.AddAction(actionHighlightCity);
                    }
                    BaseQuarterLogic baseQuarterLogic = cityScreenLogic.Quarters.FirstOrDefault((BaseQuarterLogic x) => x.m_item.m_type == QuarterItem.QuarterType.TransportAir);
                    ActionHighlightQuarter actionHighlightQuarter = BaseAction.CreateAction<ActionHighlightQuarter>();
                    actionHighlightQuarter.m_cityId = 259;
                    actionHighlightQuarter.m_quarterId = baseQuarterLogic.m_id;
                    actionQueue.AddAction(actionHighlightQuarter);
                    // Actions are queued in the order added: city, quarter, then the quarter
                    // window's guide, then the transport window's guide.
                    ActionSendMessageToWindow actionSendMessageToWindow = BaseAction.CreateAction<ActionSendMessageToWindow>();
                    actionSendMessageToWindow.m_Messages.Add("ShowContractGuide");
                    actionSendMessageToWindow.m_WindowTypeNames.Add("UIAirTransportQuarterWindow");
                    actionSendMessageToWindow.m_ItemIDs.Add(0);
                    actionQueue.AddAction(actionSendMessageToWindow);
                    ActionSendMessageToWindow actionSendMessageToWindow2 = BaseAction.CreateAction<ActionSendMessageToWindow>();
                    actionSendMessageToWindow2.m_Messages.Add("ShowAirGuide");
                    actionSendMessageToWindow2.m_WindowTypeNames.Add("UIAirTransportWindow");
                    actionSendMessageToWindow2.m_ItemIDs.Add(1);
                    actionQueue.AddAction(actionSendMessageToWindow2);
                }
                else
                {
                    ActionHighlightZone actionHighlightZone = BaseAction.CreateAction<ActionHighlightZone>();
                    actionHighlightZone.m_Area = cityScreenLogic.CityLogic.MapZone;
                    actionQueue.AddAction(actionHighlightZone);
                }
                actionQueue.StartQueue();
            };
            UIInfoWindowExButton.ButtonData buttonData2 = new UIInfoWindowExButton.ButtonData();
            buttonData2.m_ButtonText = LocMan.GetStr("item_name_2222");
            // Follows the same route as the first button, but with another city, its Office
            // quarter and a single message to UIAcademyWindow.
            buttonData2.m_ButtonAction = delegate
            {
                ActionQueue actionQueue = ActionQueue.CreateActionQueue();
                CityScreenLogic cityScreenLogic = CityScreenManager.Instance.m_cities.FirstOrDefault((CityScreenLogic x) => x.m_item.m_itemId == 1745);
                if (cityScreenLogic.CityLogic.IsAvailable)
                {
                    CityMapSprite component = cityScreenLogic.CityLogic.GetComponent<CityMapSprite>();
                    if (component != null)
                    {
                        ActionHighlightCity actionHighlightCity = BaseAction.CreateAction<ActionHighlightCity>();
                        actionHighlightCity.m_cityView = component;
                        actionQueue.AddAction(actionHighlightCity);
                    }
                    BaseQuarterLogic baseQuarterLogic = cityScreenLogic.Quarters.FirstOrDefault((BaseQuarterLogic x) => x.m_item.m_type == QuarterItem.QuarterType.Office);
                    ActionHighlightQuarter actionHighlightQuarter = BaseAction.CreateAction<ActionHighlightQuarter>();
                    actionHighlightQuarter.m_cityId = 1745;
                    actionHighlightQuarter.m_quarterId = baseQuarterLogic.m_id;
                    actionQueue.AddAction(actionHighlightQuarter);
                    ActionSendMessageToWindow actionSendMessageToWindow = BaseAction.CreateAction<ActionSendMessageToWindow>();
                    actionSendMessageToWindow.m_Messages.Add("ShowOfficeGuide");
                    actionSendMessageToWindow.m_WindowTypeNames.Add("UIAcademyWindow");
                    actionSendMessageToWindow.m_ItemIDs.Add(1);
                    actionQueue.AddAction(actionSendMessageToWindow);
                }
                else
                {
                    ActionHighlightZone actionHighlightZone = BaseAction.CreateAction<ActionHighlightZone>();
                    actionHighlightZone.m_Area = cityScreenLogic.CityLogic.MapZone;
                    actionQueue.AddAction(actionHighlightZone);
                }
                actionQueue.StartQueue();
            };
            contextData.m_Buttons.Add(buttonData);
            contextData.m_Buttons.Add(buttonData2);
            // Both buttons are passed in the context; this upgrade window is not closed here.
            WindowsManager.Instance.OpenWindow("UIInfoWindowEx", contextData, false, false);
        }
    }

    /// <summary>
    /// Passed to CheckWithdraw as the shortage handler; the lacking prices are ignored and the
    /// level-4 help window is tried instead.
    /// </summary>
    private void WithdrawFail(List<ItemPrice> lack)
    {
        this.OpenInfoWindow();
    }

    private void OnUpgradeButtonClick(UIBaseControl obj)
    {
        // CheckWithdraw receives the next-level price, two string arguments, a retry delegate that
        // re-enters this handler, and WithdrawFail. Only a true result starts the upgrade and
        // closes the window.
        if (Drameren.Tools.CheckWithdraw(this.m_mine.NextItemData.GetPrice(), "shop_purpose_upgrade", this.m_mine.ItemData.m_itemNameKey, delegate
        {
            this.OnUpgradeButtonClick(obj);
        }, new Action<List<ItemPrice>>(this.WithdrawFail), null))
        {
            this.m_mine.StartUpgrading();
            this.CloseWindow();
        }
    }

    /// <summary>
    /// A mine outside IDs cancels the action queue, so a sequence aimed at another mine does not
    /// continue. A matching mine shows the upgrade button's guide, if it has one.
    /// </summary>
    public void ShowUpgradeGuide(int[] IDs)
    {
        if (IDs.Contains(this.m_mine.ID))
        {
            BaseGuide component = this.m_upgradeButton.GetComponent<BaseGuide>();
            if (component != null)
            {
                component.ShowGuide();
            }
        }
        else
        {
            ActionQueue.CancelActionQueue();
        }
    }

    /// <summary>
    /// Test-script hook that handles only ComponentId.ButtonUpgrade, forwarding the event name as a
    /// Unity message to the upgrade button; other components return false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier != ComponentId.ButtonUpgrade)
        {
            return false;
        }
        this.m_upgradeButton.SendMessage(eventIdentifier.GetStringValue());
        return true;
    }
}
