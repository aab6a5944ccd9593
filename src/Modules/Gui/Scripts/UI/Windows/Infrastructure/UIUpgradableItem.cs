/*
 * Panel control for an upgradable item. It reuses a UIItemPanelView on the same GameObject, hides
 * the parts it does not use and mirrors the item's upgrade state. Init subscribes to the item's
 * start and finish events, which refresh the panel and are raised again with this control as
 * sender. Update keeps the timer label current while upgrading, and during an upgrade the main
 * button opens the rapid-finish window.
 */
using UnityEngine;

/// <summary>
/// Контрол улучшаемого предмета.
/// </summary>
public class UIUpgradableItem : MonoBehaviour
{
    public UIItemPanelView m_PanelView;
    
    public event System.Action<UIUpgradableItem> UpgradingStarted;

    public event System.Action<UIUpgradableItem> UpgradingFinished;

    public IUpgradableItem m_Item;

    private void Awake()
    {
        // Needs a UIItemPanelView on the same object; the click subscription made here is removed
        // in OnDestroy.
        m_PanelView = GetComponent<UIItemPanelView>();
        m_PanelView.OnMainButtonClick += OnMainButtonClick;
    }

    private void OnDisable()
    {
        // Disabling drops all outside listeners and the item subscriptions, so after re-enabling,
        // Init must be called again for events to arrive.
        UpgradingStarted = null;
        UpgradingFinished = null;
        if (m_Item != null)
        {
            m_Item.UpgradingStarted -= OnItemUpgradingStarted;
            m_Item.UpgradingFinished -= OnItemUpgradingFinished;
        }
    }

    private void OnDestroy()
    {
        if (m_PanelView != null)
        {
            m_PanelView.OnMainButtonClick -= OnMainButtonClick;
        }
    }
   
    public void Init(IUpgradableItem item, bool transportPanel = false)
    {
        m_Item = item;
        m_Item.UpgradingStarted += OnItemUpgradingStarted;
        m_Item.UpgradingFinished += OnItemUpgradingFinished;

        m_PanelView.m_InfoButton.gameObject.SetActive(false);
        m_PanelView.m_RatingObject.gameObject.SetActive(false);
        m_PanelView.m_itemImageGoods.gameObject.SetActive(false);
        m_PanelView.m_ContractInfo.gameObject.SetActive(false);

        m_PanelView.m_IconBackground.gameObject.SetActive(true);
        m_PanelView.m_itemImageTransport.gameObject.SetActive(true);
        m_PanelView.m_itemImageTransport.TextureId = m_Item.Item.m_itemId;
        m_PanelView.m_ItemNameLabel.text = LocMan.GetStr(m_Item.Item.m_itemNameKey);
        m_PanelView.m_InfoPanel.gameObject.SetActive(true);
        // The top cable piece is shown only for panels that are not transport panels.
        m_PanelView.m_TopCableFix.gameObject.SetActive(!transportPanel);

        Refresh();
    }
    
    private void Update()
    {
        if (m_Item != null)
            RefreshRemainingTime();
    }

    private void OnItemUpgradingStarted(IUpgradableItem sender)
    {
        Refresh();

        if (UpgradingStarted != null)
            UpgradingStarted(this);
    }

    private void OnItemUpgradingFinished(IUpgradableItem sender)
    {
        Refresh();

        if (UpgradingFinished != null)
            UpgradingFinished(this);
    }

    private void Refresh()
    {
        // States other than these two leave the panel as it was.
        if (m_Item.UpgradingState == UpgradingState.WaitingForUpgrade)
        {
            m_PanelView.m_RepairPanel.gameObject.SetActive(false);
            m_PanelView.m_InfoLabel.gameObject.SetActive(false);
            m_PanelView.m_MainButton.gameObject.SetActive(false);
        }
        else if (m_Item.UpgradingState == UpgradingState.Upgrading)
        {
            m_PanelView.m_RepairPanel.gameObject.SetActive(true);
            m_PanelView.m_InfoLabel.gameObject.SetActive(false);
            m_PanelView.m_MainButton.gameObject.SetActive(true);
            m_PanelView.m_RepairTextLabel.text = LocMan.GetStr("upgrade_in_progress");
            // Red when finishing early costs real money (a price above 0), blue otherwise.
            PanelButtonConfig.BackgroundColor backgroundColor =
                m_Item.RapidFinishUpgradingPrice.m_RealMoney > 0
                    ? PanelButtonConfig.BackgroundColor.Red
                    : PanelButtonConfig.BackgroundColor.Blue;
            string labelText = LocMan.GetStr("speedup_button_simple");
            m_PanelView.m_MainButton.Init(new PanelButtonConfig(backgroundColor, labelText));
        }
    }

    private void OnMainButtonClick(UIItemPanelView sender)
    {
        if (m_Item.UpgradingState == UpgradingState.WaitingForUpgrade)
        {
            Debug.LogError("Not implemented");
        }
        else if (m_Item.UpgradingState == UpgradingState.Upgrading)
        {
            // The item itself is passed as the window's context.
            WindowsManager.Instance.OpenWindow("UIRapidWindow", m_Item);
        }
    }

    private void RefreshRemainingTime()
    {
        // Called every frame while an item is set, but the label changes only during an upgrade.
        if (m_Item.UpgradingState == UpgradingState.Upgrading)
            m_PanelView.m_RepairTimerLabel.text = Drameren.Tools.GetHHMMSStime(m_Item.RemainingTime);
    }
}
