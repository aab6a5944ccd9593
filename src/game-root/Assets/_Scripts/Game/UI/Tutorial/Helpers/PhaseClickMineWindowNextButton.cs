/*
 * Targets the next-contract button of the active mine window with a left arrow. Both target and
 * camera are read from whichever window is active when they are asked for.
 */
using UnityEngine;

public class PhaseClickMineWindowNextButton : PhaseClick{
    protected override GameObject FindTarget() {
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        if (mineWindow != null) {
            return mineWindow.NextContractButton.gameObject;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle() {
        return TutorialArrowStyle.Left;
    }
    protected override Camera FindCamera() {
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        if (mineWindow != null) {
            return mineWindow.WindowCamera;
        }
        return null;
    }
}
