/*
 * Shows what building a mine costs and starts the construction. OnOpened takes the MineLogic
 * passed as context, places the window over the mine on screen, subscribes the close and build
 * buttons, and fills the cost rows through CreateResourceList. CreateResourceList also makes the
 * background taller when the rows need more than one grid line. OnClosed removes the same two
 * button handlers. The build button either starts building and closes the window, or leaves a
 * retry to MineLogic, and test scripts can press it through CallEvent.
 */
using System;
using UnityEngine;
using System.Linq;
using LorvoRiaUtils.Enumerations;

public class UIMineBuildWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_closeButton;
    [SerializeField]
    private UIAllignedGridPlus m_resourceList;
    [SerializeField]
    private UIBaseButton m_buildButton;
    [SerializeField]
    private UISlicedTiledSprite m_background;
    [SerializeField]
    private UIBaseImage m_productionResourceIcon;
    [SerializeField]
    private UILabel m_productionResourceLabel;
    [SerializeField]
    private Transform m_resizeBackground;
    [SerializeField]
    private System.Collections.Generic.List<UIResizer> m_resizeObjects;

    [SerializeField]
    private GameObject m_Time;

    [SerializeField]
    private UIWindowCaption m_windowCaption;

    [SerializeField]
    private UILabel m_resources_info_label;

    /// <summary>
    /// Background scale captured each time the window opens; CreateResourceList adds extra row
    /// height to this value, not to the current scale.
    /// </summary>
    private Vector3 m_baseBackgroundSize;

    public MineLogic Mine { get; private set; }

    public UIBaseButton DefaultButton
    {
        get { return m_buildButton; }
    }

    protected override void OnOpened(object context)
    {
        // Precondition: context must be a MineLogic, because Mine is used below without a check.
        Mine = context as MineLogic;
        m_baseBackgroundSize = m_resizeBackground.localScale;

        if (m_windowCaption != null)
        {
            m_windowCaption.SetText(LocMan.GetStr(Mine.ItemData.m_itemNameKey));
        }

        if(m_resources_info_label != null)
        {
            m_resources_info_label.text = LocMan.GetStr("build_mine_resources_info_label");
        }
 
        m_closeButton.OnButtonClick += OnCloseButtonClick;
        m_buildButton.OnButtonClick += OnBuildButtonClick;
        // Converts the mine's world position to screen space with the main camera, then into the
        // window camera's world space, keeping the window's own z.
        var screenPos = GameManager.Instance.MainCamera.WorldToScreenPoint(Mine.transform.position);
        var windowPos = WindowCamera.ScreenToWorldPoint(screenPos);
        transform.position = new Vector3(windowPos.x, windowPos.y, transform.position.z);

        CreateResourceList();
        m_productionResourceIcon.TextureId = Mine.ItemData.m_resourceItemId;
        ResourceItem resourceItemData = PrefabData<ItemManager>.Instance.GetItem(Mine.ItemData.m_resourceItemId) as ResourceItem;

        Debug.Log("UIBuildMineWindow: Building mine for resource type " + Mine.ItemData.m_resourceItemId);

        // An id that ItemManager does not resolve to a ResourceItem shows a fixed text instead of
        // a localized name.
        if (resourceItemData == null)
            m_productionResourceLabel.text = "wrong resourceId";
        else
            m_productionResourceLabel.text = LocMan.GetStr(resourceItemData.m_itemNameKey);

		// In NGUI, events that no collider handles are routed to the fallThrough object, so they
		// reach this window.
		UICamera.fallThrough = gameObject;
    }

    protected override void OnClosed()
    {
        m_closeButton.OnButtonClick -= OnCloseButtonClick;
        m_buildButton.OnButtonClick -= OnBuildButtonClick;

    }

    void CreateResourceList()
    {
        // Both containers are emptied first, so each call replaces the rows instead of appending
        // to them.
        Drameren.Tools.DestroyAllChildren(m_resourceList.transform);
        Drameren.Tools.DestroyAllChildren(m_Time.transform);

        // The delivery time goes into its own container and is not counted in resourcesTotal, so
        // it never affects the background height.
        UIResourceItem time = Drameren.Tools.CreateResourceItem(m_Time, "ResourceItem");
        time.Init(UIResourceItem.CLOCK, Mine.ItemData.m_deliveryTime, true);

        int resourcesTotal = 0;

        // Gold and silver rows appear only for positive prices; each row shown is counted for the
        // layout below.
        if (Mine.ItemData.m_priceReal > 0)
        {
            UIResourceItem gold = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            gold.Init(UIResourceItem.GOLD, Mine.ItemData.m_priceReal, true);
            ++resourcesTotal;
        }

        if (Mine.ItemData.m_priceGame > 0)
        {
            UIResourceItem silver = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
            silver.Init(UIResourceItem.SILVER, Mine.ItemData.m_priceGame, true);
            ++resourcesTotal;
        }

        // A positive real-money price switches the build button to the gold sprite; otherwise it
        // uses the blue one.
        m_buildButton.GetComponentInChildren<UISprite>().spriteName = Mine.ItemData.m_priceReal > 0 ? "gold_button" : "blue_button";

        foreach (var price in Mine.ItemData.m_priceItems)
        {
            // Items with a zero or negative amount get no row.
            if (price.m_Amount > 0)
            {
                UIResourceItem resourceItem = Drameren.Tools.CreateResourceItem(m_resourceList.gameObject, "ResourceItem");
                resourceItem.Init(price.m_ItemId, price.m_Amount, true);
                ++resourcesTotal;
            }
        }

        // The background grows only when the rows overflow a single grid line.
        if (resourcesTotal > m_resourceList.maxPerLine)
        {

            float relLines = (float)resourcesTotal / (float)m_resourceList.maxPerLine;
            float lines = (int)(relLines);
            float remaining = relLines - lines;

            m_resizeBackground.localScale = new Vector3(m_baseBackgroundSize.x, m_baseBackgroundSize.y + m_resourceList.cellHeight * (lines - (remaining > 0 ? 0.0f : 1.0f)), m_baseBackgroundSize.z);

            // The resizers run after the new scale is set, so they size themselves to the grown
            // background.
            for (int i = 0; i < m_resizeObjects.Count(); ++i)
            {
                m_resizeObjects[i].UpdateSize();
            }
        }

        // Lays out the newly created rows in the grid.
        m_resourceList.Reposition();
    }

    private UIUpgradePanelBigResourceItem AddBigResourceItemToList()
    {
        GameObject prefab = DynamicContentProvider.Load("prefabs/GUI/Windows/GridItems/UpgradePanelTinyResourceItem") as GameObject;
        GameObject goObject = Drameren.Tools.Instantiate(prefab, m_resourceList.gameObject);
        UIUpgradePanelBigResourceItem item = goObject.GetComponent<UIUpgradePanelBigResourceItem>();

        return item;
    }

    void CloseWindow()
    {
        Close();

    }

    void OnCloseButtonClick(UIBaseControl obj)
    {
		// Unlike the build path, closing also cancels the pending action queue.
		ActionQueue.CancelActionQueue();
        CloseWindow();
    }

    void OnBuildButtonClick(UIBaseControl obj)
    {
        // Gives CheckStartBuilding a callback that reruns this same handler with the same control.
        System.Action repeatAction = () =>
            {
                OnBuildButtonClick(obj);
            };

        // The mine starts building and the window closes only when the check passes; otherwise the
        // window stays open.
        if (Mine.CheckStartBuilding(repeatAction))
        {
            Mine.StartBuilding();
            CloseWindow();
        }
    }

    public void ShowBuildGuide(Int32[] SendedIDs)
    {    
        // When this mine's ID is not in the list, the action queue is cancelled and no guide is
        // shown.
        if (!SendedIDs.Contains(Mine.ID))
        {
            ActionQueue.CancelActionQueue();
            return;
        }

        // The guide is a component on the build button; without one, nothing is shown.
        BaseGuide guide = m_buildButton.GetComponent<BaseGuide>();

        if (guide != null)
        {
            guide.ShowGuide();
        }
    }

    /// <summary>
    /// Handles only ButtonBuild. It sends the event id's string value to the button as a Unity
    /// message and returns false for any other component.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonBuild)
        {
            m_buildButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }


}
