/*
 * Draws weighted random floats by feeding Unity's uniform random value through a
 * WeightDistribution.
 */
using UnityEngine;

public class WeightRandom
{
	public WeightRandom(WeightDistribution distribution)
	{
		Distribution = distribution;
	}

	public WeightDistribution Distribution { get; private set; }

	public float NextFloat()
	{
		return Distribution.Distribute(UnityEngine.Random.value);
	}
}
