/*
 * Saves and loads game state: each registered IStorable writes into or reads from its own
 * dictionary, keyed by its runtime type name, and the combined dictionary is serialized to a JSON
 * file under the persistent data path, with statistics in a second file. Init must run first, as
 * it creates both storages and registers the managers in the order they are stored and restored.
 * Store can be deferred to the end of a frame through a flag, and Update uploads a compressed copy
 * of the last stored data on a timer. A restore-in-progress flag blocks saving and nested restores
 * while objects reload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameDataManager : BaseManager
{
	/// <summary>
	/// Seconds between automatic uploads; the upload fires on the first frame after the countdown
	/// drops below zero, so with 60 slightly over a minute apart.
	/// </summary>
	public float m_SendProfileTimeout = 60f;

	private float m_SendProfileRemainTime;

	private Dictionary<string, object> m_gameData;

	private Dictionary<string, object> m_StatisticsData;

	private List<IStorable> m_registeredObjects;

	private IStorage m_storage;

	private IStorage m_StatisticsStorage;

	[NonSerialized]
	public bool m_allowStore = true;

	private bool m_RestoreInProgress;

	private bool m_PendingStoreFlag;

	public static GameDataManager Instance
	{
		get
		{
			return GameManager.Instance.GetManager<GameDataManager>();
		}
	}

	public override void Init()
	{
		m_storage = new JSONStorage(Application.persistentDataPath + "/gameData.json");
		m_StatisticsStorage = new JSONStorage(Application.persistentDataPath + "/statistics.json");
		m_registeredObjects = new List<IStorable>();
		m_gameData = new Dictionary<string, object>();
		m_StatisticsData = new Dictionary<string, object>();
		m_allowStore = true;
		m_RestoreInProgress = false;
		m_PendingStoreFlag = false;
		// This order is the order Store writes and Restore reloads objects, so moving a line
		// changes which managers are already reloaded when a later one restores.
		RegisterObject(PlayerProfileManager.Instance);
		RegisterObject(GlobalMapZoneManager.Instance);
		RegisterObject(RouteManager.Instance);
		RegisterObject(CityScreenManager.Instance);
		RegisterObject(ContractManager.Instance);
		RegisterObject(TransportManager.Instance);
		RegisterObject(MineManager.Instance);
		RegisterObject(MapBuildingsManager.Instance);
		RegisterObject(InventoryManager.Instance);
		RegisterObject(QuestManager.Instance);
		RegisterObject(BridgeManager.Instance);
		RegisterObject(SoundManager.Instance);
		RegisterObject(CityReputationManager.Instance);
		RegisterObject(RandomManager.Instance);
		RegisterObject(FacebookMineAdminManager.Instance);
		RegisterObject(TutorialManager.Instance);
		RegisterObject(ConnectToSocialManager.Instance);
		RegisterObject(OfferManager.Instance);
		RegisterObject(LogicTimeManager.Instance);
		m_SendProfileRemainTime = m_SendProfileTimeout;
	}

	public void RegisterObject(IStorable storebleObject)
	{
		m_registeredObjects.Add(storebleObject);
	}

	/// <summary>
	/// Deletes both files through the old storages and resets to a fresh state; the registration
	/// list is emptied too, so Store and Restore touch no objects until they are registered again.
	/// </summary>
	public override void Clear()
	{
		if (m_storage != null)
		{
			m_storage.Clear();
		}
		if (m_StatisticsStorage != null)
		{
			m_StatisticsStorage.Clear();
		}
		m_storage = new JSONStorage(Application.persistentDataPath + "/gameData.json");
		m_StatisticsStorage = new JSONStorage(Application.persistentDataPath + "/statistics.json");
		m_registeredObjects = new List<IStorable>();
		m_gameData = new Dictionary<string, object>();
		m_StatisticsData = new Dictionary<string, object>();
		m_allowStore = true;
		m_RestoreInProgress = false;
		m_PendingStoreFlag = false;
	}

	/// <summary>
	/// Only raises a flag; LateUpdate then performs a single Store for the frame however many times
	/// this was called.
	/// </summary>
	public void StoreDeffered()
	{
		m_PendingStoreFlag = true;
	}

	public void Store()
	{
		// Storing while Restore is reloading objects would write half-restored state, so the call
		// is dropped.
		if (m_RestoreInProgress)
		{
			return;
		}
		if (m_allowStore)
		{
			GameDiagnostics.Watch watch = new GameDiagnostics.Watch("Store");
			watch.Start();
			foreach (IStorable registeredObject in m_registeredObjects)
			{
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				registeredObject.Store(dictionary);
				// Restore finds the data again under this same type-name key, so renaming a
				// registered class leaves its saved section unread.
				m_gameData[registeredObject.GetType().ToString()] = dictionary;
				m_gameData["client_version"] = GameManager.Instance.ClientBundleVersion;
			}
			m_storage.Serialize(m_gameData);
			watch.LogElapsed("Store Finished");
		}
		// Statistics are rebuilt and written even when game data storing is disabled.
		m_StatisticsData = new Dictionary<string, object>();
		StatisticsManager.Instance.Store(m_StatisticsData);
		m_StatisticsStorage.Serialize(m_StatisticsData);
	}

	/// <summary>
	/// Uploads the data from the last Store rather than a fresh snapshot: it is turned into JSON,
	/// deflate-compressed and queued as a save command, and nothing is sent during a restore, while
	/// storing is disabled, or if either step returns null.
	/// </summary>
	public void SaveProfileToServer(bool ignoreServerTime = false)
	{
		if (!m_RestoreInProgress && m_allowStore)
		{
			if (m_gameData == null)
			{
				Store();
			}
			if (m_gameData != null)
			{
				string text = MiniJSON.Json.Serialize(m_gameData);
				if (text != null)
				{
					byte[] playerProfileData = DeflateStringCompression.Compress(text);
					if (playerProfileData != null)
					{
						SaveProfileCommand saveProfileCommand = new SaveProfileCommand(playerProfileData);
						saveProfileCommand.IgnoreServerTime = ignoreServerTime;
						ServerCommandTransport.Instance.EnqueueCommand(saveProfileCommand);
					}
				}
			}
		}
	}

	private void Update()
	{
		// Counts down by frame time; the timer is reset before uploading so the next interval
		// starts at once.
		if (m_SendProfileRemainTime < 0f)
		{
			m_SendProfileRemainTime = m_SendProfileTimeout;
			SaveProfileToServer();
		}
		else
		{
			m_SendProfileRemainTime -= Time.deltaTime;
		}
	}

	private void LateUpdate()
	{
		if (m_PendingStoreFlag)
		{
			m_PendingStoreFlag = false;
			Store();
		}
	}

	public void Restore()
	{
		if (m_RestoreInProgress)
		{
			return;
		}
		// Set before any reading so that Store and Restore calls made by objects being restored
		// are ignored; the finally block clears it even when an object throws, though that
		// exception still propagates.
		m_RestoreInProgress = true;
		try
		{
			GameDiagnostics.Watch watch = new GameDiagnostics.Watch("Restore");
			watch.Start();
			m_gameData.Clear();
			m_gameData = m_storage.Deserialize();
			foreach (IStorable registeredObject in m_registeredObjects)
			{
				Dictionary<string, object> data = m_gameData.GetData(registeredObject.GetType().ToString());
				registeredObject.Restore(data);
				watch.LogElapsed(registeredObject.GetType().ToString());
			}
			// A failure reading statistics is logged and replaced by an empty statistics set, so
			// it cannot undo the game-data restore that already finished.
			try
			{
				m_StatisticsData = m_StatisticsStorage.Deserialize();
				StatisticsManager.Instance.Restore(m_StatisticsData);
			}
			catch (Exception exception)
			{
				Debug.LogException(exception);
				m_StatisticsData = new Dictionary<string, object>();
				StatisticsManager.Instance.Restore(m_StatisticsData);
			}
		}
		finally
		{
			m_RestoreInProgress = false;
		}
	}

	/// <summary>
	/// Backups cover only the game-data storage; statistics are not backed up.
	/// </summary>
	public void CreateBackup()
	{
		m_storage.CreateBackup();
	}

	public bool IsBackupExists()
	{
		return m_storage.IsBackupExists();
	}

	public bool RestoreBackup()
	{
		return m_storage.RestoreBackup();
	}
}
