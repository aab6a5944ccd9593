/*
 * Window for starting construction of the route passed as context. It lists the build time and
 * each non-zero cost, and switches the route's view to the selected display mode while open.
 * Building requires every bridge or tunnel on the route to be working; if one is not, a bridge
 * requirement window opens instead. The price check can defer through its callback, which reruns
 * the click handler. On success the route starts building, selection mode ends and the window
 * closes.
 */
using System.Linq;
using LorvoRiaUtils.Enumerations;
using UnityEngine;
using Drameren;

public class UIRouteBuildWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_closeButton = null;

    [SerializeField]
    private UIBaseButton m_BuildWholeRouteButton = null;

    [SerializeField]
    private UIAllignedGridPlus m_resourceList = null;

    [SerializeField]
    private UILabel m_timeCostLabel = null;

    [SerializeField]
    private GameObject m_Time = null;

    public RouteLogic Route
    {
        get;
        private set;
    }

    public UIBaseButton DefaultButton
    {
        get
        {
            return m_BuildWholeRouteButton;
        }
    }

    protected override void OnOpened(object context)
    {
        Route = context as RouteLogic;

        m_closeButton.OnButtonClick += OnCloseButtonClick;
        m_BuildWholeRouteButton.OnButtonClick += OnBuildWholeRouteButtonClick;

        CreateResourceList();

        // Restored to Normal in OnClosed, together with unsubscribing both button handlers.
        Route.GetComponent<RouteView>().DisplayMode = RouteDisplayMode.MapSelected;
    }
    
    protected override void OnClosed()
    {
        m_closeButton.OnButtonClick -= OnCloseButtonClick;
        m_BuildWholeRouteButton.OnButtonClick -= OnBuildWholeRouteButtonClick;

        Route.GetComponent<RouteView>().DisplayMode = RouteDisplayMode.Normal;
    }

    private void SetTime()
    {
        // Clearing first keeps a reopened window from stacking a second clock entry.
        m_Time.transform.DestroyAllChildren();

        var resourceItem = Tools.CreateResourceItem(m_Time, "ResourceItem");

        // The int cast truncates the duration to whole units.
        resourceItem.Init(UIResourceItem.CLOCK, (int)Route.GetBuildingDuration(), true);
    }

    private void CreateResourceList()
    {
        // Rebuilt from scratch on every opening. The time goes to its own slot, and gold, silver
        // and item costs are added only when above zero.
        m_resourceList.transform.DestroyAllChildren();

        SetTime();

        var price = Route.GetStartBuildingPrice();

        if (price.m_RealMoney > 0)
        {
            var priceBlockGold = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            priceBlockGold.Init(UIResourceItem.GOLD, price.m_RealMoney, true);
        }

        if (price.m_GameMoney > 0)
        {
            var priceBlockSilver = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            priceBlockSilver.Init(UIResourceItem.SILVER, price.m_GameMoney, true);
        }

        // Any real-money cost turns the build button gold; otherwise it is blue.
        m_BuildWholeRouteButton.GetComponentInChildren<UISprite>().spriteName = price.m_RealMoney > 0 ? "gold_button" : "blue_button";

        if (price.m_Items != null)
        {
            foreach (var itemPrice in price.m_Items)
            {
                if (itemPrice.m_Amount > 0)
                {
                    var priceBlock = Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
                    priceBlock.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);  
                }
            }
        }

        m_resourceList.Reposition();
    }

    private void CloseWindow()
    {
        Close();
    }

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        ActionQueue.CancelActionQueue();
        RouteManager.Instance.DeactivateSelectionMode();
        CloseWindow();
    }

    private void OnBuildWholeRouteButtonClick(UIBaseControl obj)
    {
        // Only bridges that are not yet working block construction. The first of them decides
        // whether the message speaks of a tunnel or a bridge.
        var bridges = Route.FindBridges().Where(arg => arg.State != BridgeState.Working).ToArray();

        if (bridges.Length > 0)
        {
            UIBridgeRequireWindow.Context context = new UIBridgeRequireWindow.Context();

            if (bridges[0].IsTunnel)
                context.m_text = LocMan.GetStr("need_build_tunnel_info_message");
            else
                context.m_text = LocMan.GetStr("need_build_bridge_info_message");

            context.m_requiredBridges = bridges;

            WindowsManager.Instance.OpenWindow("UIBridgeRequireWindow", context, true, false);
            return;
        }

        var price = Route.GetStartBuildingPrice();

        // The last argument lets the purchase flow call this handler again, so all checks,
        // including the bridge check, run anew.
        if (Tools.CheckWithdraw(price, "shop_purpose_build_road", null, () => OnBuildWholeRouteButtonClick(obj)))
        {
            // дорогу можно строить
            Route.StartBuilding();
            RouteManager.Instance.DeactivateSelectionMode();
            CloseWindow();
        }
    }

    /// <summary>
    /// Takes a list of route ids. If this route is not among them, the queued actions are cancelled
    /// instead of showing the build button guide.
    /// </summary>
    public void ShowBuildGuide(int[] SendedIDs)
    {
        if (!SendedIDs.Contains(Route.ID))
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        BaseGuide guide = m_BuildWholeRouteButton.GetComponent<BaseGuide>();
        
        if(guide != null)
            guide.ShowGuide();
    }

    /// <summary>
    /// Forwards a test-script event to the build button as a Unity message; events for any other
    /// component return false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.ButtonBuild:
                m_BuildWholeRouteButton.SendMessage(eventIdentifier.GetStringValue());
                return true;
        }

        return false;
    }
}

public class RouteBuildWindowContext
{
    public RouteLogic Route
    {
        get;
        set;
    }
}
