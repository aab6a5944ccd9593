using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Воздушный рейс: самолёт/дирижабль выполняет контракт; после закрытия контракта изнашивается, освобождается и уничтожается.
/// </summary>
public class AirTransportLogic : IStorable
{
	private int m_EngineId;
	private int m_ContractId;

	public TransportEngine Engine { get; private set; }

	public Contract Contract { get; private set; }

	public int LocationItemId { get; private set; }

	public ZeppelinController AirTransportView { get; private set; }

	/// <summary>Рейс окончен, менеджер уничтожит транспорт</summary>
	public bool NeedDestroy
	{
		get
		{
			if (Contract == null && m_ContractId != 0 && ContractManager.Instance != null)
				Attach(ContractManager.Instance.GetContract(m_ContractId));
			if (Contract != null && Contract.State == ContractState.WaitingForComplete)
				Contract.Complete();
			return Engine == null || Contract == null || Contract.State == ContractState.Closed;
		}
	}

	public void Initialize(TransportEngine engine, Contract contract)
	{
		Engine = engine;
		m_EngineId = engine.Id;
		LocationItemId = GameManager.LocationItemId;
		Attach(contract);
	}

	public void Destroy()
	{
		TransportUtility.FinishTrip(this, Engine, null, Contract != null ? Contract.TransportDamage : 0);
		if (AirTransportView != null)
			Object.Destroy(AirTransportView.gameObject);
		AirTransportView = null;
	}

	private void Attach(Contract contract)
	{
		Contract = contract;
		if (contract != null)
			m_ContractId = contract.Id;
		Engine.Transport = this;
		Engine.Contract = contract;
		if (contract == null || AirTransportView != null)
			return;
		GameObject prefab = Drameren.Tools.CreateTransportPrefab(Engine.ItemData.m_itemId, "Zeppelin");
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject("Zeppelin");
		AirTransportView = go.GetComponent<ZeppelinController>();
		if (AirTransportView == null)
			AirTransportView = go.AddComponent<ZeppelinController>();
		RouteLogic route = contract.ContractData != null && RouteManager.Instance != null ? RouteManager.Instance.GetRoute(contract.ContractData.m_RouteId) : null;
		AirTransportView.Initialize(route, contract);
	}

	public void Store(Dictionary<string, object> gameData)
	{
		gameData["engine_id"] = m_EngineId;
		gameData["contract_id"] = Contract != null ? Contract.Id : m_ContractId;
		gameData["location_item_id"] = LocationItemId;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		m_EngineId = gameData.GetInt("engine_id", 0);
		m_ContractId = gameData.GetInt("contract_id", 0);
		LocationItemId = gameData.GetInt("location_item_id", GameManager.LocationItemId);
		Engine = TransportManager.Instance.GetEngine(m_EngineId);
		if (Engine == null)
			return false;
		Attach(ContractManager.Instance != null ? ContractManager.Instance.GetContract(m_ContractId) : null);
		return true;
	}
}
