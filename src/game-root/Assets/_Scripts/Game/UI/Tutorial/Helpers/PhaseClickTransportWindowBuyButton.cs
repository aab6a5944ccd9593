/*
 * Targets the buy button of the shop panel in the active transport window whose item id matches.
 * It uses the item list view's camera and points the arrow from the left.
 */
using System.Linq;
using UnityEngine;
public class PhaseClickTransportWindowBuyButton : PhaseClick {
    private int m_ItemId;
    public PhaseClickTransportWindowBuyButton(int itemId) {
        m_ItemId = itemId;
    }
    protected override GameObject FindTarget() {
        UITransportWindow transportWindow = WindowsManager.Instance.ActiveWindow as UITransportWindow;
        if (transportWindow != null) {
            // Searches the window's shop panels, not its inventory panels; the first matching item
            // id wins.
            UIShopItem UIShopItem = transportWindow.ShopPanels.FirstOrDefault(p => p.ItemData.m_itemId == m_ItemId);
            if (UIShopItem != null) {
                return UIShopItem.BuyButton.gameObject;
            }
        }
        return null;
    }
    protected override Camera FindCamera() {
        UITransportWindow transportWindow = WindowsManager.Instance.ActiveWindow as UITransportWindow;
        if (transportWindow != null) {
            return transportWindow.ItemsListView.ViewCamera;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle() {
        return TutorialArrowStyle.Left;
    }
}
