/*
 * Targets the info button of the first item in the mine admin window and uses that window's own
 * camera. Both lookups return null while some other window is active.
 */
using System.Linq;
using UnityEngine;
public class PhaseClickMineAdminWindowFindButton : PhaseClick{
    public PhaseClickMineAdminWindowFindButton() {
    }
    protected override GameObject FindTarget() {
        UIMineAdminWindow mineAdminWindow = WindowsManager.Instance.ActiveWindow as UIMineAdminWindow;
        if (mineAdminWindow != null && mineAdminWindow.MineAdminItems != null) {
            UIMineAdminItem mineAdminItem = mineAdminWindow.MineAdminItems.FirstOrDefault();
            if (mineAdminItem != null) {
                return mineAdminItem.m_infoButton.gameObject;
            }
        }
        return null;
    }
    protected override Camera FindCamera() {
        UIMineAdminWindow mineAdminWindow = WindowsManager.Instance.ActiveWindow as UIMineAdminWindow;
        if (mineAdminWindow != null) {
            return mineAdminWindow.WindowCamera;
        }
        return null;
    }
    /// <summary>
    /// Overridden with an empty body, so the base class click action does not run for this step.
    /// </summary>
    protected override void ClickAction() {
    }
}
