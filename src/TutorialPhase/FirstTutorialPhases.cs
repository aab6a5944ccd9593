/*
 * Builds the first tutorial as a lazily built, ordered sequence of phase objects. It sets a window
 * filter, hides the quest and social panels, and guides clicks on mines 5, 1 and 3. After that it
 * covers a route, transport contracts, map drops, a level-up, the quest window and a mine upgrade.
 * Statistic steps use the constructor's id and rise from 100 to 4300, then end with 100000; the
 * values 400 to 600 are skipped. A new enumeration rebuilds every phase, including each
 * LocMan.GetStr lookup, from the start.
 */
using System.Collections;
using System.Collections.Generic;

public class FirstTutorialPhases : IEnumerable<TutorialPhase>
{
    /// <summary>
    /// Stores the id that every statistic phase in this sequence reports under.
    /// </summary>
    public FirstTutorialPhases(int statisticsTutorialId)
    {
        StatisticsTutorialId = statisticsTutorialId;
    }

    #region IEnumerable implementation

    /// <summary>
    /// Returns the generic iterator, so a non-generic foreach gets the same phases.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Set only in the constructor and read once for each statistic phase.
    /// </summary>
    public int StatisticsTutorialId { get; private set; }

    #endregion

    #region IEnumerable<TutorialPhase> implementation

    public IEnumerator<TutorialPhase> GetEnumerator()
    {
        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100);

        // Every window type that a later phase waits for appears here. UIShopWindow and
        // UIDebugWindow are listed as well.
        yield return new PhaseEnableWindowFilter(new []
        {
            "UIMineWindow",
            "UIShopWindow",
            "UIMineBuildWindow",
            "UIRapidWindow",
            "UIRouteBuildWindow",
            "UITransportWindow",
            "UIRapidContractWindow",
            "UILevelUpWindow",
            "UIQuestWindow",
            "UIMineUpgradeWindow",
            "UIDebugWindow",
        });
        yield return new PhaseWaitForSeconds();

        // Both panels are hidden here. Near the end, only the first is shown again with (true,
        // false), and the second stays false for the rest of the sequence.
        yield return new PhaseSetQuestAndSocialPanelsVisibility(false, false);

        // Messages given no anchor argument use PhaseShowMessage's default anchor.
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor1-1"));
        yield return new PhaseWaitForClick();

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor1-2"));
        yield return new PhaseClickMapMine(5);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 200);

        // Mine 5's window is waited for before its contract button 0 is clicked.
        yield return new PhaseWaitForWindow<UIMineWindow>();

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor1-3"), TutorialMessageAnchor.Right);
        yield return new PhaseClickMineWindowContractButton(0);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 300);

        // This hide, wait and CloseCompletedQuests pattern recurs after later contract steps. At
        // this point the message is shown again before the closing phase so the player reads it
        // before clicking.
        yield return new PhaseHideMessage();
        yield return new PhaseWaitForSeconds(); // Completed quests are displayed after UI refresh.
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor1-4"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseCloseCompletedQuests();
        yield return new PhaseWaitForClick();

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor3-1"), TutorialMessageAnchor.Right);
        yield return new PhaseClickMapMine(1);

        // The statistic jumps from 300 to 700 here.
        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 700);

        yield return new PhaseWaitForWindow<UIMineWindow>();
        yield return new PhaseClickMineWindowContractButton(0);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 800);

        yield return new PhaseHideMessage();
        yield return new PhaseWaitForSeconds(); // Completed quests are displayed after UI refresh.
        yield return new PhaseCloseCompletedQuests();

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor4-1"));
        // Mine 3 is clicked twice in a row. The first click is followed by a wait for
        // UIMineBuildWindow, the second by a wait for UIRapidWindow.
        yield return new PhaseClickMapMine(3);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 900);

        yield return new PhaseWaitForWindow<UIMineBuildWindow>();
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor4-2"));
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1000);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor5-1"));
        yield return new PhaseClickMapMine(3);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1100);

        yield return new PhaseWaitForWindow<UIRapidWindow>();
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1200);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor6-1"), TutorialMessageAnchor.BottomLeft);
        // A 0.5 s wait comes before each route-related click (the HUD route, the route select and
        // the tie-layer click).
        yield return new PhaseWaitForSeconds(0.5f);
        yield return new PhaseClickHudRoute();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1300);

        yield return new PhaseWaitForSeconds(0.5f);
        yield return new PhaseClickMapRouteSelect(3);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1400);

        yield return new PhaseWaitForWindow<UIRouteBuildWindow>();
        yield return new PhaseHideMessage();
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1500);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor6-2"));
        yield return new PhaseWaitForSeconds(0.5f);
        yield return new PhaseClickMapTielayer(3);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1600);

        yield return new PhaseWaitForWindow<UIRapidWindow>();
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor6-3"));
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1700);


        yield return new PhaseHideMessage();
        yield return new PhaseWaitForSeconds(); // Completed quests are displayed after UI refresh.
        yield return new PhaseCloseCompletedQuests();

        // Contract execution is completed before mine 5 is focused. The completion wait that
        // follows must finish before mine 5 can be clicked.
        yield return new PhaseCompleteTransportContractsExecution();

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor7-1"));
        yield return new PhaseFocusMapMine(5);

        yield return new PhaseWaitForTransportContractsCompletition();
        yield return new PhaseClickMapMine(5);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1800);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor7-2"));
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseCollectMapDrop();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1900);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor8-1"), TutorialMessageAnchor.Right);
        yield return new PhaseClickMapMine(3);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2000);

        yield return new PhaseWaitForWindow<UIMineWindow>();

        yield return new PhaseWaitForSeconds();

        yield return new PhaseClickMineWindowTransportButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2100);

        yield return new PhaseWaitForWindow<UITransportWindow>();
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor8-2"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseWaitForSeconds(0.1f);
        // The transport window's use buttons are clicked for 14 and then 703, each after its own
        // message.
        yield return new PhaseClickTransportWindowUseButton(14);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2200);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor8-3"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseClickTransportWindowUseButton(703);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2300);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor9-1"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2400);

        // Unlike the earlier occurrences, this completed-quest close has no HideMessage in front
        // of it.
        yield return new PhaseWaitForSeconds(); // Completed quests are displayed after UI refresh.
        yield return new PhaseCloseCompletedQuests();

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor10-1"));
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseClickMapTransport(3);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2500);

        yield return new PhaseWaitForWindow<UIRapidContractWindow>();
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor10-2"));
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2600);

        yield return new PhaseWaitForTransportContractsCompletition();
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor11-1"));
        // Both mines, 1 and 3, are passed together in a single click phase.
        yield return new PhaseClickMapMines(new [] {1, 3});

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2700);

        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseCollectMapDrop();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2800);

        yield return new PhaseHideMessage();
        yield return new PhaseWaitForWindow<UILevelUpWindow>();
        // The level-up window's default button is clicked with 2.0f as its second argument instead
        // of the default.
        yield return new PhaseClickWindowDefaultButton(0.05f, 2.0f);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 2900);

        // Re-shows the first panel only; the second argument stays false.
        yield return new PhaseSetQuestAndSocialPanelsVisibility(true, false);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor12-1"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseWaitForClick();

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor12-2"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseClickHudPlotQuestInfoButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3000);

        yield return new PhaseWaitForWindow<UIQuestWindow>();
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor13-1"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseClickQuestWindowTaskButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3100);

        yield return new PhaseClickMapMine(1);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3200);

        yield return new PhaseWaitForWindow<UIMineWindow>();
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor13-3"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3300);

        yield return new PhaseHideMessage();
        yield return new PhaseWaitForWindow<UIMineUpgradeWindow>();
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3400);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor13-4"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseClickMapMine(1);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3500);

        yield return new PhaseWaitForWindow<UIRapidWindow>();
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3600);

        yield return new PhaseHideMessage();
        yield return new PhaseClickHudPlotQuestMainButton(false);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3700);

        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseCollectMapDrop();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3800);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor14-1"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseClickMapMine(1);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 3900);

        yield return new PhaseWaitForWindow<UIMineWindow>();
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor14-2"), TutorialMessageAnchor.Left);
        // The Next button, a default wait and contract button index 1 come in that order. Earlier
        // contract clicks used index 0.
        yield return new PhaseClickMineWindowNextButton();

        yield return new PhaseWaitForSeconds();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 4000);

        yield return new PhaseClickMineWindowContractButton(1);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 4100);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor14-3"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseClickMapMine(1);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 4200);

        // The accelerate price for mine 1 is set before the rapid-contract window is waited for
        // and confirmed.
        yield return new PhaseEnsureMineContractAcceleratePrice(1);

        yield return new PhaseWaitForWindow<UIRapidContractWindow>();
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 4300);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor15-1"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseWaitForClick();

        // The closing 100000 step comes after the final message is clicked away.
        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100000);
    }

    #endregion
}
