using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// The game's tuning values, set on the GameManager's object.
public class GlobalParameters : MonoBehaviour
{
	public enum Type
	{
		AdministratorDropProbability,
		BrokenTechnicsDismantleFactor,
		ChangeResourceCoal,
		ChangeResourceFree,
		ChangeResourceSilver,
		CollectAllContractsPrice,
		DefaultTransportSpeed,
		DestroyPriceMultiplier,
		GuidePointerDisplayDuration,
		MapEventMaxTime,
		MapEventMinTime,
		MapEventsCount,
		NonBreakTransportPlayerLevel,
		RealToGameMoneyRate,
		ReputationCoeff,
		ResearchFeatureLockLevel,
		ResearchFeatureLockQuest,
		ResourceRefreshRates,
		TransportSellFactor,
		TransportDurabilityWeights
	}

	[Serializable]
	public class Parameter
	{
		public Type m_Type;
		public string m_Value;
	}

	public List<Parameter> m_Parameters = new List<Parameter>();
	public List<RouteSegmentParameters> m_TrainSegmentParameters = new List<RouteSegmentParameters>();

	/// Prices, durations and speed of a railway of the given level (null above the last level).
	public RouteSegmentParameters GetTrainSegmentParameters(int level)
	{
		return m_TrainSegmentParameters.Find(p => p.m_Level == level);
	}

	public float GetFloat(Type type, float defaultValue = 0f)
	{
		float value;
		string text = Find(type);
		return text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
	}

	public int GetInt(Type type, int defaultValue = 0)
	{
		float value;
		string text = Find(type);
		return text != null && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? (int)value : defaultValue;
	}

	/// Weights of the share of durability at which transport may break (comma-separated).
	public float[] GetTransportDurabilityWheights()
	{
		float value;
		string text = Find(Type.TransportDurabilityWeights) ?? "1";
		return Array.ConvertAll(text.Split(','), t => float.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0f);
	}

	public void SetValue(Type type, string value)
	{
		Parameter parameter = m_Parameters.Find(p => p.m_Type == type);
		if (parameter == null)
		{
			m_Parameters.Add(parameter = new Parameter { m_Type = type });
		}
		parameter.m_Value = value;
	}

	private string Find(Type type)
	{
		Parameter parameter = m_Parameters.Find(p => p.m_Type == type);
		return parameter != null ? parameter.m_Value : null;
	}
}
