/*
 * Builds the mine employee tutorial as an iterator of phase objects. A start check comes right
 * after the window filter. The player then works through mine 10's admin window, a contract on
 * mine 1 and its acceleration, collects the drop, and returns to mine 10. Statistic steps under
 * the constructor's id rise in hundreds from 100 to 1300 and end with 100000. Phases and localized
 * strings are created only as the consumer advances, and every enumeration starts from the
 * beginning.
 */
using System.Collections;
using System.Collections.Generic;

public class MineEmployeeTutorialPhases : IEnumerable<TutorialPhase>
{
    /// <summary>
    /// Keeps the id that the statistic phases report under; it cannot change afterwards.
    /// </summary>
    public MineEmployeeTutorialPhases(int statisticsTutorialId)
    {
        StatisticsTutorialId = statisticsTutorialId;
    }

    #region IEnumerable implementation

    /// <summary>
    /// Gives non-generic callers the same generic iterator.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #region Properties

    public int StatisticsTutorialId { get; private set; }

    #endregion

    #region IEnumerable<TutorialPhase> implementation

    public IEnumerator<TutorialPhase> GetEnumerator()
    {
        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100);;

        // Only these three windows are listed, and they are the only window types the later phases
        // wait for or close.
        yield return new PhaseEnableWindowFilter(new string[]
        {
            "UIMineAdminWindow",
            "UIMineWindow",
            "UIRapidContractWindow",
        });
        // The start check is yielded after the filter and before any wait, focus or message.
        yield return new PhaseCheckStartMineEmployeeTutorial();
        yield return new PhaseWaitForSeconds();

        yield return new PhaseFocusMapMine(10);

        yield return new PhaseShowMessage(381, LocMan.GetStr("upr_tutor1"));
        yield return new PhaseWaitForClick();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 200);;

        yield return new PhaseShowMessage(381, LocMan.GetStr("upr_tutor2"));
        yield return new PhaseWaitForClick();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 300);;

        yield return new PhaseShowMessage(381, LocMan.GetStr("upr_tutor3"));
        yield return new PhaseClickMapMine(10);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 400);;

        yield return new PhaseWaitForWindow<UIMineAdminWindow>();
        yield return new PhaseShowMessage(381, LocMan.GetStr("upr_tutor4"));
        yield return new PhaseClickMineAdminWindowFindButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 500);;

        // The admin window is closed first. Mine 1's contracts are then completed, waited on,
        // closed and given free transport, and transport completion is awaited. All of this runs
        // before the next message asks for a click on mine 1.
        yield return new PhaseCloseWindow<UIMineAdminWindow>();
        yield return new PhaseCompleteMineContractsExecution(1);
        yield return new PhaseWaitForMineContractsCompletition(1);
        yield return new PhaseCloseMineContracts(1);
        yield return new PhaseEnsureFreeTransportForMineContract(1);
        yield return new PhaseWaitForTransportContractsCompletition();

        yield return new PhaseShowMessage(381, LocMan.GetStr("upr_tutor5"));
        // The start price is set before mine 1 is clicked and before contract button 0 is pressed
        // in its window.
        yield return new PhaseEnsureMineContractStartPrice(1);
        yield return new PhaseClickMapMine(1);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 600);

        yield return new PhaseHideMessage();

        yield return new PhaseWaitForWindow<UIMineWindow>();
        yield return new PhaseClickMineWindowContractButton(0);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 700);

        yield return new PhaseShowMessage(381, LocMan.GetStr("upr_tutor6"));
        // The accelerate price is set before the transport click that leads to
        // UIRapidContractWindow.
        yield return new PhaseEnsureMineContractAcceleratePrice(1);
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseClickMapTransport(1);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 800);

        yield return new PhaseWaitForWindow<UIRapidContractWindow>();
        yield return new PhaseHideMessage();
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 900);

        // Mine 1's contracts are waited on again before the click that leads to the map drop.
        yield return new PhaseWaitForMineContractsCompletition(1);
        yield return new PhaseClickMapMine(1);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1000);

        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseCollectMapDrop();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1100);

        yield return new PhaseShowMessage(381, LocMan.GetStr("upr_tutor7"));
        yield return new PhaseClickMapMine(10);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1200);

        yield return new PhaseWaitForWindow<UIMineAdminWindow>();
        yield return new PhaseHideMessage();
        yield return new PhaseClickWindowDefaultButton();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1300);

        yield return new PhaseShowMessage(381, LocMan.GetStr("upr_tutor8"));
        yield return new PhaseWaitForClick();

        // 100000 is sent only after the last message is clicked away.
        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100000);
    }

    #endregion
}
