/*
 * Builds the craft tutorial as an ordered sequence of phase objects. The steps are statistic
 * markers, a window filter, messages, waits and clicks on city quarter 3643, crate and shop
 * widgets for item 3640, and the craft window for id 14. The sequence comes from an iterator, so
 * each phase and each LocMan.GetStr lookup is created only when the consumer advances. Every
 * GetEnumerator call starts again from the first phase. The id given to the constructor is read by
 * every PhaseSendTutorialStatistic, whose step values rise in hundreds from 100 to 1500 and end
 * with 100000.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The only state is the statistics id, so enumerating the same instance twice gives two separate
/// sequences built from equal arguments.
/// </summary>
public class CraftTutorialPhases : IEnumerable<TutorialPhase>
{
    public CraftTutorialPhases(int statisticsTutorialId)
    {
        StatisticsTutorialId = statisticsTutorialId;
    }

    #region IEnumerable implementation

    /// <summary>
    /// Used by a foreach over the non-generic IEnumerable. It hands back the generic iterator, so
    /// both paths see the same phases.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Set only in the constructor, so every statistic phase in one enumeration reports under the
    /// same id.
    /// </summary>
    public int StatisticsTutorialId { get; private set; }

    #endregion

    #region IEnumerable<TutorialPhase> implementation

    public IEnumerator<TutorialPhase> GetEnumerator()
    {
        // This first statistic step is yielded before the window filter. The last one (100000) is
        // yielded after every other phase.
        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100);;

        // This list includes each window type that a later phase waits for:
        // UIContractQuarterWindow, UICrateOpenWindow, UIShopWindow, UICraftWindow and
        // UINewTransportWindow.
        yield return new PhaseEnableWindowFilter(new string[]
        {
            "UIContractQuarterWindow",
            "UIShopWindow",
            "UICraftWindow",
            "UICrateOpenWindow",
            "UIDelayWindow",
            "UINewTransportWindow",
            "UIRapidContractWindow",
        });
        yield return new PhaseWaitForSeconds();

        yield return new PhaseShowMessage(381, LocMan.GetStr("craft_tutor_1"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseClickMapCity(37);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 200);;

        yield return new PhaseShowMessage(381, LocMan.GetStr("craft_tutor_2-1"), TutorialMessageAnchor.BottomRight);
        // The start price for quarter 3643 is set before the click phase on that quarter is
        // yielded.
        yield return new PhaseEnsureQuarterContractStartPrice(31, 3643, 1);
        yield return new PhaseClickCityQuarter(3643, QuarterState.Working, true, TutorialArrowStyle.Down, false, 0.08f, 0.08f);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 300);

        yield return new PhaseShowMessage(381, LocMan.GetStr("craft_tutor_2-2"), TutorialMessageAnchor.BottomRight);
        // Each window is handled the same way: wait for its type, wait 0.1 s, then click a control
        // in it.
        yield return new PhaseWaitForWindow<UIContractQuarterWindow>();
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseClickContractQuarterWindowContractButton(3634);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 400);

        // Setting the accelerate price and completing contract execution both come before the
        // second click on quarter 3643 below.
        yield return new PhaseEnsureQuarterContractAcceleratePrice(31, 3643);
        yield return new PhaseCompleteQuarterContractsExecution(31, 3643);
        yield return new PhaseWaitForSeconds(0.1f);

        yield return new PhaseClickCityQuarter(3643, QuarterState.Working, true, TutorialArrowStyle.Down, false, 0.08f, 0.08f);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 500);

        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseCollectMapDrop();

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 600);

        // The crate block (wait for UICrateOpenWindow, OPEN, a 3 s wait, COLLECT) appears twice.
        // It runs once after the map drop and once after the shop purchase, and the statistic
        // steps between its clicks differ between the two.
        yield return new PhaseWaitForWindow<UICrateOpenWindow>();
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseClickWindowWidget("OPEN", 0.05f, 0.05f, TutorialArrowStyle.Down);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 700);

        yield return new PhaseWaitForSeconds(3.0f);

        yield return new PhaseClickWindowWidget("COLLECT", 0.05f, 0.05f, TutorialArrowStyle.Down);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 800);


        // All windows are closed before the next message and HUD button. The same close comes
        // after the second crate block.
        yield return new PhaseCloseAllWindows();

        yield return new PhaseShowMessage(381, LocMan.GetStr("craft_tutor_3-1"), TutorialMessageAnchor.BottomRight);

        yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Shop);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 900);

        // Item id 3640 is used three times: for the cooldown reset, for the shop context's
        // highlighted item, and for the buy-button click. All three must change together.
        yield return new PhaseResetItemPurchaseCooldown(3640);

        // Focuses the shop on the highlighted item 3640 with m_ShowFocusPointer left false.
        yield return new PhaseOpenWindow("UIShopWindow",
            new UIShopWindow.Context()
            {
                m_FocusOnHighlightedItem = true,
                m_HighlightedItemId = 3640,
                m_ShowFocusPointer = false
            }
        );

        yield return new PhaseShowMessage(381, LocMan.GetStr("craft_tutor_3-2"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseWaitForWindow<UIShopWindow>();
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseClickShopWindowBuyButton(3640, 0.05f, 0.05f);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1000);

        yield return new PhaseWaitForWindow<UICrateOpenWindow>();
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseClickWindowWidget("OPEN", 0.05f, 0.05f, TutorialArrowStyle.Down);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1100);

        yield return new PhaseWaitForSeconds(3.0f);

        yield return new PhaseClickWindowWidget("COLLECT", 0.05f, 0.05f, TutorialArrowStyle.Down);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1200);


        yield return new PhaseCloseAllWindows();

        yield return new PhaseShowMessage(381, LocMan.GetStr("craft_tutor_4-1"), TutorialMessageAnchor.BottomRight);
        // Craft price id 14 matches the id passed to the craft-button click after the window wait.
        yield return new PhaseEnsureCraftPrice(14);
        yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Craft, 0.05f, 0.05f, false);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1300);

        yield return new PhaseShowMessage(381, LocMan.GetStr("craft_tutor_4-2"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseWaitForWindow<UICraftWindow>();
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseClickCraftWindowCraftButton(14);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1400);

        yield return new PhaseShowMessage(381, LocMan.GetStr("craft_tutor_6"), TutorialMessageAnchor.BottomRight);

        yield return new PhaseWaitForWindow<UINewTransportWindow>();
        yield return new PhaseWaitForSeconds();
        // Unlike the other widget clicks, this one passes 10f as its second offset instead of
        // 0.05f and uses an Up arrow.
        yield return new PhaseClickWindowWidget("CLOSE", 0.05f, 10f, TutorialArrowStyle.Up);

        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1500);

        // After UINewTransportWindow is closed, the sequence waits for UICraftWindow again and
        // closes it with its own CLOSE click.
        yield return new PhaseWaitForWindow<UICraftWindow>();
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseClickWindowWidget("CLOSE", 0.05f, 0.05f, TutorialArrowStyle.Up);

        // 100000 marks the end of the sequence and is sent after every other phase.
        yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100000);
    }

    #endregion
}
