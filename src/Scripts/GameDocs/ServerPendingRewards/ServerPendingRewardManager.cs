/*
 * Polls the server for pending rewards, grants them and tracks which ones the player has taken. A
 * tick countdown triggers a refresh, which queues one ServerPendingRewardCommand at a time built
 * from the taken ids. On success, each returned reward not yet taken goes by its runtime type to a
 * handler, and the ids the command reports are then dropped. Handlers either deposit the reward,
 * queue a window or hand it to the reputation manager. The taken ids are saved and restored
 * through IStorable, and ProcessingLockEnabled suspends sending, handling and accepting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class ServerPendingRewardManager : BaseManager, IStorable, ITickable
{
    /// <summary>
    /// SMALL is the delay before the first refresh after start and after a reward is accepted;
    /// LARGE is the period between later refreshes.
    /// </summary>
    private const float SMALL_REFRESH_INTERVAL = 5f;
    private const float LARGE_REFRESH_INTERVAL = 60;

    /// <summary>
    /// The command in flight, or null. While it is set no new command is queued, and it is cleared
    /// when the command completes.
    /// </summary>
    private ServerPendingRewardCommand m_ActiveCommand;

    /// <summary>
    /// Ids of rewards already granted; they stop a returned reward from being granted twice and are
    /// passed to each new command.
    /// </summary>
    private List<AcceptedServerPendingReward> m_AcceptedRewards = new List<AcceptedServerPendingReward>();

    /// <summary>
    /// Seconds until the next refresh; setting it to 0 makes the next tick refresh.
    /// </summary>
    private float m_RefreshTimer = SMALL_REFRESH_INTERVAL;

    public ServerPendingRewardManager()
    {
    }

    void IStorable.Store(Dictionary<string, object> gameData)
    {
        var rewardData = new List<object>(m_AcceptedRewards.Count);
        foreach (var reward in m_AcceptedRewards)
        {
            rewardData.Add(reward.Store());
        }
        gameData["accepted_rewards"] = rewardData;
    }

    bool IStorable.Restore(Dictionary<string, object> gameData)
    {
        // Restored items are appended to what the list already holds. Entries that fail to restore
        // are logged inside AcceptedServerPendingReward.Restore and skipped, and the method
        // reports success regardless.
        var rewardData = gameData.GetList("accepted_rewards", null);
        if (rewardData != null)
        {
            foreach (var item in rewardData)
            {
                AcceptedServerPendingReward reward;
                if (AcceptedServerPendingReward.Restore(item as Dictionary<string, object>, out reward))
                {
                    m_AcceptedRewards.Add(reward);
                }
            }
        }
        return true;
    }

    void ITickable.Tick(float deltaTime)
    {
        // At 60 fps a timer of 5 reaches zero after about 300 ticks.
        m_RefreshTimer -= deltaTime;
        if (m_RefreshTimer <= 0f)
        {
            // Reset before Refresh, so a refresh skipped because of the lock or an active command
            // is next tried only after the full 60 seconds.
            m_RefreshTimer = LARGE_REFRESH_INTERVAL;
            Refresh();
        }
    }

    /// <summary>
    /// Null when GameManager.Instance is null; otherwise the manager registered with GameManager.
    /// </summary>
    public static ServerPendingRewardManager Instance
    {
        get
        {
            if (GameManager.Instance != null)
            {
                return GameManager.Instance.GetManager<ServerPendingRewardManager>();
            }

            return null;
        }
    }

    /// <summary>
    /// While true, no command is queued and completed commands are discarded unprocessed.
    /// IsRewardAccepable also returns false, so no reward is accepted.
    /// </summary>
    public bool ProcessingLockEnabled
    {
        get;
        set;
    }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        // A completed purchase zeroes the timer so the server is polled on the next tick.
        BillingManager.Instance.PurchaseCompleted += OnPurchaseCompleted;

        m_RefreshTimer = SMALL_REFRESH_INTERVAL;
    }

    public override void OnPause(bool paused)
    {
        base.OnPause(paused);
        if (!paused)
        {
            // Resuming from pause forces a refresh on the next tick.
            m_RefreshTimer = 0f;
        }
    }
    
    private void OnPurchaseCompleted(BillingTransaction transaction)
    {
        m_RefreshTimer = 0f;
    }

    private void Refresh()
    {
        SendRewardCommand();
    }

    private void SendRewardCommand()
    {
        if (ProcessingLockEnabled)
        {
            return;
        }

        if (m_ActiveCommand != null)
        {
            return;
        }

        // The ids are copied at send time, so ids accepted while the command is in flight are not
        // in this list.
        var acceptedRewardIds = m_AcceptedRewards.Select(x => x.Id).ToList();
        m_ActiveCommand = new ServerPendingRewardCommand(acceptedRewardIds);
        m_ActiveCommand.Completed += OnRewardCommandCompleted;
        ServerCommandTransport.Instance.EnqueueCommand(m_ActiveCommand);
    }

    private void OnRewardCommandCompleted(ServerCommand sender)
    {
        // Under the lock the response is discarded and the taken ids are kept. A failed command is
        // treated the same way, so the same ids go out with the next command.
        if (ProcessingLockEnabled)
        {
        }
        else if (m_ActiveCommand.Succeded)
        {
            if (m_ActiveCommand.PendingRewards != null)
            {
                bool needResetTimeCheater = false;

                m_ActiveCommand.PendingRewards.Sort();
                foreach (var reward in m_ActiveCommand.PendingRewards)
                {
                    if (reward == null)
                    {
                        continue;
                    }

                    // Skips ids already taken, including ones a handler accepted earlier in this
                    // same loop, so a duplicate in one response is granted once.
                    if (!IsRewardAccepable(reward.Id))
                    {
                        continue;
                    }

                    if (reward is ServerPendingRewardCommon)
                    {
                        ProcessCommonReward(reward as ServerPendingRewardCommon);
                    }
                    else if (reward is ServerPendingRewardDailyBonus)
                    {
                        ProcessDailyReward(reward as ServerPendingRewardDailyBonus);
                    }
                    else if (reward is ServerPendingRewardInAppPurchase)
                    {
                        ProcessInAppPurchaseReward(reward as ServerPendingRewardInAppPurchase);
                    }
                    else if (reward is ServerPendingRewardSupportTeam)
                    {
                        ProcessSupportReward(reward as ServerPendingRewardSupportTeam);
                    }
                    else if (reward is ServerPendingRewardMat)
                    {
                        ProcessMatReward(reward as ServerPendingRewardMat);
                    }
                    else if (reward is ServerPendingRewardReputationLeaderboard)
                    {
                        ProcessReputationLeaderboardReward(reward as ServerPendingRewardReputationLeaderboard);
                    }

                    // The flag counts even when the handler returned early because the player is
                    // away from the default location, or when no handler matched the type.
                    if (reward.ResetTimeCheaterFlag)
                    {
                        needResetTimeCheater = true;
                    }
                }

                // The cheater state is reset at most once per response, however many rewards set
                // the flag.
                if (needResetTimeCheater)
                {
                    ResetTimeCheaterState();
                }
            }

            // Drops taken ids that appear in the command's AcceptedRewardIds; this runs whether or
            // not PendingRewards was null.
            m_AcceptedRewards.RemoveAll(arg => m_ActiveCommand.AcceptedRewardIds.Contains(arg.Id));
        }
        // Cleared on every path so the next Refresh can queue a new command.
        m_ActiveCommand = null;
    }

    public bool IsRewardAccepable(long id)
    {
        if (ProcessingLockEnabled)
        {
            return false;
        }

        for (int i = 0; i < m_AcceptedRewards.Count; ++i)
        {
            if (m_AcceptedRewards[i].Id == id)
            {
                return false;
            }
        }

        return true;
    }

    public void AcceptServerPendingReward(ServerPendingReward reward)
    {
        // Ids already present and calls under the lock are ignored, so this path never adds the
        // same id twice.
        if (IsRewardAccepable(reward.Id))
        {
            var acceptedReward = new AcceptedServerPendingReward(reward.Id);
            m_AcceptedRewards.Add(acceptedReward);

            // Last 5 seconds refresh command do not affect new arrived packs.
            m_RefreshTimer = SMALL_REFRESH_INTERVAL;
        }
    }

    private void ProcessCommonReward(ServerPendingRewardCommon reward)
    {
        if (GameConfig.GetActiveConfig().LogExtraInfo)
        {
            Debug.LogFormat("ServerPendingRewardManager::ProcessCommonReward reward={0}", reward);
        }

        // Away from the default location the reward is not added to the taken list, so a later
        // response carrying it can still grant it.
        if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
        {
            return;
        }

        Tools.Deposit(reward.Pay, GameTransactionContextType.ServerCommonReward, 0, true, 0);
        AcceptServerPendingReward(reward);
        UiUtility.ShowPurchaseSuccessWindow(reward.Pay);
    }

    private void ProcessSupportReward(ServerPendingRewardSupportTeam reward)
    {
        if (GameConfig.GetActiveConfig().LogExtraInfo)
        {
            Debug.LogFormat("ServerPendingRewardManager::ProcessSupportReward reward={0}", reward);
        }

        if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
        {
            return;
        }

        Tools.Deposit(reward.Pay, GameTransactionContextType.ServerSupportTeam, 0, true, 0);
        AcceptServerPendingReward(reward);
        UiUtility.ShowPurchaseSuccessWindow(reward.Pay);
    }

    private void ProcessMatReward(ServerPendingRewardMat reward)
    {
        if (GameConfig.GetActiveConfig().LogExtraInfo)
        {
            Debug.LogFormat("ServerPendingRewardManager::ProcessMatReward reward={0}", reward);
        }

        if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
        {
            return;
        }

        Tools.Deposit(reward.Pay, GameTransactionContextType.ServerMatReward, 0, true, 0);
        AcceptServerPendingReward(reward);
        UiUtility.ShowPurchaseSuccessWindow(reward.Pay);
    }

    private void ProcessDailyReward(ServerPendingRewardDailyBonus reward)
    {
        if (GameConfig.GetActiveConfig().LogExtraInfo)
        {
            Debug.LogFormat("ServerPendingRewardManager::ProcessDailyReward reward={0}", reward);
        }

        if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
        {
            return;
        }

        // Queues the daily window only when none exists or is queued. This handler does not add
        // the id to the taken list.
        if (!WindowsManager.Instance.IsWindowExistsOrEqueued("UIDailyRewardWindow"))
        {
            UIDailyRewardWindow.ContextData context = new UIDailyRewardWindow.ContextData();
            context.m_ServerReward = reward;

            WindowsManager.Instance.EnqueueWindow("UIDailyRewardWindow", context);
        }
    }

    private void ProcessInAppPurchaseReward(ServerPendingRewardInAppPurchase reward)
    {
        if (GameConfig.GetActiveConfig().LogExtraInfo)
        {
            Debug.LogWarningFormat("ServerPendingRewardManager::ProcessInAppPurchaseReward reward={0}", reward);
        }

        // Unlike the other depositing handlers there is no location check; the deposit targets the
        // location id from the reward's metadata.
        Tools.Deposit(reward.Pay, GameTransactionContextType.InAppPurchase, 0, true, reward.Meta.TargetLocationId);
        AcceptServerPendingReward(reward);
        UiUtility.ShowPurchaseSuccessWindow(reward.Pay);
    }

    private void ProcessReputationLeaderboardReward(ServerPendingRewardReputationLeaderboard reward)
    {
        if (GameConfig.GetActiveConfig().LogExtraInfo)
        {
            Debug.LogWarningFormat("ServerPendingRewardManager::ProcessReputationLeaderboardReward reward={0}", reward);
        }

        if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
        {
            return;
        }

        // The id is not added to the taken list here; the reward is passed to
        // ReputationEventManager as it is.
        ReputationEventManager.Instance.RegisterPendingReward(reward);
    }

    /// <summary>
    /// Marks the profile as NeedStopBan and resets the time cheater detector. Each step is skipped
    /// when its manager instance is null.
    /// </summary>
    private void ResetTimeCheaterState()
    {
        var playerProfileManager = PlayerProfileManager.Instance;
        if (playerProfileManager != null)
        {
            playerProfileManager.CheaterState = PlayerProfileManager.CheaterStatus.NeedStopBan;
        }

        var logicTimeManager = LogicTimeManager.Instance;
        if (logicTimeManager != null)
        {
            logicTimeManager.CheaterDetector.Reset();
        }
    }
}
