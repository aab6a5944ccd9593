// Stand-in for the Unity engine (not rebuilt): Random.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Random = new System.Random();

		public static float value => (float)(s_Random.Next(0, 16777217) / 16777216.0);
		public static float Range(float min, float max) => min + (max - min) * value;
		public static Vector2 insideUnitCircle
		{
			get { float a = value * 2f * Mathf.PI, r = Mathf.Sqrt(value); return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a)); }
		}

		public static int Range(int min, int max) => max <= min ? min : s_Random.Next(min, max);
	}
}
