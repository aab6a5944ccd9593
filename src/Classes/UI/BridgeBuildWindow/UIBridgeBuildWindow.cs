/*
 * Window for building a bridge, or a tunnel when Bridge.IsTunnel is set, with a caption chosen to
 * match. OnOpened takes the Bridge from the context, hooks both buttons and lists the delivery
 * time and prices from its ItemData. The build button asks the bridge to check the start with a
 * retry callback that re-enters the handler. Only when the check passes does it start building and
 * close the window.
 */
using UnityEngine;
using Drameren;
using LorvoRiaUtils.Enumerations;

public class UIBridgeBuildWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField] private UIBaseButton        m_closeButton;
    [SerializeField] private UIBaseButton        m_buildButton;
    [SerializeField] private UIWindowCaption     m_windowCaption;
    [SerializeField] private UIAllignedGridPlus  m_resourceList;
    [SerializeField] private UILabel             m_timeCostLabel;

    [SerializeField] private GameObject m_Time;

    /// <summary>
    /// Must be a Bridge; CreateResourceList and the build handler dereference it without a null
    /// check.
    /// </summary>
    private Bridge m_Bridge;

    protected override void OnOpened(object context)
    {
        m_Bridge     = context as Bridge;
        
        m_closeButton.OnButtonClick       += OnCloseButtonClick;
        m_buildButton.OnButtonClick       += OnBuildButtonClick;
        
        CreateResourceList();

        if (m_windowCaption != null)
        {
            if (m_Bridge.IsTunnel)
                m_windowCaption.SetText(LocMan.GetStr("build_tunnel_window_caption"));
            else
                m_windowCaption.SetText(LocMan.GetStr("build_bridge_window_caption"));
        }
    }

    protected override void OnClosed()
    {
        m_closeButton.OnButtonClick      -= OnCloseButtonClick;
        m_buildButton.OnButtonClick      -= OnBuildButtonClick;
    }

    /// <summary>
    /// Same layout as the quarter-upgrade list: clock first, then gold, silver and item prices,
    /// then a grid reposition. The window size does not change with the item count.
    /// </summary>
    private void CreateResourceList()
    {
        Tools.DestroyAllChildren(m_resourceList.transform);
        Tools.DestroyAllChildren(m_Time.transform);

        UIResourceItem item = Tools.CreateResourceItem(m_Time, "ResourceItem");
        item.Init(UIResourceItem.CLOCK, m_Bridge.ItemData.m_deliveryTime, true);
       
        if (m_Bridge.ItemData.m_priceReal > 0)
        {
            UIResourceItem	resourceItem = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            resourceItem.Init(UIResourceItem.GOLD, m_Bridge.ItemData.m_priceReal, true);
        }
        
        if (m_Bridge.ItemData.m_priceGame > 0)
        {
            UIResourceItem	resourceItem = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            resourceItem.Init(UIResourceItem.SILVER, m_Bridge.ItemData.m_priceGame, true);
        }

        // A real-money price turns the build button gold; otherwise it is blue.
        m_buildButton.GetComponentInChildren<UISprite>().spriteName = m_Bridge.ItemData.m_priceReal > 0 ? "gold_button" : "blue_button";

        foreach (ItemPrice itemPrice in m_Bridge.ItemData.m_priceItems)
        {
            UIResourceItem	resourceItem = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            resourceItem.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
        }

        m_resourceList.Reposition();
    }

    private void CloseWindow()
    {
        Close();
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        CloseWindow();
    }

    /// <summary>
    /// A false result from CheckStartBuilding leaves the window open; building starts only on true.
    /// </summary>
    private void OnBuildButtonClick(UIBaseControl obj)
    {
        if (m_Bridge.CheckStartBuilding(
            ()=>
            {
                OnBuildButtonClick(obj);
            }
        ))
        {
            m_Bridge.StartBuilding();
            CloseWindow();
        }
    }

    #region ITestScriptEntity member

    /// <summary>
    /// Handles only ButtonBuild, forwarding the event name to the build button via SendMessage;
    /// every other component returns false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonBuild:
                m_buildButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
        }
        return false;
    }

    #endregion
}
