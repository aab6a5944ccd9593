using System.Linq;

/// Computes a contract's factors from its transport (engine modification, wagons) and the bonus quarters of its city.
public static class ContractFactorsCalculator
{
	/// Capacity share of a wagon that the engine does not carry efficiently.
	private const float INEFFICIENT_WAGON_SHARE = 0.5f;
	private const float MIN_DURATION_FACTOR = 0.1f;

	public static ContractFactors Calculate(ContractData data)
	{
		if (data == null)
		{
			return new ContractFactors();
		}
		float startPay = 1f, fixedReward = 1f, randomReward = 1f, engineDuration = 1f;
		TransportEngine engine = data.m_EngineId > 0 && TransportManager.Instance != null ? TransportManager.Instance.GetEngine(data.m_EngineId) : null;
		if (engine != null)
		{
			startPay = Positive(engine.StartResourcesFactor);
			randomReward = Positive(engine.ContractRandomRewardFactor);
			engineDuration = Positive(engine.ContractDurationFactor);
			fixedReward = Positive(engine.CapacityFactor) * GetWagonsEfficiency(engine, data);
		}
		float quarterReward = 1f, quarterDuration = 1f, quarterReputation = 1f;
		CityScreenLogic city = data.m_CityItemId != 0 && CityScreenManager.Instance != null ? CityScreenManager.Instance.GetCity(data.m_CityItemId) : null;
		if (city != null)
		{
			foreach (BonusQuarterLogic bonus in city.Quarters.OfType<BonusQuarterLogic>().Where(q => q.State == QuarterState.Working))
			{
				quarterReward += bonus.GetRewardFactor(data.m_ContractItemId);
				quarterDuration += bonus.GetDurationFactor(data.m_ContractItemId);
				quarterReputation += bonus.ReputationFactor;
			}
		}
		return new ContractFactors(startPay, fixedReward, randomReward, engineDuration, quarterReward,
			UnityEngine.Mathf.Max(MIN_DURATION_FACTOR, quarterDuration), quarterReputation, 1f, 1f);
	}

	/// Share of the wagons' capacity that the engine carries fully (inefficient wagons count in part).
	private static float GetWagonsEfficiency(TransportEngine engine, ContractData data)
	{
		var wagons = data.m_WagonsIds.Select(id => TransportManager.Instance.GetWagon(id)).Where(w => w != null && w.ItemData.m_Capacity > 0).ToList();
		int total = wagons.Sum(w => w.ItemData.m_Capacity);
		if (total <= 0)
		{
			return 1f;
		}
		float effective = wagons.Sum(w => engine.ItemData.m_EfficientWagonIds.Contains(w.ItemData.m_itemId) ? w.ItemData.m_Capacity : w.ItemData.m_Capacity * INEFFICIENT_WAGON_SHARE);
		return effective / total;
	}

	private static float Positive(float factor)
	{
		return factor > 0f ? factor : 1f;
	}
}
