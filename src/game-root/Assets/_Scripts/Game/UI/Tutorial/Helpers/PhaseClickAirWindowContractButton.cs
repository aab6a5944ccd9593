using System.Linq;
using UnityEngine;

/// Points at the start button of the first idle contract in the open air transport window and clicks it.
public class PhaseClickAirWindowContractButton : PhaseClickWindowDefaultButton
{
    protected override GameObject FindTarget()
    {
        UIAirTransportWindow window = WindowsManager.Instance.ActiveWindow as UIAirTransportWindow;
        UIAirContractPanelItem panel = window != null ? window.ContractPanels.FirstOrDefault(p => p != null && p.Contract != null && p.Contract.State == ContractState.Idle) : null;
        return panel != null ? panel.m_StartButton.gameObject : null;
    }
}
