/*
 * Turns a uniform value into a point in [0,1] and picks its equal-width slot in proportion to that
 * slot's weight. It does this with cumulative shares of the positive weights plus a random offset
 * inside the chosen slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeightDistribution
{
	private struct SegmentInfo
	{
		public readonly float m_Value;

		public readonly int m_Segment;

		public SegmentInfo(float value, int segment)
		{
			m_Value = value;
			m_Segment = segment;
		}
	}

	private float m_SegmentWidth;

	private List<SegmentInfo> m_Segments;

	public WeightDistribution(float[] weights)
	{
		int num = 0;
		float num2 = 0f;
		for (int i = 0; i < weights.Length; i++)
		{
			if (weights[i] > 0f)
			{
				num++;
				num2 += weights[i];
			}
		}
		m_SegmentWidth = 1f / (float)weights.Length;
		m_Segments = new List<SegmentInfo>(num);
		if (num > 0)
		{
			float num3 = 0f;
			for (int j = 0; j < weights.Length; j++)
			{
				float num4 = weights[j];
				if (num4 > 0f)
				{
					float num5 = num4 / num2;
					// Weights {1,0,3} give entries (0.25, slot 0) and (1.0, slot 2), with slot
					// width 1/3.
					SegmentInfo item = new SegmentInfo(num5 + num3, j);
					m_Segments.Add(item);
					num3 += num5;
				}
			}
		}
	}

	public float Distribute(float value)
	{
		float v = Mathf.Clamp01(value);
		for (int i = 0; i < m_Segments.Count; i++)
		{
			if (m_Segments[i].m_Value >= v)
			{
				// With those weights, 0.5 passes 0.25, stops at 1.0, and returns 2/3 plus up to
				// 1/3.
				return m_SegmentWidth * (float)m_Segments[i].m_Segment + UnityEngine.Random.value * m_SegmentWidth;
			}
		}
		// Returned when no weight is positive, since the list is then empty.
		return 0f;
	}
}
