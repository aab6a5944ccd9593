/*
 * Window listing available multiplayer-type locations, each shown as a UILocationItem in a
 * scrollable grid. An item's start button either starts an idle location or loads a running one.
 * OnOpened builds the list and subscribes button handlers; OnClosed destroys the items and
 * unsubscribes, so each open/close pair leaves no handlers behind. CallEvent lets a test script
 * press a listed location's start button by item id.
 */
using UnityEngine;
using Device;
using Drameren;
using System.Linq;
using UI.Common;
using LorvoRiaUtils.Enumerations;

public class UILocationsWindow : UIBaseWindow, ITestScriptEntity
{
    /// <summary>
    /// The scroll buttons move the panel by 0.1 * 15 = 1.5 per click, positive for up and negative
    /// for down.
    /// </summary>
    private const float SCROLL_POWAR = 0.1f;

    [SerializeField]
    private UIGrid m_LocationsGrid;

    [SerializeField]
    private UIDraggablePanel m_draggablePanel;

    [SerializeField]
    private GameObject m_LocationItem;

    [SerializeField]
    private UIBaseButton m_closeButton;

    [SerializeField]
    private UIBaseButton m_scrollUpButton;

    [SerializeField]
    private UIBaseButton m_scrollDownButton;

    [SerializeField]
    private Transform m_HeaderGroup;

    [SerializeField]
    private Transform m_BottomGroup;

    protected override void OnOpened(object context)
    {
        // Only locations whose item is LocationType.Multi and reports IsAvailable are listed.
        var items = LocationManager.Instance.Locations.Where(arg => arg.Item.m_LocationType == LocationType.Multi && arg.Item.IsAvailable());
        foreach (var item in items)
        {
            var newItem = Tools.Instantiate(m_LocationItem, m_LocationsGrid.gameObject).GetComponent<UILocationItem>();
            newItem.Init(item);
            newItem.OnStartButtonClicked += OnStartLocation;
        }

        m_LocationsGrid.repositionNow = true;

        m_closeButton.OnButtonClick += OnCloseButtonClick;
        m_scrollUpButton.OnButtonClick += OnScrollUp;
        m_scrollDownButton.OnButtonClick += OnScrollDown;
    }

    /// <summary>
    /// An Idle location is started through LocationManager and a Working one is loaded through
    /// GameManager; any other state does nothing.
    /// </summary>
    private void OnStartLocation(UILocationItem locationItem)
    {
        if (locationItem.Location.State == LocationState.Idle)
        {
            LocationManager.Instance.StartLocation(locationItem.Location.Item.m_itemId);
        }
        else if (locationItem.Location.State == LocationState.Working)
        {
            GameManager.Instance.LoadLocation(locationItem.Location.Item.m_itemId);
        }
    }

    protected override void OnClosed()
    {
        // Destroying the items also drops their OnStartButtonClicked subscriptions, so those are
        // not unsubscribed one by one.
        Tools.DestroyAllChildren(m_LocationsGrid.gameObject);

        m_closeButton.OnButtonClick -= OnCloseButtonClick;
        m_scrollUpButton.OnButtonClick -= OnScrollUp;
        m_scrollDownButton.OnButtonClick -= OnScrollDown;
    }

    public void OnCloseButtonClick(object data)
    {
        Close();
    }
    private void OnScrollUp(UIBaseControl obj)
    {
        m_draggablePanel.Scroll(SCROLL_POWAR * 15f);
    }

    private void OnScrollDown(UIBaseControl obj)
    {
        m_draggablePanel.Scroll(-SCROLL_POWAR * 15f);
    }

    #region ITestScriptEntity

    /// <summary>
    /// Handles only ComponentId.ButtonSelectEvent. It sends the event's string value as a message
    /// to the start button of the first listed item with the given id and returns true, or returns
    /// false. GetComponentsInChildren skips inactive items.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonSelectEvent)
        {
            var components = m_LocationsGrid.GetComponentsInChildren<UILocationItem>();

            foreach (var component in components)
            {
                if (component.Location.Item.m_itemId == itemId)
                {
                    component.m_StartButton.SendMessage(eventIdentifier.GetStringValue());
                    return true;
                }
            }
            return false;
        }

        return false;
    }
    #endregion
}
