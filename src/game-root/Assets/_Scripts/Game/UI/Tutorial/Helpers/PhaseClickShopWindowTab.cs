/*
 * Asks the active shop window for the tab object of the section given at construction and targets
 * it. Uses the window camera and a left arrow.
 */
using UnityEngine;
public class PhaseClickShopWindowTab : PhaseClick{
    private ShopSection m_Section;
    public PhaseClickShopWindowTab(ShopSection section) {
        m_Section = section;
    }
    protected override GameObject FindTarget() {
        UIShopWindow shopWindow = WindowsManager.Instance.ActiveWindow as UIShopWindow;
        if (shopWindow != null) {
            return shopWindow.GetSectionTab(m_Section);
        }
        return null;
    }
    protected override Camera FindCamera() {
        UIShopWindow shopWindow = WindowsManager.Instance.ActiveWindow as UIShopWindow;
        if (shopWindow != null) {
            return shopWindow.WindowCamera;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle() {
        return TutorialArrowStyle.Left;
    }
}
