// Stand-in for the Unity engine (not rebuilt): Application, all but the scene part (paths, platform, language, URLs, quit).
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public partial class Application
	{
		public static bool isPlaying => true;
		public static bool isEditor => false;
		public static string dataPath => Path.GetFullPath(Path.Combine(Engine.DataPath, "Data"));
		public static string persistentDataPath => Path.GetFullPath(Engine.DataPath);
		// the StreamingAssets folder shipped beside the Resources folder
		public static string streamingAssetsPath => Path.GetFullPath(Path.Combine(Engine.ResourcesPath, "..", "StreamingAssets"));
		public static SystemLanguage systemLanguage => Engine.SystemLanguage;
		public static RuntimePlatform platform => Engine.Platform;
		public static NetworkReachability internetReachability =>
			NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
		public static int targetFrameRate { get; set; } = -1;
		public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;

		public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
		public static void Quit() => Engine.Quit();
	}

	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, Android = 11, LinuxPlayer = 13 }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Russian = 30, Spanish = 34 }
}
