/*
 * Shows what a finished contract paid out: its name, a money amount and one view per item drop in
 * a grid. OnOpened unpacks ContractRewardWindowData and returns without showing anything if the
 * context is of another type.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIContractRewardWindow : UIBaseWindow
{
    public class ContractRewardWindowData
    {
        public Contract m_contract;
        public IEnumerable<Drop> m_drop;
    }

    public UILabel m_contractName;
    public UILabel m_rewardMoney;
    public UILabel m_rewardItems;
    public UIGrid m_rewardItemsGrid;

    protected override void OnOpened(object context)
    {
        ContractRewardWindowData data = context as ContractRewardWindowData;
        if (data == null)
        {
            return; 
        }

		this.Show(data.m_contract, data.m_drop);
    }

	public void Show(Contract contract, IEnumerable<Drop> collectedDrop)
	{
		if (m_contractName != null)
		{
			m_contractName.text = LocMan.GetStr(contract.ItemData.m_itemNameKey);
		}

		// Each label is used only when assigned. Labels are reset to 0 and empty first, so values
		// from an earlier showing do not remain.
		if (m_rewardMoney)
		{
			m_rewardMoney.text = "0";
		}

		if (m_rewardItems)
		{
			m_rewardItems.text = string.Empty;
		}

		foreach (Drop drop in collectedDrop)
		{
			if (drop is GameMoneyDrop && m_rewardMoney)
			{
				// Each money drop overwrites the text, so with several drops the last amount is
				// shown, not their sum.
				m_rewardMoney.text = drop.Amount.ToString();
			}
			else if (drop is ItemDrop
			         && m_rewardItems)
			{
				AddRewardItem((drop as ItemDrop).ItemId, drop.Amount);
			}
		}
		
		m_rewardItemsGrid.repositionNow = true;
		gameObject.SetActive(true);
	}

    private void AddRewardItem(int itemId, int count)
    {
        // Instantiates a reward view under the grid and sets its item and count.
        string resourcePath = "Prefabs/GUI/RewardItemView";
        var prefabTmp = DynamicContentProvider.Load(resourcePath) as GameObject;

        GameObject go = Drameren.Tools.Instantiate(prefabTmp, m_rewardItemsGrid.gameObject);
        UIRewardItem rewardItem = go.GetComponent<UIRewardItem>();

        rewardItem.SetItem(itemId, count);
    }
}
