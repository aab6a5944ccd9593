// The start: does Unity's part for the game. Loads the preloader scene, runs frames until the game has started,
// then plays the actions read from standard input (see README) and quits as Unity does.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / 30f;
	const int StartFrameLimit = 30 * 60;

	public static int Main(string[] args)
	{
		UnityEngine.Engine.DataPath = Path.GetFullPath(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("TRANSPORT_EMPIRE_DATA") ?? "data");
		Directory.CreateDirectory(UnityEngine.Engine.DataPath);
		// "host=address;..." sends the game's server names elsewhere; by default the game's server name goes to the
		// stand-in server that the host starts on this machine
		string hosts = Environment.GetEnvironmentVariable("TRANSPORT_EMPIRE_HOSTS");
		foreach (string pair in (hosts ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
			UnityEngine.Engine.HostMap[pair.Split('=')[0]] = pair.Split('=')[1];
		using GameServer.GameServerStandIn server = hosts == null ? Scenes.StartServer() : null;
		Console.WriteLine("[host] data folder: " + UnityEngine.Engine.DataPath);
		Console.WriteLine("[host] profile: " + (File.Exists(Path.Combine(UnityEngine.Engine.DataPath, "gameData.json")) ? "found, the game restores it" : "none yet, the game creates it"));
		Scenes.Register();
		Console.WriteLine("[host] loading " + Scenes.Preloader);
		Application.LoadLevel(Scenes.Preloader);

		bool started = false;
		GameManager subscribed = null;
		for (int frame = 0; frame < StartFrameLimit && !started; frame++)
		{
			Frame();
			if (GameManager.Instance != null && GameManager.Instance != subscribed)
			{
				subscribed = GameManager.Instance;
				subscribed.Started += () => started = true;
				Console.WriteLine("[host] game scene loaded, waiting for GameManager.Started");
			}
		}
		if (started)
		{
			GameManager game = GameManager.Instance;
			Console.WriteLine("[host] game started at " + Time.time.ToString("0.0") + " s: " + game.Managers.Count + " managers; map: " + game.m_mineContainer.GetMines().Length + " mines, "
				+ game.m_cityMapContainer.GetCities().Length + " cities, " + game.m_routeContainer.GetRoutes<RouteView>().Count() + " routes, " + game.m_BridgeContainer.Bridges.Count + " bridges, "
				+ game.m_MapBuildingContainer.Buildings.Count + " buildings, " + game.m_MapQuarterContainer.Buildings.Count + " quarters");
		}
		else Console.WriteLine("[host] the game did not start within " + StartFrameLimit + " frames");

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) continue;
			Console.WriteLine("[host] > " + line.Trim());
			if (words[0] == "screen") Screen();
			else if (words[0] == "wait" && words.Length > 1 && float.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float seconds))
				for (float t = 0; t < seconds; t += FrameTime) Frame();
			else if (words[0] == "tap")
			{
				// a finger on the screen for one frame, as the engine's Input reports it (the preloader's "tap to retry")
				UnityEngine.Engine.Touching = true;
				Frame();
				UnityEngine.Engine.Touching = false;
			}
			else if (words.Length >= 2)
			{
				// the object's name may hold spaces ("Mine (1) OnClick"): the longest name found wins
				int n = words.Length - 1;
				while (n > 1 && Find(string.Join(" ", words, 0, n)) == null) n--;
				GameObject target = Find(string.Join(" ", words, 0, n));
				if (target == null) Console.WriteLine("[host] no active object '" + words[0] + "'");
				else target.SendMessage(words[n], n + 1 < words.Length ? string.Join(" ", words, n + 1, words.Length - n - 1) : null, SendMessageOptions.RequireReceiver);
				Frame();
			}
			else Console.WriteLine("[host] actions: '<object> <message> [argument]', 'wait <seconds>', 'tap', 'screen'");
		}
		Console.WriteLine("[host] end of input: quitting");
		UnityEngine.Engine.Quit();
		return started ? 0 : 1;
	}

	// The object a name or path names, as GameObject.Find; a part of a path may end in [n]: the n-th (from 0) of the
	// active objects of that name there (among the children of the part before it; for the first part, in the scene).
	static GameObject Find(string path)
	{
		if (!path.EndsWith("]") && !path.Contains("]/")) return GameObject.Find(path);
		Transform found = null;
		foreach (string part in path.TrimStart('/').Split('/'))
		{
			int open = part.LastIndexOf('['), index = 0;
			bool indexed = open > 0 && part.EndsWith("]") && int.TryParse(part.Substring(open + 1, part.Length - open - 2), out index);
			string name = indexed ? part.Substring(0, open) : part;
			var named = found == null ? UnityEngine.Object.FindObjectsOfType<Transform>() : Enumerable.Range(0, found.childCount).Select(found.GetChild);
			found = named.Where(t => t.name == name && t.gameObject.activeInHierarchy).ElementAtOrDefault(index);
			if (found == null) return null;
		}
		return found.gameObject;
	}

	// One frame, paced at real time as a device runs it.
	static void Frame()
	{
		UnityEngine.Engine.RunFrame(FrameTime);
		Thread.Sleep((int)(FrameTime * 1000));
	}

	// What the screen shows: the open windows and their active labels, the HUD's labels, and a tutorial's message and
	// the button it asks to be clicked.
	static void Screen()
	{
		WindowsManager windows = WindowsManager.Instance;
		Console.WriteLine("[screen] windows: " + (windows == null ? "-" : string.Join(", ", windows.GetAllWindowsNames())));
		foreach (UIBaseWindow window in UnityEngine.Object.FindObjectsOfType<UIBaseWindow>())
			PrintLabels(window.name + " (" + window.State + ")", window.gameObject);
		GUIManager gui = GUIManager.Instance;
		foreach (InterfaceLayer layer in Enum.GetValues(typeof(InterfaceLayer)))
		{
			GameObject go = gui?.GetLayer(layer);
			if (go != null) PrintLabels(layer.ToString(), go);
		}
		if (TutorialManager.Instance?.ActiveTutorial != null && gui.TutorialMessage != null && gui.TutorialMessage.gameObject.activeInHierarchy) PrintLabels("tutorial message", gui.TutorialMessage.gameObject);
		UITutorialButton button = gui?.TutorialButton?.GetComponentsInChildren<UITutorialButton>().FirstOrDefault(b => b.gameObject.activeInHierarchy);
		if (button == null) return;
		// with several buttons of that name (a phase that points at two mines), the path names it by its index among the active ones
		string path = PathIn(null, button.transform);
		if (Find(path) != button.gameObject)
			path += "[" + Enumerable.Range(0, button.transform.parent.childCount).Select(button.transform.parent.GetChild).Where(t => t.name == button.name && t.gameObject.activeInHierarchy).ToList().IndexOf(button.transform) + "]";
		Console.WriteLine("[screen] tutorial button: " + path);
	}

	static string PathIn(Transform root, Transform t) { return t == root || t.parent == root ? t.name : PathIn(root, t.parent) + "/" + t.name; }

	static void PrintLabels(string title, GameObject root)
	{
		Console.WriteLine("[screen] " + title + ":");
		foreach (UILabel label in root.GetComponentsInChildren<UILabel>().Where(l => !string.IsNullOrEmpty(l.text)))
			Console.WriteLine("[screen]   " + PathIn(root.transform, label.transform) + ": " + label.text.Replace("\n", " / "));
		foreach (UISlider slider in root.GetComponentsInChildren<UISlider>())
			Console.WriteLine("[screen]   " + PathIn(root.transform, slider.transform) + ": slider at " + slider.sliderValue.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
	}
}
