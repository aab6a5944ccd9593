using UnityEngine;

// The contract that the transport window would start, and a hint while no engine is chosen for it.
public class UIContractPanelInfoItem : UIContractInfo
{
	public GameObject m_NoEngineHint;

	public void DisplayData(Contract contract, bool hasEngine)
	{
		Display(contract);
		if (m_NoEngineHint != null)
		{
			m_NoEngineHint.SetActive(!hasEngine);
		}
	}
}
