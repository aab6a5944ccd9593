/*
 * Highlights the storage panel of the mine window's active top panel, with a button size of 10 and
 * no click action of its own.
 */
using UnityEngine;
public class PhaseClickMineWindowStoragePanel : PhaseClick{
    public PhaseClickMineWindowStoragePanel(){
    }
    protected override GameObject FindTarget(){
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        // If either the active top panel or its storage panel is unset, there is no target.
        if (mineWindow != null && mineWindow.ActiveTopPanel != null && mineWindow.ActiveTopPanel.m_StoragePanel != null){
            return mineWindow.ActiveTopPanel.m_StoragePanel.gameObject;
        }
        return null;
    }
        
    /// <summary>
    /// Empty body, so the base click action does not run for this step.
    /// </summary>
    protected override void ClickAction(){
    }
    protected override float GetButtonSize(){
        return 10f;
    }
    protected override Camera FindCamera(){
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        if (mineWindow != null){
            return mineWindow.WindowCamera;
        }
        return null;
    }
}
