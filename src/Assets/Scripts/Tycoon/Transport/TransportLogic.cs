using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Состав в рейсе: паровоз с вагонами везёт контракт по маршруту туда и обратно.
/// По выполнении контракта сдаёт его; после закрытия контракта (сбор награды) освобождается, изнашивается,
/// арендованные паровоз и вагоны при этом возвращаются (уничтожаются).
/// </summary>
public class TransportLogic : IStorable, ITestScriptEntity
{
	private int m_EngineId;
	private List<int> m_WagonIds = new List<int>();
	private int m_RouteId;
	private int m_ContractId;

	public int Id { get; private set; }

	public TransportEngine Engine { get; private set; }

	public List<TransportWagon> Wagons { get; private set; }

	public RouteLogic Route { get; private set; }

	public Contract Contract { get; private set; }

	public bool Reverse { get; private set; }

	public TransportState State { get; private set; }

	public int LocationItemId { get; private set; }

	public TransportView View { get; set; }

	public TransportLogic()
	{
		Wagons = new List<TransportWagon>();
	}

	public void Initialize(int id, TransportEngine engine, IEnumerable<TransportWagon> wagons, RouteLogic route, Contract contract, bool reverse, TransportState state, int locationItemId)
	{
		Id = id;
		Engine = engine;
		Wagons = wagons != null ? wagons.Where(w => w != null).ToList() : new List<TransportWagon>();
		Route = route;
		Contract = contract;
		Reverse = reverse;
		State = state;
		LocationItemId = locationItemId;
		m_EngineId = engine.Id;
		m_WagonIds = Wagons.Select(w => w.Id).ToList();
		m_RouteId = route != null ? route.Id : 0;
		m_ContractId = contract != null ? contract.Id : 0;
		Occupy();
	}

	/// <summary>Доля пройденного пути 0..1 и направление (false - туда, true - обратно)</summary>
	public float GetMovePhase(out bool back)
	{
		back = false;
		if (Contract == null || Contract.State != ContractState.Executing || Contract.Duration <= 0f)
		{
			back = true;
			return 1f;
		}
		float progress = UnityEngine.Mathf.Clamp01(1f - Contract.RemainingTime / Contract.Duration);
		back = progress > 0.5f;
		return back ? (progress - 0.5f) * 2f : progress * 2f;
	}

	public void Tick(float deltaTime)
	{
		if (State == TransportState.Finished)
			return;
		if (Route == null && m_RouteId > 0 && RouteManager.Instance != null)
			Route = RouteManager.Instance.GetRoute(m_RouteId);
		if (Contract == null && m_ContractId != 0 && ContractManager.Instance != null)
		{
			Contract = ContractManager.Instance.GetContract(m_ContractId);
			if (Contract != null)
				Engine.Contract = Contract;
		}
		if (Contract == null || Contract.State == ContractState.Closed)
		{
			Finish();
			return;
		}
		if (Contract.State == ContractState.WaitingForComplete)
			Contract.Complete();
		if (Contract.State == ContractState.WaitingForClose)
			State = TransportState.WaitingForContractClose;
	}

	/// <summary>Рейс окончен: износ, освобождение, возврат арендованного</summary>
	public void Finish()
	{
		if (State == TransportState.Finished)
			return;
		State = TransportState.Finished;
		TransportUtility.FinishTrip(this, Engine, Wagons, Contract != null ? Contract.TransportDamage : 0);
		if (View != null)
			UnityEngine.Object.Destroy(View.gameObject);
	}

	private void Occupy()
	{
		Engine.Transport = this;
		Engine.Contract = Contract;
		foreach (var wagon in Wagons)
			wagon.Transport = this;
	}

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0)
	{
		if (componentIdentifier != ComponentId.Own || Contract == null)
			return false;
		WindowsManager.Instance.OpenWindow("UIRapidContractWindow", Contract, true, false);
		return true;
	}

	public void Store(Dictionary<string, object> gameData)
	{
		gameData["id"] = Id;
		gameData["engine_id"] = m_EngineId;
		gameData["wagon_ids"] = m_WagonIds.Cast<object>().ToList();
		gameData["route_id"] = m_RouteId;
		gameData["contract_id"] = Contract != null ? Contract.Id : m_ContractId;
		gameData["reverse"] = Reverse ? 1 : 0;
		gameData["state"] = (int)State;
		gameData["location_item_id"] = LocationItemId;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		Id = gameData.GetInt("id", 0);
		m_EngineId = gameData.GetInt("engine_id", 0);
		m_WagonIds = TransportUtility.GetIds(gameData, "wagon_ids");
		m_RouteId = gameData.GetInt("route_id", 0);
		m_ContractId = gameData.GetInt("contract_id", 0);
		Reverse = gameData.GetInt("reverse", 0) != 0;
		State = (TransportState)gameData.GetInt("state", (int)TransportState.Working);
		LocationItemId = gameData.GetInt("location_item_id", GameManager.LocationItemId);
		Engine = TransportManager.Instance.GetEngine(m_EngineId);
		if (Engine == null || State == TransportState.Finished)
			return false;
		Wagons = m_WagonIds.Select(id => TransportManager.Instance.GetWagon(id)).Where(w => w != null).ToList();
		if (RouteManager.Instance != null)
			Route = RouteManager.Instance.GetRoute(m_RouteId);
		if (ContractManager.Instance != null)
			Contract = ContractManager.Instance.GetContract(m_ContractId);
		Occupy();
		return true;
	}
}
