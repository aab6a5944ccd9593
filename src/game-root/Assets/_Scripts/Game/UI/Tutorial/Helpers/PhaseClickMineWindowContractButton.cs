/*
 * Targets the default button of one contract panel in the active mine window and points the arrow
 * from the left. The panel is chosen by the zero-based index given at construction.
 */
using UnityEngine;

public class PhaseClickMineWindowContractButton : PhaseClick{
    private int m_ContractNumber;
    public PhaseClickMineWindowContractButton(int contractNumber = 0)  {
        this.m_ContractNumber = contractNumber;
    }
    protected override GameObject FindTarget() {
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        // The length check turns an index past the end into no target. For example, with three
        // panels, contract number 3 finds nothing while 2 picks the last panel.
        if (mineWindow != null && mineWindow.ContractContainer != null && mineWindow.ContractContainer.ContractPanels != null && mineWindow.ContractContainer.ContractPanels.Length > m_ContractNumber) {
            return mineWindow.ContractContainer.ContractPanels[m_ContractNumber].DefaultButton.gameObject;
        }
        return null;
    }
    protected override Camera FindCamera() {
        UIMineWindow mineWindow = WindowsManager.Instance.ActiveWindow as UIMineWindow;
        if (mineWindow != null) {
            return mineWindow.WindowCamera;
        }
        return null;
    }
    protected override TutorialArrowStyle GetArrowStyle() {
        return TutorialArrowStyle.Left;
    }
}
