/*
 * Builds a short, stateless durability tutorial as an iterator of phase objects. It filters
 * windows down to the depot and engine windows and opens the depot from the HUD. It then scrolls
 * to and opens engine (0, 0) at the Repair section and shows two messages, the second one focusing
 * a repair widget. No statistic phases are yielded, and the sequence ends on the focus phase.
 */
using System.Collections;
using System.Collections.Generic;

public class DurabilityTutorialPhases : IEnumerable<TutorialPhase>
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
        yield return new PhaseEnableWindowFilter(new []
        {
            "UIDepoWindow",
            "UIEngineWindow",
        });
        yield return new PhaseWaitForSeconds();

        yield return new PhaseShowMessage(381, LocMan.GetStr("iznos_tutor_1_old"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Depot, 0.05f, 0.05f, false);

        yield return new PhaseWaitForWindow<UIDepoWindow>();
        yield return new PhaseWaitForSeconds(0.1f);

        // The scroll and the engine-info click use the same (0, 0) indexes, so changing one means
        // changing the other.
        yield return new PhaseScrollDepoWindowToEngine(0, 0);
        yield return new PhaseClickDepoWindowEngineInfo(0, 0, UIEngineWindow.WindowSection.Repair);
        // The engine window is waited for only after the click that requests its Repair section.
        yield return new PhaseWaitForWindow<UIEngineWindow>();
        yield return new PhaseWaitForSeconds(0.1f);

        yield return new PhaseShowMessage(381, LocMan.GetStr("iznos_tutor_2"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseWaitForClick();

        yield return new PhaseShowMessage(381, LocMan.GetStr("iznos_tutor_3"), TutorialMessageAnchor.BottomLeft);
        // The Vector2(0, -0.1f) is passed as an extra argument on top of the 10, 10 offsets.
        yield return new PhaseFocusWindowWidget("REPAIR_SECTION_CONTENT", 10, 10, TutorialArrowStyle.Down, new UnityEngine.Vector2(0, -0.1f));
    }

    #endregion
}
