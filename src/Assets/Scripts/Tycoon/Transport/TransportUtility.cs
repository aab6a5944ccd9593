using System.Collections.Generic;
using System.Linq;
using Drameren;

public static class TransportUtility
{
	/// <summary>Записывает ошибку (если её ждут) и возвращает false</summary>
	public static bool Fail(OptionalOut<GameError> error, GameErrorCode code, object context)
	{
		if (error != null)
			error.Value = new GameError(code, context);
		return false;
	}

	/// <summary>Конец рейса: износ за контракт, автолечение, освобождение, возможная поломка; аренда возвращается</summary>
	public static void FinishTrip(object transport, TransportEngine engine, IList<TransportWagon> wagons, int damage)
	{
		var manager = TransportManager.Instance;
		wagons = wagons ?? new List<TransportWagon>();
		if (engine != null)
			engine.InflictDamage(damage);
		foreach (var wagon in wagons)
			wagon.InflictDamage(damage);
		manager.HealController.HealAfterTrip(engine, wagons);
		if (engine != null && engine.Transport == transport)
		{
			engine.Transport = null;
			engine.Contract = null;
			engine.TryBreak();
			if (engine.ItemData.m_Leasehold)
				manager.DestroyEngine(engine);
		}
		foreach (var wagon in wagons.Where(w => w.Transport == transport))
		{
			wagon.Transport = null;
			wagon.TryBreak();
			if (wagon.ItemData.m_Leasehold)
				manager.DestroyWagon(wagon);
		}
	}

	public static List<int> GetIds(Dictionary<string, object> data, string key)
	{
		return data.GetList(key).Select(o => System.Convert.ToInt32(o)).ToList();
	}

	/// <summary>Вместимость состава: вагоны (или сам транспорт без вагонов) с коэффициентом модификации</summary>
	public static float GetCapacity(TransportProfile profile)
	{
		int capacity = profile.m_wagons != null && profile.m_wagons.Length > 0
			? profile.m_wagons.Where(w => w != null).Sum(w => w.ItemData.m_Capacity)
			: profile.m_engine.ItemData.m_Capacity;
		return capacity * profile.m_engine.CapacityFactor;
	}

	/// <summary>Лучший состав для контракта: больше вместимость, затем дешевле старт, затем быстрее</summary>
	public static TransportProfile GetProfileWithMaxCapacityAndSmallestPriceAndFastest(Contract contract, IEnumerable<TransportProfile> profiles)
	{
		Pay startPrice = contract.GetStartPrice();
		int basePrice = startPrice.m_GameMoney + startPrice.m_RealMoney * 100;
		return profiles.Where(p => p != null && p.IsValid())
			.OrderByDescending(p => GetCapacity(p))
			.ThenBy(p => basePrice * p.m_engine.StartResourcesFactor)
			.ThenBy(p => p.m_engine.ContractDurationFactor / p.m_engine.Speed)
			.FirstOrDefault();
	}
}
