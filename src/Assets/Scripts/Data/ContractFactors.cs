using System.Collections.Generic;

/// <summary>
/// Multipliers of a contract's prices, rewards and duration (from its engine, quarter and bonuses).
/// </summary>
public class ContractFactors
{
	public float StartPayFactor { get; private set; }
	public float FixedRewardFactor { get; private set; }
	public float RandomRewardFactor { get; private set; }
	public float EngineDurationFactor { get; private set; }
	public float QuarterFixedRewardFactor { get; private set; }
	public float QuarterDurationFactor { get; private set; }
	public float QuarterReputationFactor { get; private set; }
	public float DurationFactor { get; private set; }
	public float FastCompletePriceFactor { get; private set; }

	public ContractFactors() : this(1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f)
	{
	}

	public ContractFactors(float startPay, float fixedReward, float randomReward, float engineDuration, float quarterFixedReward,
		float quarterDuration, float quarterReputation, float duration, float fastCompletePrice)
	{
		StartPayFactor = startPay;
		FixedRewardFactor = fixedReward;
		RandomRewardFactor = randomReward;
		EngineDurationFactor = engineDuration;
		QuarterFixedRewardFactor = quarterFixedReward;
		QuarterDurationFactor = quarterDuration;
		QuarterReputationFactor = quarterReputation;
		DurationFactor = duration;
		FastCompletePriceFactor = fastCompletePrice;
	}

	public float GetResultStartPayFactor() { return StartPayFactor; }
	public float GetResultFixedRewardFactor() { return FixedRewardFactor * QuarterFixedRewardFactor; }
	public float GetResultRandomRewardFactor() { return RandomRewardFactor; }
	public float GetResultDurationFactor() { return DurationFactor * EngineDurationFactor * QuarterDurationFactor; }
	public float GetResultReputationFactor() { return QuarterReputationFactor; }
	public float GetFastCompletePriceFactor() { return FastCompletePriceFactor; }

	public Dictionary<string, object> Store()
	{
		return new Dictionary<string, object>
		{
			{ "start_factor", StartPayFactor }, { "reward_factor", FixedRewardFactor }, { "random_reward_factor", RandomRewardFactor },
			{ "duration_factor_engine", EngineDurationFactor }, { "reward_factor_quarter", QuarterFixedRewardFactor },
			{ "duration_factor_quarter", QuarterDurationFactor }, { "rep_factor_quarter", QuarterReputationFactor },
			{ "duration_factor", DurationFactor }, { "fast_complete_factor", FastCompletePriceFactor }
		};
	}

	public bool Restore(Dictionary<string, object> data)
	{
		if (data == null)
		{
			return false;
		}
		StartPayFactor = data.GetFloat("start_factor", 1f);
		FixedRewardFactor = data.GetFloat("reward_factor", 1f);
		RandomRewardFactor = data.GetFloat("random_reward_factor", 1f);
		EngineDurationFactor = data.GetFloat("duration_factor_engine", 1f);
		QuarterFixedRewardFactor = data.GetFloat("reward_factor_quarter", 1f);
		QuarterDurationFactor = data.GetFloat("duration_factor_quarter", 1f);
		QuarterReputationFactor = data.GetFloat("rep_factor_quarter", 1f);
		DurationFactor = data.GetFloat("duration_factor", 1f);
		FastCompletePriceFactor = data.GetFloat("fast_complete_factor", 1f);
		return true;
	}
}
