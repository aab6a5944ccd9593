using UnityEngine;

// A resource's picture and amount; with item 0 it shows nothing.
public class UIResourceWidget : MonoBehaviour
{
    [SerializeField]
    private UIBaseImage m_Icon;

    [SerializeField]
    private UILabel m_AmountLabel;

    public void Display(int itemId, int amount)
    {
        Display(itemId, amount, string.Empty);
    }

    // Shows the first thing a contract gives: its first reward item, else its silver.
    public void DisplayContractReward(ContractItem contract, string prefix)
    {
        ItemPrice item = contract != null && contract.m_rewardItems != null && contract.m_rewardItems.Length > 0 ? contract.m_rewardItems[0] : null;
        if (item != null)
        {
            Display(item.m_ItemId, item.m_Amount, prefix);
        }
        else
        {
            Display(contract != null ? 900004 : 0, contract != null ? contract.m_rewardMoneyGame : 0, prefix);
        }
    }

    private void Display(int itemId, int amount, string prefix)
    {
        if (m_Icon != null)
        {
            m_Icon.gameObject.SetActive(itemId != 0);
            m_Icon.TextureId = itemId;
        }
        if (m_AmountLabel != null)
        {
            m_AmountLabel.text = itemId != 0 ? prefix + amount : string.Empty;
        }
    }
}
