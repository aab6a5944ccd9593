// Boots the game once for the whole run, as examples/Host does: the host's scenes, the preloader, frames until
// GameManager.Started; the tests then drive it through the game's own objects and advance its frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Game+Order", "Tests")]

public static class Game
{
	public const float FrameTime = 1f / 30f;

	static bool s_Started;
	static GameServer.GameServerStandIn s_Server;

	public static GameManager Manager { get { Boot(); return GameManager.Instance; } }

	// The stand-in server the game talks to.
	internal static GameServer.GameServerStandIn Server { get { return s_Server; } set { s_Server = value; } }

	public static void Boot()
	{
		if (GameManager.Instance != null)
		{
			return;
		}
		Load();
		GameManager subscribed = null;
		// until the game has started, and then the seconds before WindowsManager opens its first windows
		for (int frame = 0, after = 0; frame < 30 * 60 && after < 3 / FrameTime + 1; frame++, after += s_Started ? 1 : 0)
		{
			Frame();
			if (GameManager.Instance != null && GameManager.Instance != subscribed)
			{
				subscribed = GameManager.Instance;
				subscribed.Started += () => s_Started = true;
			}
		}
		if (!s_Started)
		{
			throw new InvalidOperationException("the game did not start");
		}
	}

	// What the host does before its frames: a fresh data folder, the stand-in server, the scenes, the preloader scene loaded.
	internal static void Load()
	{
		if (s_Server != null)
		{
			return;
		}
		UnityEngine.Engine.DataPath = Path.Combine(Path.GetTempPath(), "transport-empire-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(UnityEngine.Engine.DataPath);
		s_Server = Scenes.StartServer();
		Scenes.Register();
		Application.LoadLevel(Scenes.Preloader);
	}

	// One frame, paced at real time while the game waits on its web requests.
	internal static void Frame()
	{
		UnityEngine.Engine.RunFrame(FrameTime);
		System.Threading.Thread.Sleep((int)(FrameTime * 1000));
	}

	// Runs the game's frames for the given time.
	public static void Run(float seconds)
	{
		Boot();
		for (float t = 0; t < seconds; t += FrameTime)
		{
			UnityEngine.Engine.RunFrame(FrameTime);
		}
	}

	// The preloader's test first, while the game is not loaded yet, then the first tutorial's, while the profile is the
	// new one that the boot made; the other test classes after them, in xunit's order.
	public class Order : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
		{
			return collections.OrderBy(c => c.DisplayName.EndsWith(nameof(PreloaderTests)) ? 0 : c.DisplayName.EndsWith(nameof(FirstTutorialTests)) ? 1 : 2);
		}
	}
}
