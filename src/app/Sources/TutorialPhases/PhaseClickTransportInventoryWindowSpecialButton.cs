/*
 * Tutorial step that points a left arrow at the special button on the transport inventory panel
 * holding the given item, and scrolls the list to that panel when the step starts. A panel is
 * found only when the active window is the transport inventory window and the panel's item is a
 * transport engine that is idle and not occupied; otherwise target and camera come back null.
 */
using UnityEngine;

public class PhaseClickTransportInventoryWindowSpecialButton : PhaseClick 
{
    private int m_ItemId;
    private UIInventoryItem m_Item;

    public PhaseClickTransportInventoryWindowSpecialButton(int itemId)
    {
        m_ItemId = itemId;
    }

    protected override void StartAction()
    {
        base.StartAction();

        UITransportInventoryWindow window = WindowsManager.Instance.ActiveWindow as UITransportInventoryWindow;
        if (window != null)
        {
            UIInventoryItem inventoryListItem = FindPanel();
            if (inventoryListItem != null)
            {
                window.ScrollToPanel(inventoryListItem);
            }
        }
    }

    protected override GameObject FindTarget()
    {
        UIInventoryItem inventoryListItem = FindPanel();
        if (inventoryListItem != null)
        {
            return inventoryListItem.PanelView.m_SpecialButton.gameObject;
        }
        return null;
    }

    protected override Camera FindCamera()
    {
        UITransportInventoryWindow window = WindowsManager.Instance.ActiveWindow as UITransportInventoryWindow;
        if (window != null)
        {
            // The arrow is placed with the list view's display camera, because the target sits
            // inside the scrolled list.
            return window.ItemsListView.GetDisplayCamera();
        }
        return null;
    }

    protected override TutorialArrowStyle GetArrowStyle()
    {
        return TutorialArrowStyle.Left;
    }


    /// <summary>
    /// Returns the first match in the window's panel order. A panel with the right id whose engine
    /// is busy or occupied is skipped, and the search continues.
    /// </summary>
    private UIInventoryItem FindPanel()
    {
        UITransportInventoryWindow window = WindowsManager.Instance.ActiveWindow as UITransportInventoryWindow;
        if (window != null)
        {
            foreach (var panel in window.ItemPanels)
            {
                if (panel.InventoryItem.Item.m_itemId == m_ItemId)
                {
                    TransportEngine transportEngine = panel.InventoryItem as TransportEngine;
                    if (transportEngine != null 
                        && transportEngine.State == TransportEngineState.Idle
                        && !transportEngine.Occupied)
                    {
                        return panel;
                    }
                }
            }
        }
        return null;
    }
}
