/*
 * Shows the cost and the bonus preview for a quarter's next upgrade, and starts that upgrade.
 * OnOpened takes a BonusQuarterLogic as context. It subscribes to both buttons and to the
 * quarter's OnStartUpgrading event, builds the price list, then fills the bonus labels. OnClosed
 * removes exactly those subscriptions. The upgrade button runs a feasibility check that carries a
 * retry callback. It asks for purchase confirmation only when real money is charged, then starts
 * the upgrade and closes. The window also closes whenever the quarter raises OnStartUpgrading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drameren;
using LorvoRiaUtils.Enumerations;

public class UIBonusQuarterUpgradeWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    [SerializeField] private UIBaseButton        m_closeButton;
    [SerializeField] private UIBaseButton        m_upgradeButton;
    [SerializeField] private UIWindowCaption     m_WindowCaption;
    [SerializeField] private UIAllignedGridPlus  m_resourceList;
    [SerializeField] private UILabel             m_timeCostLabel;

    [SerializeField] private List<UISprite> m_resizeBackgrounds;
    [SerializeField] private List<UIResizer> m_Resizers;
    [SerializeField] private List<GameObject> m_resizeObjects;
    
    [SerializeField] private GameObject m_Time;

    [SerializeField] private  UILabel      m_LabelResourceFactor;
    [SerializeField] private  UILabel      m_LabelTimeFactor;
    [SerializeField] private  UILabel      m_LabelReputationFactor;
    [SerializeField] private  GameObject   m_ReputationContainer;
    [SerializeField] private  GameObject   m_ResourceContainer;
    [SerializeField] private  UIBaseImage  m_ResourceTexture;

    /// <summary>
    /// Exposes the upgrade button as the default button required by IDefaultButtonContainer.
    /// </summary>
    public UIBaseButton DefaultButton { get { return m_upgradeButton; }}

    /// <summary>
    /// Set from the context on each open and used by every other method, so the context must be a
    /// BonusQuarterLogic; any other object makes the `as` cast yield null and the event
    /// subscription throw.
    /// </summary>
    BonusQuarterLogic m_quarter;
    
    protected override void OnOpened(object context)
    {
        m_quarter = context as BonusQuarterLogic;

        m_closeButton.OnButtonClick	   += OnCloseButtonClick;
        m_upgradeButton.OnButtonClick  += OnUpgradeButtonClick;

        // Lets the window close when an upgrade starts from outside it; OnClosed removes this
        // handler again so the quarter does not keep a reference to a closed window.
        m_quarter.OnStartUpgrading     += OnStartUpgrading;

        CreateResourceList();
        Refresh();
        
        if (m_WindowCaption != null)
            m_WindowCaption.text        = LocMan.GetStr("quarter_upgrade_window_caption");
    }


    /// <summary>
    /// With no next upgrade both containers are hidden. A non-zero reputation factor takes
    /// precedence over contract bonuses. Example: factor 0.15 gives RoundToInt(15), formatted
    /// "+#;-#;0" as "+15", giving "+15%"; factor -0.2 gives "-20%"; a factor that rounds to 0 gives
    /// "0%".
    /// </summary>
    void Refresh()
    {
        var next = m_quarter.m_itemNextUpgrade;

        if (next == null)
        {
            m_ReputationContainer.SetActive(false);
            m_ResourceContainer.SetActive(false);
            return;
        }
        
        m_ResourceTexture.TextureId = next.m_resourceItemId;
                            
        if (next.m_ReputationFactor != 0)
        {
            m_ReputationContainer.SetActive(true);
            m_ResourceContainer.SetActive(false);

            m_LabelReputationFactor.text = string.Format("{0}%", Mathf.RoundToInt(next.m_ReputationFactor * 100).ToString("+#;-#;0"));
        }
        else
        {
            m_ReputationContainer.SetActive(false);
            m_ResourceContainer.SetActive(true);

            // Only the first contract bonus is displayed; an empty bonus list hides the resource
            // container as well.
            var bonus = next.m_ContractBonuses.FirstOrDefault();
            
            if (bonus != null)
            {
                m_LabelResourceFactor.text = string.Format("{0}%", Mathf.RoundToInt(bonus.m_RewardFactor * 100).ToString("+#;-#;0"));
                m_LabelTimeFactor.text = string.Format("{0}%", Mathf.RoundToInt(bonus.m_DurationFactor * 100).ToString("+#;-#;0"));
            }
            else
                m_ResourceContainer.SetActive(false);
        }
    }
    
    void OnStartUpgrading()
    {
        CloseWindow();
    }

    protected override void OnClosed()
    {
        m_closeButton.OnButtonClick	   -= OnCloseButtonClick;
        m_upgradeButton.OnButtonClick  -= OnUpgradeButtonClick;

        m_quarter.OnStartUpgrading     -= OnStartUpgrading;
    }

    /// <summary>
    /// Clears previous entries, puts a clock item with the delivery time into m_Time, then adds
    /// gold, silver and item prices to the grid in that order. It counts them so the window can
    /// widen when more than three are shown.
    /// </summary>
    private void CreateResourceList()
    {
        Tools.DestroyAllChildren(m_resourceList.transform);
        Tools.DestroyAllChildren(m_Time.transform);

        if (m_quarter.m_itemNextUpgrade == null)
            return;

        UIResourceItem item = Tools.CreateResourceItem(m_Time, "ResourceItem");
        item.Init(UIResourceItem.CLOCK, m_quarter.m_itemNextUpgrade.m_deliveryTime, true);
            
        var			        resourceItemsCount = 0;

        if (m_quarter.m_itemNextUpgrade.m_priceReal > 0)
        {
            UIResourceItem	resourceItem = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            resourceItem.Init(UIResourceItem.GOLD, m_quarter.m_itemNextUpgrade.m_priceReal, true);
            ++resourceItemsCount;
        }
        
        if (m_quarter.m_itemNextUpgrade.m_priceGame > 0)
        {
            UIResourceItem	resourceItem = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            resourceItem.Init(UIResourceItem.SILVER, m_quarter.m_itemNextUpgrade.m_priceGame, true);
            ++resourceItemsCount;
        }
        
        // Any real-money price turns the upgrade button gold; otherwise it stays blue.
        m_upgradeButton.GetComponentInChildren<UISprite>().spriteName = m_quarter.m_itemNextUpgrade.m_priceReal > 0 ? "gold_button" : "blue_button";

        foreach (ItemPrice itemPrice in m_quarter.m_itemNextUpgrade.m_priceItems)
        {
            UIResourceItem	resourceItem = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            resourceItem.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
            ++resourceItemsCount;
        }

        m_resourceList.Reposition();

        // Example: with 5 price items and cellWidth 100, addSize is 200. Each background's x scale
        // grows by 200. Objects with positive x move right by 100, and all others, including x ==
        // 0, move left by 100. Then the resizers recompute.
        if (resourceItemsCount > 3)
        {
            var addSize = (resourceItemsCount - 3) * m_resourceList.cellWidth;

            foreach (UISprite resizeBackground in m_resizeBackgrounds)
            {
                resizeBackground.transform.localScale += new Vector3(addSize, 0, 0);
            }

            foreach (GameObject obj in m_resizeObjects)
            {
                obj.transform.localPosition += obj.transform.localPosition.x > 0 ? new Vector3(addSize/2, 0, 0) : new Vector3(-addSize / 2, 0, 0);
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

    /// <summary>
    /// Cancels the pending action queue before closing, so queued follow-up actions do not continue
    /// after the player dismisses the window.
    /// </summary>
    private void OnCloseButtonClick(UIBaseControl obj)
    {
        ActionQueue.CancelActionQueue();
        CloseWindow();
    }

    private void OnUpgradeButtonClick(UIBaseControl obj)
    {
        // The callback re-enters this handler, so the whole check and confirmation sequence runs
        // again if the helper invokes it.
        if (Tools.CheckQuarterUpgradePossible(m_quarter, 
            ()=>
            {
                OnUpgradeButtonClick(obj);
            }
        ))
        {
            var price = m_quarter.m_itemNextUpgrade.GetPrice();
            
            // Confirmation is shown only when it is neither locked nor disabled and the price
            // includes real money; otherwise the upgrade starts immediately.
            if (!GUIManager.Instance.PurchaseConfirmLocked && GUIManager.Instance.PurchaseConfirmEnabled && price.m_RealMoney > 0)
            {
                UiUtility.ShowPurchaseConfirmWindow(()=>{StartUpgrading();});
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

    #region TEST support

    /// <summary>
    /// Shows the upgrade-button guide only when this window's quarter ID is in the given list;
    /// otherwise it cancels the action queue.
    /// </summary>
    public void ShowUpgradeGuide(int[] IDs)
    {
        if (!IDs.Contains(m_quarter.ID))
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        BaseGuide guider = m_upgradeButton.GetComponent<BaseGuide>();

        if (guider != null)
        {
            guider.ShowGuide();
        }
    }
    
    #endregion

    #region ITestScriptEntity

    /// <summary>
    /// Only ButtonUpgrade is handled: the event's string value is sent to the button as a Unity
    /// message and true is returned. Every other component returns false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonUpgrade:
                m_upgradeButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
        }
        return false;
    }

    #endregion
}
