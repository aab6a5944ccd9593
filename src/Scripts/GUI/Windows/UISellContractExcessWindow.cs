using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Finished contracts whose rewards no longer fit the warehouse: what is left of them, sold on the sell button.
public class UISellContractExcessWindow : UIBaseWindow
{
	public class ContextData
	{
		public List<Contract> m_Contracts = new List<Contract>();
	}

	[SerializeField] private UIBaseButton m_CloseButton;
	[SerializeField] private UIBaseButton m_SellButton;
	[SerializeField] private UIGridPlus m_ExcessList;

	private List<Contract> m_Contracts = new List<Contract>();

	protected override void OnOpened(object context)
	{
		ContextData data = context as ContextData;
		if (data != null)
		{
			m_Contracts = data.m_Contracts;
		}
		m_CloseButton.OnButtonClick += OnCloseButtonClick;
		m_SellButton.OnButtonClick += OnSellButtonClick;
		if (m_ExcessList != null)
		{
			UIResourceList.Fill(m_ExcessList.gameObject, m_Contracts.Select(c => c.GetRemainingAssuredReward()).Aggregate(Drameren.Pay.Empty, Drameren.Pay.Add), false);
			m_ExcessList.repositionNow = true;
		}
	}

	protected override void OnClosed()
	{
		m_CloseButton.OnButtonClick -= OnCloseButtonClick;
		m_SellButton.OnButtonClick -= OnSellButtonClick;
	}

	private void OnSellButtonClick(UIBaseControl sender)
	{
		foreach (Contract contract in m_Contracts)
		{
			ContractManager.Instance.SellContractExcess(contract, Vector3.zero, ContractManager.SellContractExcessDropMode.None);
		}
		Close();
	}

	private void OnCloseButtonClick(UIBaseControl sender)
	{
		Close();
	}
}
