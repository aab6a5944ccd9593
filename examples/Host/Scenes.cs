// The two scenes the game's code loads, as the host builds them: what a Unity scene file would hold, no logic.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
	public const string Preloader = "PreloaderScene";
	public const string Game = "GameScene";

	// Registers the scenes, on the screen of the tablets the game was made for (it picks its high-resolution windows).
	// The stand-in of the game's server on this machine (keeping what it holds in the data folder), with the active
	// configuration's server name pointed at it.
	public static GameServer.GameServerStandIn StartServer()
	{
		GameServer.GameServerStandIn server = GameServer.GameServerStandIn.Start(UnityEngine.Engine.DataPath);
		UnityEngine.Engine.HostMap[new Uri(GameConfig.GetActiveConfig().ServerPath).Host] = server.Address;
		return server;
	}

	public static void Register()
	{
		Screen.SetResolution(2048, 1536, true);
		UnityEngine.Engine.RegisterScene(Preloader, BuildPreloader);
		UnityEngine.Engine.RegisterScene(Game, BuildGame);
	}

	// An object (made inactive when a builder sets fields before Awake) carrying the given components.
	static GameObject Make(string name, Transform parent, bool active, params Type[] components)
	{
		var go = new GameObject(name);
		if (!active) go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static void BuildPreloader()
	{
		Make("GameUpdateGuard", null, true, typeof(GameUpdateGuard));
		GameObject root = Make("Preloader", null, false);
		Preloader preloader = root.AddComponent<Preloader>();
		preloader.m_LevelName = Game;
		preloader.m_LoadingLabel = Make("LoadingLabel", root.transform, true, typeof(MeshRenderer), typeof(PreloaderLoadingLabel)).GetComponent<PreloaderLoadingLabel>();
		preloader.m_Indicator = Make("Indicator", root.transform, true, typeof(tk2dTiledSprite)).GetComponent<tk2dTiledSprite>();
		preloader.m_Background = Make("Background", root.transform, true, typeof(MeshRenderer));
		preloader.m_Panel = Make("Panel", root.transform, true);
		root.SetActive(true);
	}

	static void BuildGame()
	{
		// the cameras and GUI roots the managers find by name or type
		Transform ui = Make("UIRoot", null, true).transform;
		Transform hudCamera = Make("TopHudCamera", ui, true, typeof(Camera), typeof(UICamera)).transform;
		Make("TopHudLayer", hudCamera, true);
		Transform interfaceRoot = Make("Interface", ui, true).transform;
		foreach (string layer in new[] { "BottomHudLayer", "LeftHudLayer", "InfoLayer", "WindowsContainer" }) Make(layer, interfaceRoot, true);
		Make("TopLayerCamera", ui, true, typeof(Camera));
		Make("TooltipCamera", ui, true, typeof(Camera), typeof(UITooltipCamera));

		GameObject map = Make("Map", null, true);
		GameObject root = Make("GameManager", null, false);
		GameManager game = root.AddComponent<GameManager>();
		game.m_forestContainer = Make("Forest", map.transform, true, typeof(ForestContainer)).GetComponent<ForestContainer>();
		game.m_mineContainer = Make("Mines", map.transform, true, typeof(MineContainer)).GetComponent<MineContainer>();
		game.m_cityMapContainer = Make("Cities", map.transform, true, typeof(CityMapContainer)).GetComponent<CityMapContainer>();
		game.m_routeContainer = Make("Routes", map.transform, true, typeof(RouteContainer)).GetComponent<RouteContainer>();
		game.m_BridgeContainer = Make("Bridges", map.transform, true, typeof(BridgeContainer)).GetComponent<BridgeContainer>();
		game.m_MapBuildingContainer = Make("MapBuildings", map.transform, true, typeof(MapBuildingContainer)).GetComponent<MapBuildingContainer>();
		game.m_MapQuarterContainer = Make("MapQuarters", map.transform, true, typeof(MapQuarterContainer)).GetComponent<MapQuarterContainer>();
		game.m_gameGrid = Make("GameGrid", map.transform, true, typeof(GameGrid)).GetComponent<GameGrid>();
		// the tuning values the scene holds on the GameManager's object, kept as data
		GameObject parameters = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Scenes/GameScene/GlobalParameters"), root.transform);
		game.m_globalParameters = parameters.GetComponent<GlobalParameters>();
		game.m_MapCamera = MakeCamera<MapCameraController>("MapCamera", true);
		game.m_CityCamera = MakeCamera<CityCameraController>("CityCamera", false);
		GameObject sound = Make("SoundManager", null, false, typeof(SoundManager));
		SoundManager sounds = sound.GetComponent<SoundManager>();
		sounds.m_musicSource = Make("Music", sound.transform, true, typeof(SoundPlayer)).GetComponent<SoundPlayer>();
		sounds.m_ambientSource = Make("Ambient", sound.transform, true, typeof(SoundPlayer)).GetComponent<SoundPlayer>();
		sounds.m_audioSources = new List<SoundPlayer>();
		sounds.m_sfxTracks = new List<AudioClip>();
		sounds.m_ambientTracks = new List<AudioClip>();
		sounds.m_musicTracks = new List<AudioClip>();
		sound.SetActive(true);
		root.SetActive(true);
	}

	static T MakeCamera<T>(string name, bool active) where T : MapCameraController
	{
		GameObject go = Make(name, null, false, typeof(Camera));
		T controller = go.AddComponent<T>();
		controller.m_CameraComponent = go.GetComponent<Camera>();
		go.SetActive(active);
		return controller;
	}
}
