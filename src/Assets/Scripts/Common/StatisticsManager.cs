/*
 * Turns gameplay, purchase and session events into statistics reports, queues them with
 * StatisticsBatcher and uploads stored batch files from the tick loop. Init creates the primary
 * service and, unless configuration disables statistics, a list of secondary services;
 * OnInstanceStart then subscribes to level-up, purchase, quest and contract events and turns
 * ticking back on. Tick loads the oldest batch file and sends it to the primary service. Only
 * after the primary service reports success are the secondary services given the same reports and
 * the file deleted. m_ReportingInProgress allows one upload at a time, and players below the
 * beginner level get small batches and a shorter check interval.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;

public class StatisticsManager : BaseManager, IStorable, ITickable
{
	/// <summary>
	/// Players whose level is below this value, so levels up to 6, count as beginners. That
	/// switches the batcher to small-batch mode and the empty-queue wait to
	/// BEGINNER_REFRESH_TIME_INTERVAL.
	/// </summary>
	private const int BEGINNER_MODE_PLAYER_LEVEL = 7;

	/// <summary>
	/// Seconds to wait after Tick finds no stored batch, for non-beginners. For example, an empty
	/// check at Time.time 100 puts the next check at 160.
	/// </summary>
	private const float NORMAL_REFRESH_TIME_INTERVAL = 60f;
	/// <summary>
	/// The beginner wait: the same empty check at Time.time 100 puts the next check at 110.
	/// </summary>
	private const float BEGINNER_REFRESH_TIME_INTERVAL = 10f;
	private const int COUNT_THRESHOLD = 10;
	private const int BATCH_SIZE = 64;

	/// <summary>
	/// Receives every batch first, and its callback decides whether the batch is forwarded to the
	/// secondary services and its file deleted.
	/// </summary>
	private IStatisticsService m_PrimaryStatisticsService;
	/// <summary>
	/// Starts as an empty list, so forwarding and type lookups made before Init fills it find no
	/// services; Init replaces it in both branches.
	/// </summary>
	private List<IStatisticsService> m_SecondaryStatisticsServices = new List<IStatisticsService>();

	/// <summary>
	/// Number of in-app purchases already reported, stored under "inapp_count". Each purchase
	/// report carries the value from before the increment.
	/// </summary>
	private int m_InAppPurchaseCount;
    /// <summary>
    /// Set when a batch goes to the primary service and cleared in its callback whether or not it
    /// succeeded; while it is set, Tick and ProcessBatch start no new upload.
    /// </summary>
    private bool m_ReportingInProgress;
	/// <summary>
	/// Time.time before which Tick does not look for a batch. It starts at 0, so the first tick
	/// checks at once. It only moves forward when no batch is found, so queued batches go out back
	/// to back.
	/// </summary>
	private float m_NextReportTimeThreshold;
	/// <summary>
	/// Unix seconds of the previous tutorial report, or of instance start; ReportTutorial reports
	/// the gap from it as the step duration.
	/// </summary>
	private long m_LastTutorialReportTimestamp;

	public static StatisticsManager Instance
	{
		get
		{
			// Resolves the manager through GameManager on every access and yields null when no
			// GameManager exists.
			return GameManager.Instance != null ? GameManager.Instance.GetManager<StatisticsManager>() : null;
		}
	}

    /// <summary>
    /// Typed reference kept apart from the secondary list so ReportAssetBundlesDownloadCompletion
    /// can call a method specific to this service; it stays null when statistics are disabled.
    /// </summary>
    public AppsFlyerStatisticsService AppsFlyerStatisticsServiceInstance
    {
        get;
        private set;
    }

    /// <summary>
    /// Same role as the reference above: set only when statistics are enabled and used for the
    /// asset-bundle completion event.
    /// </summary>
    public MatStatisticsService MatStatisticsServiceInstance
    {
        get;
        private set;
    }

	public override void Init()
	{
		base.Init();
       
		// The primary service is created even when statistics are disabled, so stored batches are
		// still uploaded to it; only the secondary services are left out.
		m_PrimaryStatisticsService = new MetricStatisticsService();

		// With statistics disabled, successful uploads reach no secondary service and both typed
		// service references stay null.
		if (GameManager.Instance.Configuration.StatisticsDisabled)
		{
			m_SecondaryStatisticsServices = new List<IStatisticsService>(); 
		}
		else
		{
            AppsFlyerStatisticsServiceInstance = new AppsFlyerStatisticsService();
            MatStatisticsServiceInstance = new MatStatisticsService();

			// Successful batches are forwarded in the order of this list. The two manager
			// singletons are added as whatever instances exist at this moment.
			m_SecondaryStatisticsServices = new List<IStatisticsService>() 
			{
                MatStatisticsServiceInstance,
                new Dev2DevStatisticsService(),
                AppsFlyerStatisticsServiceInstance,
                new GoogleAnalyticsStatisticsService(),
				DaltariaManager.Instance,
				FacebookManager.Instance,
			};
		}
        
		// Keeps the manager off until OnInstanceStart has subscribed to game events and sets it
		// back to true.
		enabled = false;

        // Must run after the list is built, because it searches the list; the event subscription
        // then reapplies the flags whenever the server flags object changes.
        ProcessServerFlags();
        GameManager.Instance.ServerFlagsObjectChangeEvent += GameManager_ServerFlagsObjectChangeEvent;
	}

	public override void OnInstanceStart()
	{
		base.OnInstanceStart();
        // Each level-up both queues a level report and recomputes the beginner batch mode.
        PlayerProfileManager.Instance.OnLevelUp += OnPlayerLevelUp;
        BillingManager.Instance.PurchaseCompleted += OnPurchaseCompleted;

		// ReSharper disable PossibleNullReferenceException
		foreach (Quest quest in QuestManager.Instance.Quests.Where(arg => arg.ItemData.m_Category != QuestCategory.Dialog))
		{
			// Only the non-dialog quests in Quests at the moment this runs are subscribed.
			quest.Activated += OnQuestActivated;
			quest.Closed += OnQuestClosed;
		}
		// ReSharper restore PossibleNullReferenceException

		ContractManager.Instance.ContractClosed += OnContractClosed;

		enabled = true;

		// Starting the timer here makes the first ReportTutorial measure from instance start
		// instead of reporting a zero delta.
		m_LastTutorialReportTimestamp = Tools.GetUnixTimeInSeconds();

		// Applies the batch mode for the current level before any upload; OnPlayerLevelUp
		// recomputes it later.
		RefreshStatisticsBatcherMode();
        // The cache is filled from disk and outdated files are removed before Tick first asks for
        // the oldest file.
        StatisticsBatchFilesCache.Refresh();
        StatisticsBatchFilesCache.DeleteOutdatedFiles();
	}

	public void Tick(float deltaTime)
	{
        // A found batch leaves the threshold unchanged, so the next one is tried on the first tick
        // after the callback clears the flag. Only an empty queue pushes the next check out, for
        // example from Time.time 50 to 60 for a beginner.
        if (Time.time > m_NextReportTimeThreshold && !m_ReportingInProgress)
        {
			StatisticsBatch batch = GetOldestBatch();
			if (batch != null)
			{
				ProcessBatch(batch);
			}
			else
			{
				m_NextReportTimeThreshold = Time.time + GetRefreshTimeInterval();
			}
        }
    }

	private StatisticsBatch GetOldestBatch()
	{
		// The cache is rescanned only when it holds no files, which picks up batch files written
		// since the last scan.
		if (!StatisticsBatchFilesCache.AnyFileExists())
		{
			StatisticsBatchFilesCache.Refresh();
		}
        
		string filePath = StatisticsBatchFilesCache.GetOldestFilePath();
		if (filePath != null)
		{
			StatisticsBatch batch = StatisticsBatchUtility.LoadFromFile(filePath);
			if (batch != null)
			{
				return batch;
			}

			// An unreadable file is deleted so it cannot stay the oldest file forever. This tick
			// still returns null, so Tick waits a full interval even if other files remain.
			StatisticsBatchFilesCache.DeleteFile(filePath);
		}

		return null;
	}

	private void ProcessBatch(StatisticsBatch batch)
	{
		// Repeats Tick's check so that a direct call cannot start a second upload while one is
		// pending.
		if (!m_ReportingInProgress)
		{
            Debug.LogWarning("StatisticsManager START REPORTING");
			
			m_ReportingInProgress = true;

			// The lambda captures the batch so the callback knows which reports to forward and
			// which file to delete.
			StatisticsServiceReportCallback callback = success => OnPrimaryServiceReportCompleted(success, batch);
			m_PrimaryStatisticsService.Report(batch.Reports, callback);    
		}
	}

	private void OnPrimaryServiceReportCompleted(bool success, StatisticsBatch batch)
	{
        // On failure the file is kept and the threshold was not moved, so the same oldest batch is
        // retried on the next tick once the flag is cleared.
        if (success)
		{
			foreach (IStatisticsService service in m_SecondaryStatisticsServices)
			{
                // Secondary services get no callback; their outcome is not awaited, and the file
                // is deleted right after the loop.
                service.Report(batch.Reports, null);
			}
			
			StatisticsBatchFilesCache.DeleteFile(batch.Path);
		}

		m_ReportingInProgress = false;
	    Debug.LogWarning(string.Format("StatisticsManager COMPLETE REPORTING success={0}", success));
	}

	private void OnPlayerLevelUp(int level)
	{
		// The level report is queued before the batch mode is recomputed for the new level.
		ReportLevelUp(level);
		RefreshStatisticsBatcherMode();
	}

	private void OnPurchaseCompleted(BillingTransaction transaction)
	{
		ReportInAppPurchase(transaction);
	}
	
	private void OnQuestActivated(Quest quest)
	{
		ReportQuestStart(quest.ItemData.m_itemId);
	}

	private void OnQuestClosed(Quest quest)
	{
		ReportQuestFinish(quest.ItemData.m_itemId);
	}

	private void OnContractClosed(ContractManager sender, Contract contract)
	{
		ReportContractFinish(contract.ItemData.m_itemId);
	}

	//
	//Events
	//

    public void ReportAssetBundlesDownloadCompletion()
    {
        // Both references stay null when statistics are disabled or before Init, so each call is
        // guarded.
        if (AppsFlyerStatisticsServiceInstance != null)
        {
            AppsFlyerStatisticsServiceInstance.ReportAssetBundlesDownloadingCompletion();
        }

        if (MatStatisticsServiceInstance != null)
        {
            MatStatisticsServiceInstance.ReportAssetBundlesDownloadingCompletion();
        }
    }

    public void ReportGameLoadingTime(float loadingTimeInSeconds)
    {
        // Report methods here build a report with the current session id, the current Unix time
        // and the real-money balance, followed by the event fields. They queue it with
        // StatisticsBatcher.AddReport rather than sending it; uploads happen only from Tick.
        StatisticsReport report = new GameLoadingTimeReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, loadingTimeInSeconds);
        StatisticsBatcher.AddReport(report);
    }

	public void ReportShopPurchase(string productId, string productName, string purchaseType, int quantity, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new ShopPurchaseStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, 
                                                                   productId, productName, purchaseType, quantity, price, purchasedGoldPrice);
        StatisticsBatcher.AddReport(report);
   	}

	public void ReportQuestFinish(int questItemId)
	{
		StatisticsReport report = new QuestFinishStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, questItemId);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportQuestStart(int questItemId)
	{
		StatisticsReport report = new QuestStartStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, questItemId);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportQuestTaskAccelerate(int questItemId, int taskItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new QuestTaskAccelerateStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal,
			                                                               questItemId, taskItemId, price, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportContractStart(int contractItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new ContractStartStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal,
			                                                        contractItemId, price, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportContractFinish(int contractItemId)
	{
		StatisticsReport report = new ContractFinishStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, contractItemId);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportContractAccelerate(int contractItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new ContractAccelerateStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, contractItemId, price, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportBridgeBuildStart(int bridgeItemId, Pay price, int purchasedGoldPrice)
	{
		// The final false marks a build start; ReportBridgeBuildAccelerate passes true to the same
		// report type.
		StatisticsReport report = new BridgeBuildReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal,
			                                            bridgeItemId, price, purchasedGoldPrice, false);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportLevelUp(int level)
	{
		// MoneyReal goes in twice: once as the common balance field and once beside MoneyGame as
		// part of the level snapshot.
		StatisticsReport report = new LevelStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, level, PlayerProfileManager.Instance.MoneyGame, PlayerProfileManager.Instance.MoneyReal);
		StatisticsBatcher.AddReport(report);
	}

    public void ReportMineBuildUpgradeStart(int mineItemId, int mineGroupId, Pay price, int purchasedGoldPrice)
    {
        // False marks a start; ReportMineBuildUpgradeAccelerate sends the same report type with
        // true.
        StatisticsReport report = new MineBuildUpgradeReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, mineItemId, mineGroupId, price, purchasedGoldPrice, false);
        StatisticsBatcher.AddReport(report);
    }

    public void ReportQuarterBuildUpgradeStart(int cityItemId, int quarterItemId, Pay price, int purchasedGoldPrice)
    {
        StatisticsReport report = new QuarterBuildUpgradeReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, cityItemId, quarterItemId, price, purchasedGoldPrice, false);
        StatisticsBatcher.AddReport(report);
    }

    public void ReportDropRandomPart(int itemId, int quantity)
    {
        StatisticsReport report = new DropRandomPartReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, itemId, quantity);
        StatisticsBatcher.AddReport(report);
    }
	
    public void ReportQuarterBuildUpgradeAccelerate(int cityItemId, int quarterItemId, Pay price, int purchasedGoldPrice)
	{
		// Shares QuarterBuildUpgradeReport with the start method, with the final flag set to true.
		StatisticsReport report = new QuarterBuildUpgradeReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, cityItemId, quarterItemId, price, purchasedGoldPrice, true);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportMineBuildUpgradeAccelerate(int mineItemId, int mineGroupId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new MineBuildUpgradeReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, mineItemId, mineGroupId, price, purchasedGoldPrice, true);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportBridgeBuildAccelerate(int bridgeItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new BridgeBuildReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, bridgeItemId, price, purchasedGoldPrice, true);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportAirContractRefresh(Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new AirContractRefreshReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, price, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportMineAdministratorPurchase(int administratorItemId, int mineGroupId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new MineAdministratorPurchaseReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, administratorItemId, mineGroupId, price, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportMapZoneOpen(int zoneItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new MapZoneOpenReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, zoneItemId, price, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportMapEventStart(int mapEventItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new MapEventReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, mapEventItemId, price, purchasedGoldPrice, false);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportMapEventFailure(int mapEventItemId, Pay price, int purchasedGoldPrice)
	{
		// A failure is the same MapEventReport type as a start, told apart by the final true.
		StatisticsReport report = new MapEventReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, mapEventItemId, price, purchasedGoldPrice, true);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportRouteBuildStart(int routeId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new RouteBuildReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, routeId, price, purchasedGoldPrice, false);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportRouteBuildAccelerate(int routeId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new RouteBuildReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, routeId, price, purchasedGoldPrice, true);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportEngineRent(int transportItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new EngineRentReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, transportItemId, price, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportRepairStart(int transportItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new RepairReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, transportItemId, price, purchasedGoldPrice, false);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportRepairAccelerate(int transportItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new RepairReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, transportItemId, price, purchasedGoldPrice, true);
		StatisticsBatcher.AddReport(report);
	}

    public void ReportReputationPurchase(int cityItemId, Pay price, int purchasedGoldPrice)
    {
        StatisticsReport report = new ReputationPurchaseReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, cityItemId, price, purchasedGoldPrice);
        StatisticsBatcher.AddReport(report);
    }

    public void ReportTutorial(int tutorialId, int tutorialStep)
	{
		// The delta stays 0 when no positive previous timestamp exists.
		int delta = 0;
		if (m_LastTutorialReportTimestamp > 0)
		{
			// For example, previous 1000 and now 1045 give 45 seconds; Mathf.Max turns a negative
			// difference from a clock set back into 0.
			delta = Mathf.Max(0, Mathf.CeilToInt(Tools.GetUnixTimeInSeconds() - m_LastTutorialReportTimestamp));
		}
		// The timestamp is updated before the report is built, so the next call measures from this
		// report.
		m_LastTutorialReportTimestamp = Tools.GetUnixTimeInSeconds();

		StatisticsReport report = new TutorialStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, tutorialId, tutorialStep, delta);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportInAppPurchase(BillingTransaction transaction)
	{
        // The counter is passed before the increment, so the first purchase is reported with 0 and
        // the second with 1.
        StatisticsReport report = new InAppPurchaseStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, transaction, m_InAppPurchaseCount);
		StatisticsBatcher.AddReport(report);
		m_InAppPurchaseCount++;
	}

	public void ReportInAppPurchaseAttempt(string productId, string context)
	{
		StatisticsReport report = new InAppPurchaseContextStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, productId, context);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportRouteStartUpgrading(int routeId, int level, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new RouteUpgradeReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, routeId, level, price, purchasedGoldPrice, false);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportRouteRapidFinishUpgrading(int routeId, int level, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new RouteUpgradeReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, routeId, level, price, purchasedGoldPrice, true);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportEngineStartUpgrading(int transportItemId, Pay price, int purchasedGoldPrice) 
	{
		StatisticsReport report = new EngineUpgradeReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, transportItemId, price, purchasedGoldPrice, false);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportEngineRapidFinishUpgrading(int transportItemId, Pay price, int purchasedGoldPrice)
	{
		StatisticsReport report = new EngineUpgradeReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, transportItemId, price, purchasedGoldPrice, true);
		StatisticsBatcher.AddReport(report);
	}

    public void ReportLocationComplete(int locationItemId, bool victory)
    {
        StatisticsReport report = new LocationCompleteStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, 
                                                                       locationItemId, victory);        
        StatisticsBatcher.AddReport(report);
    }

    public void ReportApplyOffer(int offerId, int bankServiceId, Pay price, int purchasedGoldPrice, int itemId)
    {
        StatisticsReport report = new ApplyOfferStatisticsReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal,
                                                                 offerId, bankServiceId, price, purchasedGoldPrice, itemId);
        StatisticsBatcher.AddReport(report);
    }

    public void ReportGameSession(long startTime, long finishTime, long startLevel, long finishLevel, long startSilver, long finishSilver, long startGold, long finishGold, long incomeGold, long incomePurchasedGold,
                                  long activeTrainsCount, long maxActiveTrainsCount, long totalTrainsCount, long lastWindowDeltaTime)
    {
        // The session id is read once so the log line and the report carry the same value.
        long gameSessionId = GameSessionManager.Instance.CurrentSessionId;

        Debug.LogWarningFormat("GameSessionManager::ReportGameSession startTime={0} finishTime={1} delta={2} sessionId={3}", startTime, finishTime, finishTime - startTime, gameSessionId);

        StatisticsReport report = new GameSessionReport(gameSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal,
            startTime, finishTime, startLevel, finishLevel, startSilver, finishSilver, startGold, finishGold, incomeGold, incomePurchasedGold,
            activeTrainsCount, maxActiveTrainsCount, totalTrainsCount, lastWindowDeltaTime);

        StatisticsBatcher.AddReport(report);
    }

    public void ReportGameTransaction(bool isIncome, Pay pay, GameTransactionContextType contextType, int contextItemId)
    {
        StatisticsReport report = new GameTransactionReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, pay, isIncome, contextType, contextItemId);        
        StatisticsBatcher.AddReport(report);
    }

    public void ReportVideoOffer(int offerId, FyberStartOffersResult result)
    {
        // Result codes: 0 for Aborted, 1 for OK and 2 for any other value of the enum.
        int resultId;
        if (result == FyberStartOffersResult.Aborted)
        {
            resultId = 0;
        }
        else if (result == FyberStartOffersResult.OK)
        {            
            resultId = 1;
        }
        else
        {
            resultId = 2;
        }

        StatisticsReport report = new VideoOfferReport(GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal,
                                                       offerId, resultId);
        StatisticsBatcher.AddReport(report);
    }

	public void ReportStartResearch(ResearchItem researchItem, Pay pay, int purchasedGoldPrice)
	{
		StatisticsReport report = new StartResearchReport(researchItem.m_itemId, GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, pay, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportInstantFinishResearch(ResearchItem researchItem, Pay pay, int purchasedGoldPrice)
	{
		// A null item is reported with id 0 instead of throwing.
		int researchItemId = researchItem != null ? researchItem.m_itemId : 0;
		StatisticsReport report = new InstantFinishResearchReport(researchItemId, GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, pay, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportCraft(BaseItem craftedItem, Pay pay, int purchasedGoldPrice)
	{
		// A null crafted item becomes id 0.
		int craftedItemId = craftedItem != null ? craftedItem.m_itemId : 0;
		StatisticsReport report = new CraftReport(craftedItemId, GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, pay, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportDismantle(BaseItem dismantledItem)
	{
		// A null dismantled item becomes id 0.
		int dismantledItemId = dismantledItem != null ? dismantledItem.m_itemId : 0;
		StatisticsReport report = new DismantleReport(dismantledItemId, GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportInstallModification(EngineModificationItem modificationItem, TransportItem engineItem, int modificationLevel, Pay pay, int purchasedGoldPrice)
	{
		// Each null item becomes id 0 on its own, so the report can carry one real id and one
		// zero.
		int modificationItemId = modificationItem != null ? modificationItem.m_itemId : 0;
		int engineItemId = engineItem != null ? engineItem.m_itemId : 0;
		StatisticsReport report = new InstallModificationReport(modificationItemId, engineItemId, modificationLevel, GameSessionManager.Instance.CurrentSessionId, Tools.GetUnixTimeInSeconds(), PlayerProfileManager.Instance.MoneyReal, pay, purchasedGoldPrice);
		StatisticsBatcher.AddReport(report);
	}

	public void ReportScreen(string screenName)
	{
		try
		{
			// Picks the first secondary service of this type; when statistics are disabled the
			// list is empty and nothing is reported.
			GoogleAnalyticsStatisticsService googleAnalyticsStatisticsService = m_SecondaryStatisticsServices.FirstOrDefault(arg => arg is GoogleAnalyticsStatisticsService) as GoogleAnalyticsStatisticsService;
			if (googleAnalyticsStatisticsService != null)
			{
				googleAnalyticsStatisticsService.ReportScreen(screenName);
			}
		}
		catch (Exception exception)
		{
			// Any exception from the lookup or the service is logged and not rethrown, so screen
			// reporting cannot break the caller.
			Debug.LogException(exception);
		}
	}

	//
	//IStorable implementation
	//

	public void Store(Dictionary<string, object> data)
	{
		// Only the purchase counter is written here; this method saves no pending reports.
		data["inapp_count"] = m_InAppPurchaseCount;
	}

	public bool Restore(Dictionary<string, object> data)
	{
		m_InAppPurchaseCount = data.GetInt("inapp_count");

		// Saved reports are grouped under "reports" by type, with one list per report type.
		Dictionary<string, object> reportsData = data.GetData("reports");

		// Each key must match the type name exactly. A report type with no line here is not
		// re-queued after a restore.
		RestoreReports<AirContractRefreshReport>(reportsData.GetList("AirContractRefreshReport"));
		RestoreReports<BridgeBuildReport>(reportsData.GetList("BridgeBuildReport"));
		RestoreReports<ContractAccelerateStatisticsReport>(reportsData.GetList("ContractAccelerateStatisticsReport"));
		RestoreReports<ContractFinishStatisticsReport>(reportsData.GetList("ContractFinishStatisticsReport"));
		RestoreReports<ContractStartStatisticsReport>(reportsData.GetList("ContractStartStatisticsReport"));
		RestoreReports<DropRandomPartReport>(reportsData.GetList("DropRandomPartReport"));        
		RestoreReports<EngineRentReport>(reportsData.GetList("EngineRentReport"));        
		RestoreReports<InAppPurchaseStatisticsReport>(reportsData.GetList("InAppPurchaseStatisticsReport"));
		RestoreReports<InAppPurchaseContextStatisticsReport>(reportsData.GetList("InAppPurchaseContextStatisticsReport"));
		RestoreReports<LevelStatisticsReport>(reportsData.GetList("LevelStatisticsReport"));
		RestoreReports<MapEventReport>(reportsData.GetList("MapEventReport"));
		RestoreReports<MapZoneOpenReport>(reportsData.GetList("MapZoneOpenReport"));
		RestoreReports<MineAdministratorPurchaseReport>(reportsData.GetList("MineAdministratorPurchaseReport"));
		RestoreReports<MineBuildUpgradeReport>(reportsData.GetList("MineBuildUpgradeReport"));
		RestoreReports<QuarterBuildUpgradeReport>(reportsData.GetList("QuarterBuildUpgradeReport"));
		RestoreReports<QuestFinishStatisticsReport>(reportsData.GetList("QuestFinishStatisticsReport"));
		RestoreReports<QuestStartStatisticsReport>(reportsData.GetList("QuestStartStatisticsReport"));
		RestoreReports<QuestTaskAccelerateStatisticsReport>(reportsData.GetList("QuestTaskAccelerateStatisticsReport"));
		RestoreReports<RepairReport>(reportsData.GetList("RepairReport"));
        RestoreReports<ReputationPurchaseReport>(reportsData.GetList("ReputationPurchaseReport"));
		RestoreReports<RouteBuildReport>(reportsData.GetList("RouteBuildReport"));
		RestoreReports<ShopPurchaseStatisticsReport>(reportsData.GetList("ShopPurchaseStatisticsReport"));
		RestoreReports<TutorialStatisticsReport>(reportsData.GetList("TutorialStatisticsReport"));
		RestoreReports<RouteUpgradeReport>(reportsData.GetList("RouteUpgradeReport"));
		RestoreReports<EngineUpgradeReport>(reportsData.GetList("EngineUpgradeReport"));
        RestoreReports<LocationCompleteStatisticsReport>(reportsData.GetList("LocationCompleteStatisticsReport"));
        RestoreReports<ApplyOfferStatisticsReport>(reportsData.GetList("ApplyOfferStatisticsReport"));
        RestoreReports<GameSessionReport>(reportsData.GetList("GameSessionReport"));
        RestoreReports<GameTransactionReport>(reportsData.GetList("GameTransactionReport"));
        RestoreReports<VideoOfferReport>(reportsData.GetList("VideoOfferReport"));
		RestoreReports<StartResearchReport>(reportsData.GetList("StartResearchReport"));
		RestoreReports<InstantFinishResearchReport>(reportsData.GetList("InstantFinishResearchReport"));
		RestoreReports<CraftReport>(reportsData.GetList("CraftReport"));
		RestoreReports<DismantleReport>(reportsData.GetList("DismantleReport"));
		RestoreReports<InstallModificationReport>(reportsData.GetList("InstallModificationReport"));
        RestoreReports<GameLoadingTimeReport>(reportsData.GetList("GameLoadingTimeReport"));

		// Returns true in every case, because bad entries are skipped or logged inside
		// RestoreReports.
		return true;
	}

	private void RestoreReports<T>(List<object> reportObjects) where T : StatisticsReport, new()
	{
		// A missing list is skipped, and entries that are not dictionaries are ignored.
		if (reportObjects != null)
		{
			foreach (object reportObject in reportObjects)
			{
				Dictionary<string, object> reportDictionary = reportObject as Dictionary<string, object>;
				if (reportDictionary != null)
				{
					try
					{
						// A fresh T is queued only if its own Restore accepts the data. An
						// exception from one entry is logged and the loop moves on to the next.
						T report = new T();
						if (report.Restore(reportDictionary))
						{
							StatisticsBatcher.AddReport(report);
						}
					}
					catch (Exception exception)
					{
						Debug.LogException(exception);
					}
				}
			}
		}
	}

    //
    //ServerFlags
    //

    void GameManager_ServerFlagsObjectChangeEvent()
    {
        ProcessServerFlags();
    }

    void ProcessServerFlags()
    {
        GameManager gm = GameManager.Instance;
        // Returns early when there is no GameManager or no flags object, leaving the service's
        // Enabled state as it was.
        if (gm == null)
        {
            return;
        }

        Dictionary<string, object> serverFlags = gm.ServerFlagsObject;
        if (serverFlags == null)
        {
            return;
        }

        // The service exists only when statistics are enabled, so with them disabled the flag has
        // no effect.
        Dev2DevStatisticsService d2d = m_SecondaryStatisticsServices.FirstOrDefault(service => service is Dev2DevStatisticsService) as Dev2DevStatisticsService;
        if (d2d != null)
        {
            int enabled = serverFlags.GetInt("sdk_d2d");
            // A flag value of 0 disables the service, and any other value, such as 1 or 2, enables
            // it.
            d2d.Enabled = enabled == 0 ? false : true;
        }
    }
    
    private void RefreshStatisticsBatcherMode()
    {
        // Small-batch mode follows the beginner check, so it turns off once the player reaches
        // BEGINNER_MODE_PLAYER_LEVEL.
        StatisticsBatcher.SmallBatchModeEnabled = IsBeginnerModeActive();
    }
    
    private float GetRefreshTimeInterval()
    {
        // For example, level 3 gives a 10-second wait after an empty check, and level 7 gives 60.
        return IsBeginnerModeActive() ? BEGINNER_REFRESH_TIME_INTERVAL : NORMAL_REFRESH_TIME_INTERVAL;
    }
    
    private bool IsBeginnerModeActive()
    {
        PlayerProfileManager profileManager = PlayerProfileManager.Instance;
        if (profileManager != null)
        {
            int playerLevel = profileManager.PlayerLevel;
            // Level 6 returns true and level 7 returns false; without a profile manager the method
            // returns false, which selects normal mode.
            return playerLevel < BEGINNER_MODE_PLAYER_LEVEL;
        }
        return false;
    }
}
