// Boots the game once for the whole run, as examples/Host does: the host's scenes, the preloader, frames until
// GameManager.Started; the tests then drive it through the game's own objects and advance its frames.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	public const float FrameTime = 1f / 30f;

	static bool s_Started;
	static GameServer.GameServerStandIn s_Server;

	public static GameManager Manager { get { Boot(); return GameManager.Instance; } }

	public static void Boot()
	{
		if (GameManager.Instance != null)
		{
			return;
		}
		UnityEngine.Engine.DataPath = Path.Combine(Path.GetTempPath(), "transport-empire-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(UnityEngine.Engine.DataPath);
		s_Server = Scenes.StartServer();
		Scenes.Register();
		Application.LoadLevel(Scenes.Preloader);
		GameManager subscribed = null;
		// until the game has started, and then the seconds before WindowsManager opens its first windows
		for (int frame = 0, after = 0; frame < 30 * 60 && after < 3 / FrameTime + 1; frame++, after += s_Started ? 1 : 0)
		{
			// paced at real time while the game waits on its web requests
			UnityEngine.Engine.RunFrame(FrameTime);
			System.Threading.Thread.Sleep((int)(FrameTime * 1000));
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

	// Runs the game's frames for the given time.
	public static void Run(float seconds)
	{
		Boot();
		for (float t = 0; t < seconds; t += FrameTime)
		{
			UnityEngine.Engine.RunFrame(FrameTime);
		}
	}
}
