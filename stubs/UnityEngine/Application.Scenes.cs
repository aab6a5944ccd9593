// Stand-in for the Unity engine (not rebuilt): Application's scene loading, running the builders the host registered.
namespace UnityEngine
{
	public partial class Application
	{
		// The load happens at the start of the next frame, as in Unity.
		public static void LoadLevel(string name) { Engine.s_Loads.Add((name, false, null)); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			var op = new AsyncOperation();
			Engine.s_Loads.Add((levelName, true, op));
			return op;
		}
	}
}
