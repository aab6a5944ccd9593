// Stand-in for the Unity engine (not rebuilt): Time, advanced by Engine.RunFrame.
namespace UnityEngine
{
	public static class Time
	{
		internal static int s_Frame;

		public static int frameCount { get { return s_Frame; } }
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;

		internal static void Advance(float dt)
		{
			s_Frame++;
			deltaTime = dt * timeScale;
			time += deltaTime;
			realtimeSinceStartup += dt;
		}
	}
}
