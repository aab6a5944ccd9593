/*
 * Targets the transport button of the first contract panel in the active mine window, with a left
 * arrow and the window's camera.
 */
using System.Linq;
using UnityEngine;
public class PhaseClickMineWindowTransportButton : PhaseClick{
    protected override GameObject FindTarget(){
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        if (mineWindow != null){
            // Only the first panel is used, however many contracts the window lists.
            return mineWindow.ContractContainer.ContractPanels
                .FirstOrDefault().m_TransportButton.gameObject;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle(){
        return TutorialArrowStyle.Left;
    }
    protected override Camera FindCamera(){
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        if (mineWindow != null){
            return mineWindow.WindowCamera;
        }
        return null;
    }
}
