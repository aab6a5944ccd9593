/*
 * Builds a stateless quarter tutorial: an empty window filter, a 0.1 s wait, and three messages at
 * BottomLeft, each followed by a click wait with a 5.0f argument. Nothing is hidden and no
 * statistic phases are yielded.
 */
using System.Collections;
using System.Collections.Generic;

public class NewResidentQuarterTutorialPhases : IEnumerable<TutorialPhase>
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
        // An empty array, not null, is passed, so the filter gets a list with no window names.
        yield return new PhaseEnableWindowFilter(new string[0]);

        yield return new PhaseWaitForSeconds(0.1f);
        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor_zhilyekvartaly_1"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseWaitForClick(5.0f);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor_zhilyekvartaly_2"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseWaitForClick(5.0f);

        yield return new PhaseShowMessage(381, LocMan.GetStr("tutor_zhilyekvartaly_3"), TutorialMessageAnchor.BottomLeft);
        yield return new PhaseWaitForClick(5.0f);
    }

    #endregion
}
