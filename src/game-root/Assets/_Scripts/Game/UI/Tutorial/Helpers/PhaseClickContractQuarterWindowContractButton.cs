using System.Linq;
using UnityEngine;

/// Points at the start button of a contract (by item) in the open contract quarter window and clicks it.
public class PhaseClickContractQuarterWindowContractButton : PhaseClickWindowDefaultButton
{
    private int m_ContractItemId;

    public PhaseClickContractQuarterWindowContractButton(int contractItemId)
    {
        m_ContractItemId = contractItemId;
    }

    protected override GameObject FindTarget()
    {
        UIContractQuarterWindow window = WindowsManager.Instance.ActiveWindow as UIContractQuarterWindow;
        if (window == null || window.ContractPanel == null)
        {
            return null;
        }
        UIContractPanelItem item = window.ContractPanel.m_contractPanelActive.FirstOrDefault(a => a != null && a.Contract != null && a.Contract.ItemData.m_itemId == m_ContractItemId);
        return item != null ? item.DefaultButton.gameObject : null;
    }
}
