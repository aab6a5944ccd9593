/*
 * Targets the buy button of the shop item panel whose item id matches, with a left arrow. Button
 * and focus sizes are fixed at construction and default to 0.05 each.
 */
using System.Linq;
using UnityEngine;
public class PhaseClickShopWindowBuyButton : PhaseClick{
    private int m_ItemId;
    private float m_ButtonSize;
    private float m_FocusSize;

    public PhaseClickShopWindowBuyButton(int itemId, float buttonSize = 0.05f, float focusSize = 0.05f){
        m_ItemId = itemId;
        m_ButtonSize = buttonSize;
        m_FocusSize = focusSize;
    }
    protected override GameObject FindTarget(){
        UIShopWindow shopWindow = WindowsManager.Instance.ActiveWindow as UIShopWindow;
        if (shopWindow != null){
            // The first panel whose item id matches wins.
            UIShopItem UIShopItem = shopWindow.ItemPanels.FirstOrDefault(p => p.ItemData.m_itemId == m_ItemId);
            if (UIShopItem != null){
                return UIShopItem.BuyButton.gameObject;
            }
        }
        return null;
    }
    protected override Camera FindCamera(){
        UIShopWindow shopWindow = WindowsManager.Instance.ActiveWindow as UIShopWindow;
        if (shopWindow != null){
            // The camera comes from the items list view rather than from the window camera that
            // most other steps use.
            return shopWindow.ItemsListView.ViewCamera;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle(){
        return TutorialArrowStyle.Left;
    }
    protected override float GetFocusSize(){
        return m_FocusSize;
    }
    protected override float GetButtonSize(){
        return m_ButtonSize;
    }
}
