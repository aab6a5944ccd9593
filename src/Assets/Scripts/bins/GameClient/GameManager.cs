/*
 * Boots the game scene and coordinates it afterwards. Awake starts the Init coroutine, which reads
 * the location chosen before the scene loaded, registers and initialises every manager, builds the
 * map objects for that location, then restores the saved profile through a StorageController, and
 * reports progress to a Preloader along the way. Once IsInitialized is set, Update and LateUpdate
 * run bundle-version checks, the feedback-window countdown, storage upkeep and deferred location
 * switches. Switching location, clearing the profile or recovering from a failed restore all go
 * through static fields that survive a reload of PreloaderScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Number of restarts that may try the backup profile after a failed restore at the default
	/// location; compared against the static BackupUseCount in Init.
	/// </summary>
	private const int BACKUP_USE_LIMIT = 1;
	/// <summary>
	/// Minimum seconds between two handled memory warnings in ReceivedMemoryWarning.
	/// </summary>
	private const int MEMORY_WARNING_HANDLER_COOLDOWN = 10; //seconds
	private const float CHECK_BUNDLE_VERSION_START_DELAY = 3.0f;
	/// <summary>
	/// 180 seconds between server bundle-version checks once the first check, 3 seconds after setup
	/// or resume, has run.
	/// </summary>
	private const float CHECK_BUNDLE_VERSION_INTERVAL = 3 * 60.0f;

	public ForestContainer				m_forestContainer;
	public CityMapContainer				m_cityMapContainer;
	public MineContainer			   	m_mineContainer;
	public BridgeContainer				m_BridgeContainer;
	public MapBuildingContainer			m_MapBuildingContainer;
	public MapQuarterContainer			m_MapQuarterContainer;
	public RouteContainer				m_routeContainer;
	public InputController 				m_inputController;
	public GameGrid 					m_gameGrid;
	public GlobalParameters				m_globalParameters;

	private List<BaseManager> 			m_Managers = new List<BaseManager>();
	private Dictionary<Type, BaseManager>		m_ManagersLookup = new Dictionary<Type, BaseManager>();
	private CraftController				m_CraftController = new CraftController();
	public WaterCirclePool				m_waterCirclesPool { get; private set; }	
	public BuildingZoneViewPool			BuildingZoneViewPool { get; private set; }
	public QuarterViewPool				QuarterViewPool { get; private set; }

	/// <summary>
	/// Set by ClearProfile so that quit and pause handlers skip StoreImmediate while the profile is
	/// being wiped.
	/// </summary>
	private bool                        m_DisableStoreRestore = false;
	private float 						m_InitializingProgress = 0.0f;
    /// <summary>
    /// Set by LoadLocation and consumed in LateUpdate, so the switch runs later in the frame rather
    /// than inside the caller's handler.
    /// </summary>
    private bool                        m_NeedLoadLocation = false;
	private int 						m_NeedLoadLocationItemId = Location.DEFAULT_ITEM_ID;
	private Preloader 					m_Preloader;
	private List<GameObject>            m_LoadableObjects = new List<GameObject>();
	private bool						m_ShowFeedbackWindowToUser;
	private float						FeedbackWindowTimer = 0;
	private StorageController			m_StorageController;
	private string						m_ClientBundleVersion;
	/// <summary>
	/// Starts at DateTime.MinValue, so the first memory warning always passes the cooldown test.
	/// </summary>
	private DateTime					m_LastMemoryWarningHandleTime = DateTime.MinValue;
	/// <summary>
	/// Time.time at or after which CheckBundleVersion may run again; 0 until SetupCommonParameters
	/// schedules the first check.
	/// </summary>
	private float 						m_NextCheckBundleVersionTime = 0.0f;

	public MapCameraController			m_MapCamera;
	public CityCameraController			m_CityCamera;

	public event Action 				Started;

	public static					GameManager Instance { get; private set; }
	/// <summary>
	/// Static, so it survives the reload of PreloaderScene; LateLoadLocation and the restore
	/// fallback write it, and the next Init copies it into LocationItemId.
	/// </summary>
	public static int					LoadingLocationItemId { get; private set; }
	public static int					LocationItemId { get; private set; }
	public static LocationProfile		Locationprofile { get; private set; }

	/// <summary>
	/// Static, so it persists across scene reloads: the flag asks the next Init to swap in the
	/// backup profile, and the count caps how often that happens.
	/// </summary>
	private static bool					BackupUseFlag { get; set; } 
	private static int					BackupUseCount { get; set; } 
	/// <summary>
	/// False from the start of the restore block in Init until Restore and CreateBackup have both
	/// succeeded.
	/// </summary>
	public static bool					RestoreSuccessFlag { get; set; } 

	public List<BaseManager> Managers
	{
		get
		{
			return m_Managers;
		}
	}
	public GameConfig Configuration { get; private set; }

	public CraftController CraftController
	{
		get
		{
			return m_CraftController;
		}
	}

	public bool IsInitialized { get; private set; }

	public float InitializingProgress 
	{ 
		get 
		{ 
			return m_InitializingProgress; 
		}
		// Also pushes each value to the Preloader while one is attached; after HidePreloader the
		// field is null and values are only stored.
		private set 
		{
			m_InitializingProgress = value;
			if (m_Preloader != null)
			{
				m_Preloader.UpdateProgress(value);
			}
		}
	}		
	
	public StorageController StorageController 
	{ 
		get 
		{
			// A missing controller is logged with its stack trace through the self-caught
			// exception, but the getter still returns null, so callers keep their own null checks.
			try
			{
				if (m_StorageController == null)
				{
					Debug.LogError("GameManager::StorageController::getter: value is null");
					throw new Exception("GameManager::StorageController::getter: value is null");
				}
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
			return m_StorageController;
		}
		private set 
		{
			m_StorageController = value;
		}
	}	

	public void RefreshMapObjects() 
	{
		m_MapBuildingContainer.RefreshAllBuildings();
		m_mineContainer.RefreshAllMines();
	}

	/// <summary>
	/// Picks the LocationProfile with a matching id, else the entry with id 0, then applies its
	/// camera bounds and start position and instantiates its extra prefabs from "Prefabs/". Returns
	/// early, leaving Locationprofile untouched, if the profile data or both entries are missing.
	/// </summary>
	private void LoadLocationBackground(int locationItemId)
	{
		var locationProfileDataObject = DynamicContentProvider.Load("GameData/MapObjectProfiles/LocationProfiles") as LocationProfileData;
		if (locationProfileDataObject == null)
		{
			Debug.LogError("LocationProfileData is null");
			return;
		}

		LocationProfile locationProfile = locationProfileDataObject.m_LocationProfiles.FirstOrDefault(x => x.m_LocationId == locationItemId);
		if (locationProfile == null)
		{
			locationProfile = locationProfileDataObject.m_LocationProfiles.FirstOrDefault(x => x.m_LocationId == 0);
		}
		if (locationProfile == null)
		{
			Debug.LogError("LocationProfile is null for locationItemId = " + locationItemId);
			return;
		}
		Locationprofile = locationProfile;

		m_MapCamera.HardRestrictionBounds = locationProfile.m_CameraBounds;

		// A zero start position means none is set, so the camera keeps its current position.
		if (locationProfile.m_CameraStartPosition != Vector2.zero)
		{
			m_MapCamera.HardUpdateCameraPosition(locationProfile.m_CameraStartPosition);
		}

		if (locationProfile.m_AdditionalLoadableObjects != null)
		{
			for (int i = 0; i < locationProfile.m_AdditionalLoadableObjects.Length; ++i) 
			{
				// Prefabs that fail to load are skipped without a log; the ones created are kept
				// in m_LoadableObjects.
				GameObject obj = DynamicContentProvider.Load("Prefabs/" + locationProfile.m_AdditionalLoadableObjects[i]) as GameObject;
				if (obj != null)
				{
					GameObject gObject = Instantiate(obj);
					m_LoadableObjects.Add(gObject);
				}
			}
		}
	}

	public void LoadLocation(int locationItemId)
	{
		m_NeedLoadLocation = true;
		m_NeedLoadLocationItemId = locationItemId;
	}

	//Is Required by Store button for invoke it on next frame
	void LateLoadLocation(int locationItemId)
	{
		// Only non-default locations are checked: they must exist in LocationManager and be in the
		// Working state, otherwise nothing is saved or reloaded.
		if (locationItemId != Location.DEFAULT_ITEM_ID)
		{
			var location = LocationManager.Instance.FindLocation(locationItemId);
			if (location == null)
			{
				Debug.LogError("Unable to find location");
				return;
			}

			if (location.State != LocationState.Working)
			{
				Debug.LogError("Invalid location state");
				return;
			}
		}

		// Pending drops are collected and the profile stored before StorageController is nulled,
		// so the save is written by the controller of the location being left.
		DropManager.Instance.CollectRegisteredDrop();
		StoreImmediate();
		LoadingLocationItemId = locationItemId;
		StorageController = null;
		DG.Tweening.DOTween.Clear(true);

		// NOTE: Load async cause SessionTracker crash if have big airtime
		Application.LoadLevel("PreloaderScene");
	}

	void Awake()
	{
		Instance = this;
		StartCoroutine(Init());
	}

	void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// All per-frame work waits for Init to set IsInitialized.
	/// </summary>
	void Update()
	{
		if(!IsInitialized)
		{
			return;
		}
		CheckBundleVersion();
		ShowFeedbackWindowToUser();
	}

	void LateUpdate()
	{
		if(!IsInitialized)
		{
			return;
		}
		// LateUpdate of the storage runs before any pending location switch, so queued storage
		// work is handled with the old controller.
		if(StorageController != null)
		{
			StorageController.LateUpdate();
		}
		if (m_NeedLoadLocation)
		{
			m_NeedLoadLocation = false;
			LateLoadLocation(m_NeedLoadLocationItemId);
		}	
	}

	IEnumerator Init()
	{
		if (IsInitialized)
		{
			Debug.LogError("!!! Reinit GameManager !!!");
			yield break;
		}

		// A zero id is the unset static default on first launch and is mapped to the default
		// location.
		if (LoadingLocationItemId == 0)
		{
			LoadingLocationItemId = Location.DEFAULT_ITEM_ID;
		}

		LocationItemId = LoadingLocationItemId;
		// Progress runs 0.05 here, about 0.30 after the managers (0.25 spread over them), 0.8
		// after the map objects (0.5 over seven steps), then 0.9 and 0.97.
		InitializingProgress = 0.05f;
		m_Preloader = GameObject.FindObjectOfType(typeof(Preloader)) as Preloader;

		InitializeMapContainers();
		SetupGameConfiguration();
		yield return StartCoroutine (SetupManagers());
		SetupCommonParameters();

		// Input stays locked from before map objects are built until after the Preloader is
		// hidden.
		GUIManager.Instance.LockAllInput();	
		yield return StartCoroutine (SetupMapObjects());
		StorageController = new StorageController(LocationItemId);
		StorageController.Init();

		InitializingProgress = 0.8f;
		yield return new WaitForEndOfFrame();

		LoadLocationBackground(LocationItemId);

		InitializingProgress = 0.9f;
		yield return new WaitForEndOfFrame();

		// With neither a profile nor a replacement on the device, a server sync is started and
		// waited on for up to 10 seconds of frame time before the restore runs.
		if (!StorageController.DoesProfileExist() && !StorageController.DoesProfileReplacementExist())
		{
			Debug.Log("Running profile syncing during loading since there is no profile on the device");
			PlayerProfileSyncManager.Instance.StartSyncing(true);

			float timeout = 0;
			while (PlayerProfileSyncManager.Instance.Syncing && timeout < 10.0f)
			{
				yield return new WaitForEndOfFrame();
				timeout += Time.deltaTime;
			}
		}

		try 
		{
			RestoreSuccessFlag = false;
			// A backup swap requested by the previous, failed Init runs before the replacement
			// swap and the Restore.
			if (BackupUseFlag)
			{
				BackupUseFlag = false;
				BackupUseCount += 1;
				
				StorageController.ReplaceProfileWithBackup();
			}
			
			// Order matters: a pending replacement is applied, the result restored, and only a
			// successfully restored profile is copied as the new backup.
			StorageController.ReplaceProfileWithReplacement();
			StorageController.Restore();
			StorageController.CreateBackup ();

			RestoreSuccessFlag = true;
		}
		//fraud protection, restart on any save error
		catch (Exception e)
		{
 			Debug.LogException(e);
			StorageController.CreateBadProfileCopy();

			// Recovery: a failed non-default location reloads into the default one; at the default
			// location the first failure reloads with BackupUseFlag set, so the next Init tries
			// the backup. With BackupUseCount already at 1, neither branch runs and start-up
			// continues with whatever was restored.
			if (LocationItemId != Location.DEFAULT_ITEM_ID)
			{
				LoadingLocationItemId = Location.DEFAULT_ITEM_ID;
				StorageController = null;
				Application.LoadLevel("PreloaderScene");
			}
			else if (BackupUseCount < BACKUP_USE_LIMIT)
			{
				Debug.LogError("Loading from backup");
				BackupUseFlag = true;
				LoadingLocationItemId = Location.DEFAULT_ITEM_ID;
				StorageController = null;
				Application.LoadLevel("PreloaderScene");
			}
		}
		// Managers get OnInstanceStart in registration order, after the profile has been restored.
		foreach (var manager in m_Managers)
		{
			manager.OnInstanceStart();
		}
		IsInitialized = true;

		InitializingProgress = 0.97f;
		yield return new WaitForEndOfFrame();

        // The extra second keeps the Preloader on screen after the final progress value before it
        // is hidden.
        if (m_Preloader != null)
        {
            yield return new WaitForSeconds(1.0f);
            m_Preloader.HidePreloader();
            m_Preloader = null;
        }
		GUIManager.Instance.UnlockAllInput();

		WindowsManager.Instance.StartProcessingWindows();
		SendResumeCommand();
		SendGetAcceptedOutcomeRequestsCommand();
		// Started subscribers run after input is unlocked, windows are processing and both server
		// commands are queued.
		if (Started != null)
		{
			Started();
		}

		SendGameStarterUniqEventIfNeeded();

	}

	void SendGameStarterUniqEventIfNeeded()
	{
		//have to send it at very start of the game
		string gameStarterSentKey = "game_starter_sent";
		// The PlayerPrefs flag turns 1 only once the event is actually reported, so it is retried
		// on later starts until the condition below holds.
		bool gameStarterEventAlreadySended = PlayerPrefs.GetInt(gameStarterSentKey, 0) == 0 ? false : true;
		if (!gameStarterEventAlreadySended)
		{
			// we are not upgraded after our asset bundles version changed, Preloader scene does it
			if (string.IsNullOrEmpty(GameUpdateGuard.Instance.PreviousKnownVersion))
			{
				Debug.Log("Sending game_starter event");
				StatisticsManager.Instance.ReportAssetBundlesDownloadCompletion();
				PlayerPrefs.SetInt(gameStarterSentKey, 1);
			}
		}
	}

	/// <summary>
	/// One-shot: armed by OnGameResumeCommandCompleted, the timer only counts down while no
	/// tutorial is active, and the window is queued once it is below zero with no active window or
	/// city screen open.
	/// </summary>
	void ShowFeedbackWindowToUser()
	{
		if (m_ShowFeedbackWindowToUser && TutorialManager.Instance.ActiveTutorial == null)
		{
			FeedbackWindowTimer -= Time.deltaTime;
			if (FeedbackWindowTimer < 0.0f && WindowsManager.Instance.ActiveWindow == null && CityScreenManager.Instance.m_cityScreen == null) 
			{
				m_ShowFeedbackWindowToUser = false;
				WindowsManager.Instance.EnqueueWindow("UIRateGameWindow");
			}
		}
	}

	/// <summary>
	/// Registration order here is the order later used for Init, OnInstanceStart and OnPause.
	/// </summary>
	IEnumerator SetupManagers() {
		RegisterManager<BankManager>();
		RegisterManager<GlobalMapZoneManager>();
		RegisterManager<InputController>();
		RegisterManager<PlayerProfileManager>();
		RegisterManager<ContractManager>();
		RegisterManager<TransportManager>();
		RegisterManager<BridgeManager>();
		RegisterManager<InventoryManager>();
		RegisterManager<CityScreenManager>();
		RegisterManager<WindowsManager>();
		RegisterManager<GUIManager>();
		RegisterManager<DropManager>();
		RegisterManager<MapEventsManager>();
		RegisterManager<MapBuildingsManager>();
		RegisterManager<MapQuartersManager>();
		RegisterManager<MineManager>();
		RegisterManager<RouteManager>();
		RegisterManager<QuestManager>();
		RegisterManager<CityReputationManager>();
		RegisterManager<TutorialManager>();
		RegisterManager<RandomManager>();
		RegisterManager<ServerCommandTransport>();
		RegisterManager<DaltariaManager>();
		RegisterManager<FacebookManager>();
		RegisterManager<FyberManager>();
		RegisterManager<StatisticsManager>();
		RegisterManager<NotificationManager>();
		RegisterManager<FacebookMineAdminManager>();
		RegisterManager<DailyRewardManager>();
		RegisterManager<ConnectToSocialManager>();
		RegisterManager<NewOfferManager>();
		RegisterManager<GameSettingsManager>();
		RegisterManager<QuestsAssistant>();
		RegisterManager<GlobalEventManager>();
		RegisterManager<MessageManager>();
		RegisterManager<LocationManager>();
		RegisterManager<DeepLinkingManager>();
		RegisterManager<ReputationEventManager>();
		RegisterManager<GiftManager>();
		RegisterManager<ResourceProductivityManager>();
		RegisterManager<PlayerProfileSyncManager>();
		RegisterManager<GameSessionManager>();
		RegisterManager<ResearchManager>();
		RegisterManager<LimitedPurchasesManager>();
		RegisterManager<ServerPendingRewardManager>();
		RegisterManager<GameCenterManager>();
		RegisterManager<GooglePlayServicesManager>();
		RegisterManager<AmazonGameCircleManager>();
		RegisterManager<MicrosoftLiveManager>();
		RegisterManager<BillingManager>();
		RegisterManager<LogicTimeManager>();

		// The 0.25 share is split evenly; with all 51 managers registered each Init adds about
		// 0.0049, one manager per frame.
		float progressDiff = 0.25f / m_Managers.Count;
		foreach (var manager in m_Managers)
		{
			manager.Init();
			InitializingProgress += progressDiff;
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// Only the quarter container falls back to a scene search when the inspector reference is
	/// empty.
	/// </summary>
	void InitializeMapContainers()
	{
		if (m_MapQuarterContainer == null)
		{
		    m_MapQuarterContainer = FindObjectOfType<MapQuarterContainer>();
		}
	}

	IEnumerator SetupMapObjects()
	{
		// Seven containers each add 0.5 / 7, about 0.071, one per frame, in the order forests,
		// mines, cities, routes, bridges, buildings, quarters.
		float progressDiff = 0.5f / 7;
		m_forestContainer.CreateAllForest(LocationItemId);
		InitializingProgress += progressDiff;
		yield return new WaitForEndOfFrame();

		m_mineContainer.CreateMines(LocationItemId);
		InitializingProgress += progressDiff;
		yield return new WaitForEndOfFrame();

		m_cityMapContainer.CreateCities(LocationItemId);
		InitializingProgress += progressDiff;
		yield return new WaitForEndOfFrame();

		m_routeContainer.CreateRoutes(LocationItemId);
		InitializingProgress += progressDiff;
		yield return new WaitForEndOfFrame();

		m_BridgeContainer.CreateBridges(LocationItemId);
		InitializingProgress += progressDiff;
		yield return new WaitForEndOfFrame();

		m_MapBuildingContainer.CreateBuildings(LocationItemId);
		InitializingProgress += progressDiff;
		yield return new WaitForEndOfFrame();

		m_MapQuarterContainer.CreateMapQuarters(LocationItemId);
		InitializingProgress += progressDiff;
		yield return new WaitForEndOfFrame();
	}

	void OnApplicationQuit()
	{
		if (!IsInitialized)
		{
			return;
		}
		// Unlike pause, quit collects registered drops whether or not autocollect is enabled.
		if (Application.isPlaying)
		{
            DropManager.Instance.CollectRegisteredDrop();
			if (!m_DisableStoreRestore) 
			{
				StoreImmediate();
			}
		}
	}

	void OnApplicationPause(bool paused)
	{
		if (!IsInitialized)
		{
			return;
		}
		// Pause all managers
		foreach (var manager in m_Managers)
		{
			manager.OnPause(paused);
		}

		if (paused)
		{
			if (DropManager.Instance.AutocollectEnabled)
			{
				DropManager.Instance.CollectRegisteredDrop();
			}
			if (!m_DisableStoreRestore) 
			{
				StoreImmediate();
			}
		}
		else
		{
			SendResumeCommand();
			SendGetAcceptedOutcomeRequestsCommand();
			// Max keeps any later scheduled check and otherwise pushes the next bundle check 3
			// seconds past the resume.
			m_NextCheckBundleVersionTime = Mathf.Max(m_NextCheckBundleVersionTime, Time.time + GameManager.CHECK_BUNDLE_VERSION_START_DELAY);

			if (StorageController != null)
			{
				StorageController.SendProfileToServer(true);
			}
		}
	}

	private void SendResumeCommand()
	{
		GameResumeCommand command = new GameResumeCommand();
		command.Completed += OnGameResumeCommandCompleted;
		ServerCommandTransport.Instance.EnqueueCommand(command);
	}

	void OnGameResumeCommandCompleted(ServerCommand sender)
	{
		// Copies server data into location, video-offer and ban-record handling; ban records are
		// forwarded only when present.
		GameResumeCommand command = sender as GameResumeCommand;
		
		LocationManager.Instance.RefreshLocationsWithServerProfiles(command.LocationServerProfiles);
		
		FyberManager.Instance.RefreshOffers(command.VideoOffers);
		
		// The 30-second countdown starts only if the feedback window is not already pending, so
		// repeated resumes do not reset it.
		if (command.ShowFeedbackWindowToUser && !m_ShowFeedbackWindowToUser)
		{
			FeedbackWindowTimer = 30.0f;
			m_ShowFeedbackWindowToUser = true;
		}
		
		if(command.PlayerBanRecords != null)
		{
			PlayerProfileManager.Instance.ProcessServerPlayerBanRecords(command.PlayerBanRecords);
		}
	}
		
	private void SendGetAcceptedOutcomeRequestsCommand()
	{
		var command = new GetAcceptedOutcomeRequestsCommand();
		command.Completed += OnGetAcceptedOutcomeRequestsCommandCompleted;
		ServerCommandTransport.Instance.EnqueueCommand(command);		
	}
		
	void OnGetAcceptedOutcomeRequestsCommandCompleted(ServerCommand sender)
	{
		var command = sender as GetAcceptedOutcomeRequestsCommand;
		FacebookMineAdminManager.Instance.RefreshAcceptedOutcomeRequests(command.MineHelpRequests);
		GiftManager.Instance.RefreshAcceptedRequests(command.AskRequests);
	}

	/// <summary>
	/// Returns null when the city has no screen logic, when it is locked (the error goes to
	/// GameErrorHandler), or when a city screen is already open.
	/// </summary>
	public CityScreen ShowCityScreen(CityMapSprite city)
    {
        if (city.m_cityScreenLogic == null)
        {
           return null;
        }

		OptionalOut<GameError> error = new OptionalOut<GameError>();
		bool unlocked = city.m_cityScreenLogic.m_item.CheckUnlock(error);
		
		if(unlocked == false)
		{
			GameErrorHandler.Handle(error.Value);
			return null;
		}
		
		if (CityScreenManager.Instance.m_cityScreen == null)
		{
			DropManager.Instance.CollectRegisteredDrop();
			// Cameras are swapped and MainCameraMode set before the screen is built, so MainCamera
			// already returns the city camera during ShowCityScreen.
			m_MapCamera.gameObject.SetActive(false);
			m_CityCamera.gameObject.SetActive(true);
			MainCameraMode = MainCameraMode.City;

			CityScreen newCityScreen = CityScreenManager.Instance.ShowCityScreen(city.Profile.m_ItemId);

			GlobalEventManager.Instance.RiseEvent(GlobalEvent.ShowCityScreen, newCityScreen);
			if (OnMainCameraModeChange != null)
			{
				OnMainCameraModeChange(MainCameraMode);
			}
			return newCityScreen;
		}
		return null;
    }

    /// <summary>
    /// Mirror of ShowCityScreen: does nothing unless a city screen is open, then restores the map
    /// camera and raises ShowGlobalMap.
    /// </summary>
    public void HideCityScreen()
	{
		if (CityScreenManager.Instance.m_cityScreen != null)
		{
   		    DropManager.Instance.CollectRegisteredDrop();
			CityScreenManager.Instance.HideCityScreen();

			m_MapCamera.gameObject.SetActive(true);
			m_CityCamera.gameObject.SetActive(false);
			MainCameraMode = MainCameraMode.Map;
			GlobalEventManager.Instance.RiseEvent(GlobalEvent.ShowGlobalMap);

			if (OnMainCameraModeChange != null)
			{
				OnMainCameraModeChange(MainCameraMode);
			}
		}
	}

	public void ClearProfile()
	{
		m_DisableStoreRestore = true;
		if (StorageController != null)
		{
			StorageController.Clear();
		}
		StorageController = null;
		Application.LoadLevel("PreloaderScene");
		m_DisableStoreRestore = false;
	}

	public void ReceivedMemoryWarning(string message)
	{
		// The warning is handled only if more than 10 seconds have passed; for example warnings at
		// 0 s, 5 s and 12 s unload assets at 0 s and 12 s.
		if ((DateTime.UtcNow - m_LastMemoryWarningHandleTime).TotalSeconds > MEMORY_WARNING_HANDLER_COOLDOWN)
		{
			Debug.LogWarning("GameManager RECEIVED LOW MEMORY WARNING!");
			Resources.UnloadUnusedAssets();
			m_LastMemoryWarningHandleTime = DateTime.UtcNow;
		}
	}

	private void CheckBundleVersion()
	{
		// Checks are skipped while a tutorial is active; each check, whether or not it shows a
		// window, schedules the next one 180 seconds later.
		if (Time.time >= m_NextCheckBundleVersionTime && TutorialManager.Instance.ActiveTutorial == null)
		{
			m_NextCheckBundleVersionTime = Time.time + CHECK_BUNDLE_VERSION_INTERVAL;
			
			// System.Version compares numerically per component, so "1.9" is lower than "1.10"
			// where a string comparison would say the opposite. No window is queued if either
			// version is empty or an action window already exists or is queued.
			if (!string.IsNullOrEmpty(ClientBundleVersion) 
			    && !string.IsNullOrEmpty(ServerBundleVersion) 
			    && new Version(ClientBundleVersion) < new Version(ServerBundleVersion) 
			    && !WindowsManager.Instance.IsWindowExistsOrEqueued("UIActionWindow"))
			{
				UIActionWindow.ContextData actionWindowData = new UIActionWindow.ContextData();
				actionWindowData.m_WindowTitle  = LocMan.GetStr("update_window_title");
				actionWindowData.m_ButtonTitle  = LocMan.GetStr("update_window_update_button");
				actionWindowData.m_Message = LocMan.GetStr("update_window_message");
				actionWindowData.m_Action = () => {
					Application.OpenURL(Configuration.AppStoreLink);
				};
				WindowsManager.Instance.EnqueueWindow("UIActionWindow", actionWindowData);
			}
		}
	}

	private void SetupGameConfiguration()
	{
		Configuration = GameConfig.GetActiveConfig();
		Debug.Log(String.Format("GameManager::Configuration initialized: {0}", Configuration));
	}

	private void SetupCommonParameters()
	{
		//for tk2d
		Application.targetFrameRate = 30;

		// Device builds pick the tk2d asset platform from the quality level; in the editor the
		// existing setting is left alone.
		if (Application.isPlaying && !Application.isEditor)
		{
			if (Quality.Current == Quality.QualityType.HD)
			{
				tk2dSystem.CurrentPlatform = "2x";
			}
			else
			{
				tk2dSystem.CurrentPlatform = "1x";
			}
		}

		if (Application.isPlaying)
		{
			DG.Tweening.DOTween.Init(false, true, DG.Tweening.LogBehaviour.ErrorsOnly);
			DG.Tweening.DOTween.useSafeMode = true;
		}

		// Each pool is created only if its prefab loads and carries the expected component, so
		// m_waterCirclesPool and BuildingZoneViewPool can stay null.
		GameObject waterCircle = DynamicContentProvider.Load("Prefabs/circle") as GameObject;
		if (waterCircle != null && waterCircle.GetComponent<WaterCircle>() != null)
		{
			m_waterCirclesPool = new WaterCirclePool(waterCircle.GetComponent<WaterCircle>(), 1);
		}

		GameObject building = DynamicContentProvider.Load("Prefabs/BuildingZone") as GameObject;
		if (building != null && building.GetComponent<BuildingZoneView>() != null)
		{
			BuildingZoneViewPool = new BuildingZoneViewPool(building.GetComponent<BuildingZoneView>(), 100);
		}

		QuarterViewPool = new QuarterViewPool();

		GameObject updater = new GameObject("Localization Updater");
		updater.AddComponent<ServerLocalizationUpdater>();

		// The first bundle-version check runs 3 seconds after setup.
		m_NextCheckBundleVersionTime = Time.time + CHECK_BUNDLE_VERSION_START_DELAY;
	}

	public string ClientBundleVersion
	{
		get
		{
			// The version is cached after the first non-empty read; an empty result is fetched
			// again on the next access.
			if(string.IsNullOrEmpty(m_ClientBundleVersion))
			{
				m_ClientBundleVersion = ClientBundle.GetVersion();
			}
			return m_ClientBundleVersion;
		}
	}
	public string ServerBundleVersion { get; set; }

	/// <summary>
	/// One manager per type: an existing scene instance is preferred, otherwise the prefab
	/// "Prefabs/Managers/" plus the type name is instantiated and named after the type. A prefab
	/// without the component is logged and not registered.
	/// </summary>
	private void RegisterManager<T>() where T: BaseManager
	{
		if (!m_ManagersLookup.ContainsKey(typeof(T))) 
		{	
			// if manager is existed in scene, add it
			T manager = FindObjectOfType(typeof(T)) as T;
			if (manager != null)
			{
				m_ManagersLookup[typeof(T)] = manager;
				m_Managers.Add(manager);
			}
			else
			{
	            //instantiate and then add to list
				GameObject managerObject = DynamicContentProvider.Load<GameObject>("Prefabs/Managers/" + typeof(T).Name);

				GameObject instance = Instantiate(managerObject) as GameObject;
				instance.name = typeof(T).Name;

				manager = instance.GetComponent<T>();
				if (manager != null)
                {
					m_ManagersLookup[typeof(T)] = manager;
					m_Managers.Add(manager);
                }
                else
                {
                    Debug.LogError("Cannot register manager type = " + typeof(T).Name);
                }
			}
		}
	}

	/// <summary>
	/// Looks up only managers added by RegisterManager; an unknown type logs an error and returns
	/// null.
	/// </summary>
	public T GetManager<T>() where T: BaseManager
	{
		BaseManager manager;
		if (m_ManagersLookup.TryGetValue(typeof(T), out manager))
		{
			return manager as T;
		}
		else
		{
			Debug.LogError("Cannot find manager type = " + typeof(T).Name);
            return null;
		}

	}

	public void Store()
	{
		if (StorageController != null)
		{
			StorageController.Store();
		}
	}

	public void StoreImmediate()
	{
		if (StorageController != null)
		{
			StorageController.StoreImmediate();
		}
	}

	public Dictionary<string, object> ServerFlagsObject { get; private set; }

	/// <summary>
	/// Subscribers are notified after the new dictionary is in place, so they can read
	/// ServerFlagsObject straight away.
	/// </summary>
	public void SetServerFlagsObject(Dictionary<string, object> flagsObject)
	{
		ServerFlagsObject = flagsObject;
		if (ServerFlagsObjectChangeEvent != null)
		{
			ServerFlagsObjectChangeEvent();
		}
	}
	
	public event Action ServerFlagsObjectChangeEvent;
	
	public event Action<MainCameraMode> OnMainCameraModeChange;

	public MainCameraMode MainCameraMode { get; private set; }

	public Camera MainCamera
	{
		get
		{
			// Chosen by MainCameraMode, which ShowCityScreen and HideCityScreen switch together
			// with the camera objects.
			return MainCameraMode == MainCameraMode.Map ? m_MapCamera.m_CameraComponent : m_CityCamera.m_CameraComponent;
		}
	}
}
