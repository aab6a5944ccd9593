/*
 * Fills two grids for a contract, one with what starting it costs and one with its fixed reward,
 * and updates an optional timer. Init stores the contract and calls Refresh, which rebuilds both
 * grids from scratch each time, so Refresh can be called again whenever the contract's values
 * change.
 */
using Drameren;
using UnityEngine;

public class UIContractBaseInfo : MonoBehaviour
{
	public UIGridPlus m_StartResourceList;
	public UIGridPlus m_RewardResourceList;
	public UITimer m_Timer;

	public GameObject m_StartResourceItemPrefab;
	public GameObject m_RewardResourceItemPrefab;

	private Contract m_contract;


	public void Init(Contract contract)
	{
		m_contract = contract;

		Refresh();
	}


	public void Refresh()
	{
		if (m_Timer != null)
		{
			m_Timer.UpdateTime(m_contract.Duration);
			// The timer is highlighted only when the result duration factor is below 1, for
			// example 0.8.
			m_Timer.UpdateHighlight(m_contract.Factors.GetResultDurationFactor() < 1f);
		}

		FillStartResourceList();
		FillRewardResourceList();
	}

	private void FillStartResourceList()
	{
		// Old items are destroyed before the null check, so a grid is left empty rather than stale
		// when there is no contract.
		Tools.DestroyAllChildren(m_StartResourceList.transform);
		if (m_contract == null)
			return;

		Pay startPay = m_contract.GetStartPrice();
		// Money gets its own silver entry only when positive; items follow, one entry per price
		// line.
		if (startPay.m_GameMoney > 0)
		{
			UIResourceItem moneyResObj = Tools.CreateResourceItem(m_StartResourceList.gameObject, m_StartResourceItemPrefab);
			moneyResObj.Init(UIResourceItem.SILVER, startPay.m_GameMoney, true);
		}
		foreach (ItemPrice itemPrice in startPay.m_Items)
		{
			UIResourceItem resObj = Tools.CreateResourceItem(m_StartResourceList.gameObject, m_StartResourceItemPrefab);
			resObj.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
		}
		m_StartResourceList.repositionNow = true;
	}

	private void FillRewardResourceList()
	{
		Tools.DestroyAllChildren(m_RewardResourceList.transform);
		if (m_contract == null)
			return;

		Pay rewardPay = m_contract.GetFixedReward();
		//планируемая награда
		if (rewardPay.m_GameMoney > 0)
		{
			UIResourceItem moneyResObj = Tools.CreateResourceItem(m_RewardResourceList.gameObject, m_RewardResourceItemPrefab);
			moneyResObj.Init(UIResourceItem.SILVER, rewardPay.m_GameMoney, true);
		}
		if (rewardPay.m_Experience > 0)
		{
			UIResourceItem expResObj = Tools.CreateResourceItem(m_RewardResourceList.gameObject, m_RewardResourceItemPrefab);
			expResObj.Init(UIResourceItem.EXPERIENCE, rewardPay.m_Experience, true);
		}
		foreach (ItemPrice itemPrice in rewardPay.m_Items)
		{
			UIResourceItem resObj = Tools.CreateResourceItem(m_RewardResourceList.gameObject, m_RewardResourceItemPrefab);
			resObj.Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
		}

		//репутация
		if (m_contract.ContractData.m_CityItemId != 0)
		{
			int rep = Tools.GetReputationAmount (m_contract.ContractData.m_CityItemId, rewardPay.m_Items, m_contract.Factors.GetResultReputationFactor());

			if (rep != 0)
			{
				UIResourceItem repObj = Tools.CreateResourceItem(m_RewardResourceList.gameObject, m_RewardResourceItemPrefab);
				repObj.Init(UIResourceItem.REPUTATION, rep, true);
			}
		}

		m_RewardResourceList.repositionNow = true;
	}
}
