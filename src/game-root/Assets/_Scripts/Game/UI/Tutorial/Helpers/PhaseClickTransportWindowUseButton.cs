/*
 * Targets the default button of the inventory panel in the active transport window that holds the
 * given item id. It uses the item list view's camera and a left arrow.
 */
using System.Linq;
using UnityEngine;
public class PhaseClickTransportWindowUseButton : PhaseClick{
    private int m_ItemId;
    public PhaseClickTransportWindowUseButton(int itemId){
        m_ItemId = itemId;
    }
    protected override GameObject FindTarget(){
        UITransportWindow transportWindow = WindowsManager.Instance.ActiveWindow as UITransportWindow;
        if (transportWindow != null){
            // Matches on the inventory item's item id, so it finds an item the player already
            // holds, whereas the buy step searches the shop panels.
            UIInventoryItem inventoryItem = transportWindow.ItemPanels.FirstOrDefault(p => p.InventoryItem.Item.m_itemId == m_ItemId);
            if (inventoryItem != null)  {
                return inventoryItem.PanelView.DefaultButton.gameObject;
            }
        }
        return null;
    }
    protected override Camera FindCamera(){
        UITransportWindow transportWindow = WindowsManager.Instance.ActiveWindow as UITransportWindow;
        if (transportWindow != null){
            return transportWindow.ItemsListView.ViewCamera;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle(){
        return TutorialArrowStyle.Left;
    }
}
