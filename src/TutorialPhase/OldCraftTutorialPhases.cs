/*
 * Builds the older craft tutorial as a stateless iterator of phase objects. It opens the craft
 * window at its Recipe section and points at TRAIN_SECTION. It then closes all windows and the
 * city screen, clicks city 37 and quarter 3643, and opens the shop on item 3640. Every message
 * uses 489 rather than the 381 seen in the other sequences, and no statistic phases are yielded.
 */
using System.Collections;
using System.Collections.Generic;

public class OldCraftTutorialPhases : IEnumerable<TutorialPhase>
{
    #region IEnumerable implementation

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    #endregion

    #region IEnumerable<TutorialPhase> implementation

    public IEnumerator<TutorialPhase> GetEnumerator()
    {
        yield return new PhaseEnableWindowFilter(new string[]
        {
            "UICraftWindow",
            "UIShopWindow",
        });
        yield return new PhaseWaitForSeconds();

        yield return new PhaseShowMessage(489, LocMan.GetStr("old_craft_tutor_1"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Craft);
        // The context asks the craft window to focus its Recipe section. The next phases wait for
        // that window before asking for a click.
        yield return new PhaseOpenWindow("UICraftWindow", new UICraftWindow.ContextData()
            {
                m_FocusWindowSection = UICraftWindow.WindowSection.Recipe
            }
        );

        yield return new PhaseShowMessage(489, LocMan.GetStr("old_craft_tutor_2"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseWaitForWindow<UICraftWindow>();
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseWaitForClick();

        yield return new PhaseShowMessage(489, LocMan.GetStr("old_craft_tutor_3"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseClickWindowWidget("TRAIN_SECTION", 10, 10, TutorialArrowStyle.Left);
        yield return new PhaseWaitForClick();
        // Windows are closed and then the city screen is closed, before the map city click.
        yield return new PhaseCloseAllWindows();

        yield return new PhaseCloseCityScreen();
        yield return new PhaseShowMessage(489, LocMan.GetStr("dismantle_tutor_6"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseClickMapCity(37);
        // Compared with the newer craft sequence, this quarter click passes true for the fifth
        // argument and 10, 10 for the offsets.
        yield return new PhaseClickCityQuarter(3643, QuarterState.Working, true, TutorialArrowStyle.Down, true, 10, 10);

        yield return new PhaseShowMessage(489, LocMan.GetStr("dismantle_tutor_7"), TutorialMessageAnchor.BottomRight);
        yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Shop);
        // Same item 3640 as the newer craft sequence, but with m_ShowFocusPointer set to true.
        yield return new PhaseOpenWindow("UIShopWindow",
            new UIShopWindow.Context()
            {
                m_FocusOnHighlightedItem = true,
                m_HighlightedItemId = 3640,
                m_ShowFocusPointer = true
            }
        );
        yield return new PhaseWaitForWindow<UIShopWindow>();
        yield return new PhaseWaitForSeconds(0.1f);
        // The sequence ends on a click wait with a 30.0f argument, with no window close after it.
        yield return new PhaseWaitForClick(30.0f);
    }

    #endregion
}
