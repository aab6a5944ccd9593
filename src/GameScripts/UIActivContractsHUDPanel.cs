/*
 * Keeps a grid of HUD items in step with the contract manager's contracts. Start adds an item for
 * each existing contract and subscribes to new registrations. AddContract instantiates the prefab
 * under the grid, binds it to the contract and subscribes to that contract's OnClose, and
 * RemoveContract destroys the matching item when it fires.
 */
using UnityEngine;

using Drameren;

public class UIActivContractsHUDPanel : MonoBehaviour {
	public UIGrid m_listItems;
	public UIActiveCintractHUDItem m_activeContractItemPrefab;
	
	
	// Use this for initialization
	void Start () {
		foreach (Contract contract in ContractManager.Instance.Contracts)
		{
			AddContract(contract);
		}
		ContractManager.Instance.OnContractRegister += OnContractRegistered;
	}
	
	void OnContractRegistered(ContractManager manager, Contract contract)
	{
		AddContract( contract);
	}
	
	void OnContractClosed (Contract contract)
	{
		RemoveContract(contract);
	}
	
	
	public void AddContract( Contract contract)
	{
		// Without the prefab or the grid, no item is made and OnClose is not subscribed for that
		// contract.
		if(m_activeContractItemPrefab == null)
		{
			Debug.LogWarning("Active Contract Item Prefab not setted");
			return;
		}
		if(m_listItems == null)
		{
			Debug.LogWarning("Active Contract Grid not setted");
			return;
		}
		
		UIActiveCintractHUDItem item = (UIActiveCintractHUDItem)Instantiate(m_activeContractItemPrefab);
		item.transform.parent = m_listItems.transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale = Vector3.one;
		item.BindContract(contract);
		contract.OnClose += OnContractClosed;
		
		// Makes the grid lay out its children again after the new item is added.
		m_listItems.repositionNow = true;
	}
	
	public void RemoveContract(Contract contract)
	{
		// Items are matched by contract reference, and only the first match is destroyed.
		foreach (Transform i in m_listItems.transform)
		{
			UIActiveCintractHUDItem activeContract =  i.GetComponent<UIActiveCintractHUDItem>();
			if(activeContract == null)
			{
				continue;
			}
			if(activeContract.Contract == contract)
			{
				Tools.Destroy(activeContract.gameObject);
				m_listItems.repositionNow = true;
				return;
			}
		}
		Debug.LogWarning("Contract not found");
	}
}
