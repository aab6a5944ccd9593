/*
 * Targets the reputation slider in the active city reputation window, seen through that window's
 * camera, with a button size of 10.
 */
using UnityEngine;
public class PhaseClickReputationWindowSlider : PhaseClick{
    private const float BUTTON_SIZE = 10f;
    protected override GameObject FindTarget() {
        UICityReputationWindow cityReputationWindow = WindowsManager.Instance.ActiveWindow as UICityReputationWindow;
        if (cityReputationWindow != null){
            return cityReputationWindow.ReputationSlider.gameObject;
        }
        return null;
    }
    protected override Camera FindCamera() {
        UICityReputationWindow cityReputationWindow = WindowsManager.Instance.ActiveWindow as UICityReputationWindow;
        if (cityReputationWindow != null){
            return cityReputationWindow.WindowCamera;
        }
        return null;
    }
    protected override float GetButtonSize() {
        return 10f;
    }
}
