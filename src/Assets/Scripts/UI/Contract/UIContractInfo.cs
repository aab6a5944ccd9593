using UnityEngine;

// A contract's name with what it costs, gives and lasts.
public class UIContractInfo : MonoBehaviour
{
    public UILabel m_NameLabel;
    public UIContractBaseInfo m_BaseInfo;

    public void Refresh(UIContractPanelItemData data)
    {
        Display(data.Contract);
    }

    protected void Display(Contract contract)
    {
        if (m_NameLabel != null)
        {
            m_NameLabel.text = LocMan.GetStr(contract.ItemData.m_itemNameKey);
        }
        if (m_BaseInfo != null)
        {
            m_BaseInfo.Init(contract);
        }
    }
}
