/*
 * Shows the cost and duration of a quarter's next upgrade and starts that upgrade on request.
 * OnOpened takes the BaseQuarterLogic as its context. It subscribes the buttons and the quarter's
 * OnStartUpgrading, then builds the price list from m_itemNextUpgrade; OnClosed removes those
 * subscriptions. The upgrade button first checks that the upgrade is possible. It asks for
 * confirmation when gold is spent and confirmation is turned on, then starts the upgrade and
 * closes the window. ShowUpgradeGuide and CallEvent let tutorial scripts point at the upgrade
 * button and press it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenvelixForceUtils.Enumerations;
using UnityEngine;

/// <summary>
/// Окошко для апгрейда кварталов.
/// </summary>
public class UIQuarterUpgradeWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    #region Serialized_Properties

    [SerializeField] private UIBaseButton m_closeButton = null;
    [SerializeField] private UIBaseButton m_upgradeButton = null;
    [SerializeField] private UIWindowCaption m_WindowCaption = null;

    [SerializeField] private UIAllignedGridPlus m_resourceList = null;

    [SerializeField] private UILabel m_timeCostLabel = null;

    [SerializeField] private List<UISprite> m_resizeBackgrounds = null;

    [SerializeField] private List<UIResizer> m_Resizers = null;

    [SerializeField] private List<GameObject> m_resizeObjects = null;

    [SerializeField] private GameObject m_Time = null;

    #endregion Serialized_Properties

    #region Properties

    public UIBaseButton DefaultButton
    {
        get { return m_upgradeButton; }
    }

    #endregion Properties

    #region Private_Variables

    /// <summary>
    /// Set from the context in OnOpened and read by every handler and by the tutorial methods.
    /// </summary>
    protected BaseQuarterLogic m_quarter;

    #endregion Private_Variables

    #region UIBaseWindow_Methods

    protected override void OnOpened(object context)
    {
        m_quarter = context as BaseQuarterLogic;

        m_closeButton.OnButtonClick += OnCloseButtonClick;
        m_upgradeButton.OnButtonClick += OnUpgradeButtonClick;
        // The window also closes when the quarter starts upgrading by any other path.
        m_quarter.OnStartUpgrading += OnStartUpgrading;

        CreateResourceList();

        if (m_WindowCaption != null)
        {
            m_WindowCaption.text = LocMan.GetStr("quarter_upgrade_window_caption");
        }
    }

    private void OnStartUpgrading()
    {
        CloseWindow();
    }

    protected override void OnClosed()
    {
        m_closeButton.OnButtonClick -= OnCloseButtonClick;
        m_upgradeButton.OnButtonClick -= OnUpgradeButtonClick;
        m_quarter.OnStartUpgrading -= OnStartUpgrading;
    }

    #endregion UIBaseWindow_Methods

    #region Private_Methods

    private void CreateResourceList()
    {
        // Old entries are cleared first, so reopening the window does not stack a second price
        // list.
        Drameren.Tools.DestroyAllChildren(m_resourceList.transform);
        Drameren.Tools.DestroyAllChildren(m_Time.transform);

        // The duration item goes under m_Time and is not counted in numResources.
        var upgradeTimePrice = Drameren.Tools.CreateResourceItem(m_Time, "ResourceItem");
        upgradeTimePrice.Init(UIResourceItem.CLOCK, m_quarter.m_itemNextUpgrade.m_deliveryTime);

        int numResources = 0;

        if (m_quarter.m_itemNextUpgrade.m_priceReal > 0)
        {
            var upgradePriceR = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            upgradePriceR.Init(UIResourceItem.GOLD, m_quarter.m_itemNextUpgrade.m_priceReal);
            ++numResources;
        }

        if (m_quarter.m_itemNextUpgrade.m_priceGame > 0)
        {
            var upgradePriceG = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            upgradePriceG.Init(UIResourceItem.SILVER, m_quarter.m_itemNextUpgrade.m_priceGame);
            ++numResources;
        }

        // The button is gold whenever the next upgrade costs any gold, even when it also costs
        // silver.
        m_upgradeButton.GetComponentInChildren<UISprite>().spriteName = m_quarter.m_itemNextUpgrade.m_priceReal > 0 ? "gold_button" : "blue_button";

        foreach (var iPrice in m_quarter.m_itemNextUpgrade.m_priceItems)
        {
            var upgradePriceO = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            upgradePriceO.Init(iPrice.m_ItemId, iPrice.m_Amount);
            ++numResources;
        }
        m_resourceList.Reposition();

        // now fix resizable components
        // UIResourceItem width is still empty
        // to calculate we need to add count to upgradePrice
        // subtract base count (3)
        // and multiply by cell width
        // we've got the difference

        if (numResources > 3)
        {
            // The layout fits three entries. With five entries and a cell width of 80, diff is
            // 160. Each background grows by 160 in x scale, and each resize object moves 80
            // outward.
            float diff = ((numResources - 3) * m_resourceList.cellWidth);

            foreach (var border in m_resizeBackgrounds)
            {
                border.transform.localScale += new Vector3(diff, 0, 0);
            }

            foreach (var pos in m_resizeObjects)
            {
                // Objects with x above zero move right, and all others, including those at exactly
                // zero, move left. Both sides therefore spread by half the extra width.
                pos.transform.localPosition += ((pos.transform.localPosition.x > 0) ? new Vector3(diff / 2.0f, 0, 0) : new Vector3(-diff / 2.0f, 0, 0));
            }

            foreach (var resizer in m_Resizers)
            {
                resizer.UpdateSize();
            }
        }
    }

    private void CloseWindow()
    {
        Close();
    }

    #region UIControlCallbacks

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        // Closing with this button also cancels the action queue; closing after an upgrade starts
        // does not.
        ActionQueue.CancelActionQueue();
        CloseWindow();
    }

    private void OnUpgradeButtonClick(UIBaseControl obj)
    {
        // The lambda runs this same handler again, which lets the check repeat the click later.
        // The body runs only when the check returns true.
        if (Drameren.Tools.CheckQuarterUpgradePossible(m_quarter, () => OnUpgradeButtonClick(obj)))
        {
            var itemNextUpgradePay = m_quarter.m_itemNextUpgrade.GetPrice();

            // Confirmation is asked for only when it is not locked, is turned on, and the upgrade
            // costs gold. Otherwise the upgrade starts at once.
            if (!GUIManager.Instance.PurchaseConfirmLocked
                && GUIManager.Instance.PurchaseConfirmEnabled
                && (itemNextUpgradePay.m_RealMoney > 0))
            {
                UiUtility.ShowPurchaseConfirmWindow(() => { StartUpgrading(); });
            }
            else
            {
                StartUpgrading();
            }
        }
    }

    private void StartUpgrading()
    {
        m_quarter.StartUpgrading();
        CloseWindow();
    }

    #endregion UIControlCallbacks

    #endregion

    #region Tutorial

    /// <summary>
    /// Показ гида при открытии окна
    /// </summary>
    public void ShowUpgradeGuide(int[] IDs)
    {
        // Проверяем, разрешено ли открытие окошка 
        if (!IDs.Contains(m_quarter.ID))
        {
            // A quarter whose ID is not in IDs cancels the queue instead of showing the guide.
            ActionQueue.CancelActionQueue();
            return;
        }

        // Ищем гида
        BaseGuide guide = m_upgradeButton.GetComponent<BaseGuide>();
        // The guide is optional; if the button has no BaseGuide, nothing is shown.
        if (guide != null)
            guide.ShowGuide();
    }

    /// <summary>
    /// Handles only ComponentId.ButtonUpgrade: it sends the event id's string value to the button
    /// as a Unity message and returns true. itemId is not used, and any other component returns
    /// false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonUpgrade)
        {
            m_upgradeButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }
    #endregion Tutorial
}
