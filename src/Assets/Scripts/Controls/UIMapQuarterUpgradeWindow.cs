/*
 * Shows the cost of a map quarter's next upgrade level and starts the upgrade when the player
 * confirms. OnOpened takes the MapQuarterLogic from the context, hooks the two buttons and builds
 * the cost display from the quarter's NextItemData. The delivery-time clock goes into m_Time;
 * gold, silver and item prices go into the grid. With more than three grid entries, the
 * backgrounds are widened and the side objects are moved apart. The upgrade button runs an
 * affordability check through Tools, and only a passing check starts upgrading and closes the
 * window. ShowUpgradeGuide points a guide at the upgrade button for matching quarter IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIMapQuarterUpgradeWindow : UIBaseWindow, IDefaultButtonContainer
{
    [SerializeField]
    private UIBaseButton m_closeButton;

    [SerializeField]
    private UIBaseButton m_upgradeButton;

    [SerializeField]
    private UIWindowCaption m_WindowCaption;

    [SerializeField]
    private UIAllignedGridPlus m_resourceList;

    [SerializeField]
    private UILabel m_timeCostLabel;

    [SerializeField]
    private List<UISprite> m_resizeBackgrounds;

    [SerializeField]
    private List<UIResizer> m_Resizers;

    [SerializeField]
    private List<GameObject> m_resizeObjects;

    [SerializeField]
    private GameObject m_Time;

    /// <summary>
    /// Quarter passed as the window context; every cost and upgrade call reads it. The as-cast
    /// yields null for any other context type, and the later NextItemData reads would then throw.
    /// </summary>
    private MapQuarterLogic m_quarter;

    /// <summary>
    /// The upgrade button is the one reported as default through IDefaultButtonContainer.
    /// </summary>
    public UIBaseButton DefaultButton
    {
        get
        {
            return this.m_upgradeButton;
        }
    }

    protected override void OnOpened(object context)
    {
        this.m_quarter = (context as MapQuarterLogic);
        // Handlers added here are removed in OnClosed with equal delegates, so each open/close
        // pair leaves no subscription behind.
        this.m_closeButton.OnButtonClick += new Action<UIBaseControl>(this.OnCloseButtonClick);
        this.m_upgradeButton.OnButtonClick += new Action<UIBaseControl>(this.OnUpgradeButtonClick);
        this.CreateResourceList();
        if (this.m_WindowCaption != null)
        {
            this.m_WindowCaption.text = LocMan.GetStr("quarter_upgrade_window_caption");
        }
    }

    protected override void OnClosed()
    {
        this.m_closeButton.OnButtonClick -= new Action<UIBaseControl>(this.OnCloseButtonClick);
        this.m_upgradeButton.OnButtonClick -= new Action<UIBaseControl>(this.OnUpgradeButtonClick);
    }

    /// <summary>
    /// Rebuilds the cost display from scratch; old children are destroyed first so reopening does
    /// not stack duplicate entries. itemCount counts only grid entries (gold, silver, item prices),
    /// not the clock in m_Time, and it drives the widening below.
    /// </summary>
    private void CreateResourceList()
    {
        Tools.DestroyAllChildren(this.m_resourceList.transform);
        Tools.DestroyAllChildren(this.m_Time.transform);
        UIResourceItem timeItem = Tools.CreateResourceItem(this.m_Time, "ResourceItem");
        timeItem.Init(UIResourceItem.CLOCK, this.m_quarter.NextItemData.m_deliveryTime, true);
        int itemCount = 0;
        // Zero prices are skipped, so a currency with no cost leaves no entry.
        if (this.m_quarter.NextItemData.m_priceReal > 0)
        {
            UIResourceItem goldItem = Tools.CreateResourceItem(this.m_resourceList.gameObject, "ResourceItem");
            goldItem.Init(UIResourceItem.GOLD, this.m_quarter.NextItemData.m_priceReal, true);
            itemCount++;
        }
        if (this.m_quarter.NextItemData.m_priceGame > 0)
        {
            UIResourceItem silverItem = Tools.CreateResourceItem(this.m_resourceList.gameObject, "ResourceItem");
            silverItem.Init(UIResourceItem.SILVER, this.m_quarter.NextItemData.m_priceGame, true);
            itemCount++;
        }
        // A nonzero m_priceReal gives the button the gold sprite; any other cost mix gets the blue
        // one.
        this.m_upgradeButton.GetComponentInChildren<UISprite>().spriteName = ((this.m_quarter.NextItemData.m_priceReal > 0) ? "gold_button" : "blue_button");
        foreach (ItemPrice itemPrice in this.m_quarter.NextItemData.m_priceItems)
        {
            UIResourceItem priceItem = Tools.CreateResourceItem(this.m_resourceList.gameObject, "ResourceItem");
            priceItem.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
            itemCount++;
        }
        // The grid is laid out before any resizing is applied.
        this.m_resourceList.Reposition();
        // Up to three entries need no resizing; each extra entry adds one cell width. Example:
        // gold, silver and two item prices give itemCount 4, so extraWidth is 1 × cellWidth.
        if (itemCount > 3)
        {
            float extraWidth = (float)(itemCount - 3) * this.m_resourceList.cellWidth;
            foreach (UISprite background in this.m_resizeBackgrounds)
            {
                background.transform.localScale += new Vector3(extraWidth, 0f, 0f);
            }
            foreach (GameObject resizeObject in this.m_resizeObjects)
            {
                // Objects right of center move right by half the extra width, and the others (x ==
                // 0 included) move left by half, so they spread evenly around the widened
                // background.
                resizeObject.transform.localPosition += ((resizeObject.transform.localPosition.x > 0f) ? new Vector3(extraWidth / 2f, 0f, 0f) : new Vector3(-extraWidth / 2f, 0f, 0f));
            }
            foreach (UIResizer resizer in this.m_Resizers)
            {
                // Resizers recompute only after scale and positions have changed.
                resizer.UpdateSize();
            }
        }
    }

    private void CloseWindow()
    {
        this.Close();
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        // Closing also ends any action queue in progress, so a scripted sequence waiting on this
        // window does not continue.
        ActionQueue.CancelActionQueue();
        this.CloseWindow();
    }

    private void OnUpgradeButtonClick(UIBaseControl obj)
    {
        // The delegate re-enters this handler with the same sender, so if the check invokes it,
        // the whole check runs again. On a false result nothing happens here.
        if (Tools.CheckMapQuarterUpgradePossible(this.m_quarter, delegate
        {
            this.OnUpgradeButtonClick(obj);
        }))
        {
            this.m_quarter.StartUpgrading();
            this.CloseWindow();
        }
    }

    /// <summary>
    /// A quarter outside IDs cancels the queue instead of guiding, so a sequence aimed at another
    /// quarter stops here.
    /// </summary>
    public void ShowUpgradeGuide(int[] IDs)
    {
        if (!IDs.Contains(this.m_quarter.ID))
        {
            ActionQueue.CancelActionQueue();
            return;
        }
        BaseGuide component = this.m_upgradeButton.GetComponent<BaseGuide>();
        if (component != null)
        {
            component.ShowGuide();
        }
    }
}
