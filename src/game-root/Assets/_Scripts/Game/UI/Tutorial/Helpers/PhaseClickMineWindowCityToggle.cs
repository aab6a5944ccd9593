/*
 * In the active mine window, targets the first toggle button that is not active and uses that
 * window's camera. If no mine window is open, or every toggle is already active, there is no
 * target.
 */
using System.Linq;
using UnityEngine;
public class PhaseClickMineWindowCityToggle : PhaseClick{
    public PhaseClickMineWindowCityToggle(){
    }
    protected override GameObject FindTarget(){
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        if (mineWindow != null){
            UIToggleButtonWithLamp toggleButton = mineWindow.ToggleButtons.FirstOrDefault(a=> !a.IsButtonActive);
            if (toggleButton != null){
                return toggleButton.gameObject;
            }
        }
        return null;
    }
    protected override Camera FindCamera(){
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        if (mineWindow != null){
            return mineWindow.WindowCamera;
        }
        return null;
    }
}
