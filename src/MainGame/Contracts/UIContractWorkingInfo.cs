using UnityEngine;

// The part of a contract panel shown while the contract runs: the time left and the price to speed it up.
public class UIContractWorkingInfo : MonoBehaviour
{
	public UITimer m_Timer;
	public UIGridPlus m_RapidPriceList;

	private Contract m_Contract;

	public void Init(Contract contract)
	{
		Clean();
		m_Contract = contract;
		m_Contract.OnUpdateTime += OnUpdateTime;
		OnUpdateTime(m_Contract.RemainingTime);
		if (m_RapidPriceList != null)
		{
			UIResourceList.Fill(m_RapidPriceList.gameObject, m_Contract.RapidPrice, true);
			m_RapidPriceList.repositionNow = true;
		}
	}

	private void OnUpdateTime(float remainingTime)
	{
		if (m_Timer != null)
		{
			m_Timer.UpdateTime(remainingTime);
		}
	}

	private void Clean()
	{
		if (m_Contract != null)
		{
			m_Contract.OnUpdateTime -= OnUpdateTime;
		}
	}

	private void OnDestroy()
	{
		Clean();
	}
}
