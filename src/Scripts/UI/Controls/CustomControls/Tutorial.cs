/*
 * Runs one tutorial as a sequence of phases pulled lazily from an enumerable, moving through the
 * WaitingForStart, Working and Finished states. Start freezes many game systems in OnStart, raises
 * StartEvent and starts the first phase. Each phase's Completed callback either starts the next
 * phase or ends the tutorial, and Finish restores those systems in OnFinish. State guards Start
 * and Finish so that each acts once and later calls do nothing. Discard asks the current phase of
 * a running tutorial to complete unsuccessfully.
 */
using System;
using System.Collections.Generic;

public class Tutorial
{
    public int Id { get; private set; }
    public TutorialState State { get; private set; }
    public bool Skipable {get;set;}
    public bool CloseAllWindows { get; set; }
    public bool CloseCityScreen { get; set; }

    /// <summary>
    /// Enumeration begins only in Start, where the enumerator is created; Finish drops it, so it is
    /// null outside the Working state.
    /// </summary>
    private IEnumerable<TutorialPhase> m_PhasesSource;
    private IEnumerator<TutorialPhase> m_PhasesSourceEnumerator;

    public event Action<Tutorial> StartEvent;
    public event Action<Tutorial> FinishEvent;
    public event Action<Tutorial, TutorialPhase> PhaseStartEvent;
    public event Action<Tutorial, TutorialPhase> PhaseFinishEvent;

    /// <summary>
    /// A new tutorial waits for Start, is not skippable, and closes windows and the city screen
    /// unless its creator overrides these flags.
    /// </summary>
    public Tutorial(int id, IEnumerable<TutorialPhase> phasesSource)
    {
        Id = id;
        State = TutorialState.WaitingForStart;
        Skipable = false;
        CloseAllWindows = true;
        CloseCityScreen = true;
        m_PhasesSource = phasesSource;
    }

    public void Start()
    {
        if (State == TutorialState.WaitingForStart)
        {
            State = TutorialState.Working;
            m_PhasesSourceEnumerator = m_PhasesSource.GetEnumerator();
            // OnStart runs before StartEvent, so listeners already see the game systems locked.
            OnStart();
            if (StartEvent != null)
            {
                StartEvent(this);
            }
            // If the source yields nothing, this call finishes the tutorial at once, still inside
            // Start.
            StartNextPhase();
        }
    }

    public void Finish()
    {
        if (State == TutorialState.Working)
        {
            State = TutorialState.Finished;
            m_PhasesSourceEnumerator = null;
            OnFinish();
            if (FinishEvent != null)
            {
                FinishEvent(this);
            }
        }
    }

    public void Discard()
    {
        // The state check comes first, so the enumerator, which is null before Start and after
        // Finish, is read only while Working.
        if (State == TutorialState.Working && m_PhasesSourceEnumerator.Current != null)
        {
            // Completing with false reaches OnPhaseCompleted only if the phase raises Completed;
            // that path then finishes the tutorial instead of moving on.
            m_PhasesSourceEnumerator.Current.Complete(false);
        }
    }

    private void StartNextPhase()
    {
        // A null phase counts as the end of the sequence: the tutorial finishes without asking for
        // later phases.
        if (m_PhasesSourceEnumerator.MoveNext() && m_PhasesSourceEnumerator.Current != null)
        {
            TutorialPhase phase = m_PhasesSourceEnumerator.Current;
            // Subscribing before phase.Start lets a phase that completes during its own Start
            // still advance the tutorial; in that case its PhaseStartEvent fires after its
            // PhaseFinishEvent and after the following phase has begun.
            phase.Completed += OnPhaseCompleted;
            phase.Start();
            if (PhaseStartEvent != null)
            {
                PhaseStartEvent(this, phase);
            }
        }
        else
        {
            Finish();
        }
    }

    private void OnPhaseCompleted(TutorialPhase sender, bool success)
    {
        // Unsubscribing first means the tutorial ignores a second Completed from the same phase.
        sender.Completed -= OnPhaseCompleted;

        if (PhaseFinishEvent != null)
        {
            PhaseFinishEvent(this, sender);
        }

        if (success)
        {
            StartNextPhase();
        }
        else
        {
            Finish();
        }
    }

    #region overridables
    private void OnStart()
    {
        // Saves the game immediately, then blocks profile storing until OnFinish allows it again.
        GameManager.Instance.StoreImmediate();
        if (GameManager.Instance.StorageController != null)
        {
            GameManager.Instance.StorageController.AllowStoreProfileFlag = false;
        }
        var dropManager = DropManager.Instance;
        // Pending drops are collected before autocollect is switched off.
        dropManager.CollectRegisteredDrop();
        dropManager.AutocollectEnabled = false;
        var timerManager = LogicTimeManager.Instance;
        timerManager.ContractTimerEnabled = false;
        timerManager.QuarterTimerEnabled = false;
        timerManager.MineTimerEnabled = false;
        timerManager.RouteTimerEnabled = false;
        var guiManager = GUIManager.Instance;
        guiManager.m_TutorialCamera.enabled = true;
        guiManager.LockAllInput();
        guiManager.m_ContractAutoScrollLock = true;
        guiManager.m_QuestBubblesLock = true;
        guiManager.PurchaseConfirmLocked = true;
        foreach(var item in guiManager.LeftHud.QuestPanel.PlotQuestList.Items)
        {
            item.HideBubble(true);
        }
        MessageManager.Instance.DisableMessages();
        TransportManager.Instance.BreakageEnabled = false;
        FacebookManager.Instance.AppSharingEnabled = false;
        GameSettingsManager.Instance.ShowClockLock = true;
        ContractManager.Instance.CheckContractRewardExcessDisabled = true;
        NewOfferManager.Instance.LockOfferWindow = true;
        RouteManager.Instance.DeactivateSelectionModeOnClickEnabled = false;
        DeepLinkingManager.Instance.DeeplinkProcessingLocked = true;
        NotificationManager.Instance.Locked = true;
        ServerPendingRewardManager.Instance.ProcessingLockEnabled = true;

        // Both flags come from the creator, and OnFinish does not reopen what is closed here.
        if (CloseAllWindows)
            WindowsManager.Instance.CloseAllWindows();
        if (CloseCityScreen)
            GameManager.Instance.HideCityScreen();
    }

    private void OnFinish()
    {
        // Undoes the OnStart locks. It also hides every tutorial overlay, shows the quest and
        // shield panels, disables and resets the window open filter, and turns off free healer
        // install mode. Any lock added to OnStart needs its release here.
        if (GameManager.Instance.StorageController != null)
        {
            GameManager.Instance.StorageController.AllowStoreProfileFlag = true;
        }
        var guiManager = GUIManager.Instance;
        guiManager.TutorialButton.SkipButtonVisibile = false;
        guiManager.TutorialArrow.Hide();
        guiManager.TutorialButton.Hide();
        guiManager.TutorialFocus.Hide();
        guiManager.TutorialMessage.Hide();
        guiManager.LeftHud.QuestPanel.Show();
        guiManager.LeftHud.ShieldPanel.Show();
        guiManager.m_TutorialCamera.enabled = false;
        guiManager.UnlockAllInput();
        guiManager.m_ContractAutoScrollLock = false;
        guiManager.m_QuestBubblesLock = false;
        guiManager.PurchaseConfirmLocked = false;
        var timerManager = LogicTimeManager.Instance;
        timerManager.ContractTimerEnabled = true;
        timerManager.QuarterTimerEnabled = true;
        timerManager.MineTimerEnabled = true;
        timerManager.RouteTimerEnabled = true;
        TransportManager.Instance.BreakageEnabled = true;
        TransportManager.Instance.HealController.InstallHealerFreeModeEnabled = false;
        WindowsManager.Instance.OpenFilter.Enabled = false;
        WindowsManager.Instance.OpenFilter.ResetFilter();
        MessageManager.Instance.EnableMessages();
        DropManager.Instance.AutocollectEnabled = true;
        FacebookManager.Instance.AppSharingEnabled = true;
        GameSettingsManager.Instance.ShowClockLock = false;
        ContractManager.Instance.CheckContractRewardExcessDisabled = false;
        NewOfferManager.Instance.LockOfferWindow = false;
        DeepLinkingManager.Instance.DeeplinkProcessingLocked = false;
        NotificationManager.Instance.Locked = false;
        RouteManager.Instance.DeactivateSelectionModeOnClickEnabled = true;
        ServerPendingRewardManager.Instance.ProcessingLockEnabled = false;
    }
    #endregion
}
