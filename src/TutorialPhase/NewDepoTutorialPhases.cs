/*
 * Builds a stateless depot tutorial: three message groups, each shown, waited on with a 30.0f
 * click argument and then hidden. The filter allows only UIDepoWindow. The start check sits
 * between the first and second groups. The second group ends with ClickDepoitem(true) and the
 * third with ClickDepoitem(false). No statistic phases are yielded.
 */
using System.Collections;
using System.Collections.Generic;

public class NewDepoTutorialPhases : IEnumerable<TutorialPhase>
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
        yield return new PhaseEnableWindowFilter(new[]
        {
            "UIDepoWindow"
        });

        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor_reserve_1"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseWaitForClick(30.0f);
        yield return new PhaseHideMessage();

        // Placed after the first message is hidden and before the second is shown, so the first
        // message precedes the check.
        yield return new PhaseCheckStartDepoTutorial();

        yield return new PhaseWaitForSeconds(0.3f);
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor_reserve_2"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseWaitForClick(30.0f);
        yield return new PhaseHideMessage();
        // The true and false arguments are the only difference between the two depot-item clicks.
        yield return new PhaseClickDepoitem(true);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor_reserve_3"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseWaitForClick(30.0f);
        yield return new PhaseHideMessage();
        yield return new PhaseClickDepoitem(false);
    }

    #endregion
}
