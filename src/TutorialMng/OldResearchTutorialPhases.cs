/*
 * Yields the older research tutorial as a fixed sequence with only the research window allowed. It
 * moves to a fixed city, points at a working quarter there, opens the research window from the
 * HUD, has the player click one research item and then closes all windows. The city, quarter and
 * research ids are constants written into the phases, not looked up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OldResearchTutorialPhases : IEnumerable<TutorialPhase>, IEnumerable
{
	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		yield return new PhaseEnableWindowFilter(new string[]
		{
			"UIResearchWindow"
		});
		yield return new PhaseWaitForSeconds(1f);
		yield return new PhaseShowMessage(489, LocMan.GetStr("old_research_tutor_1"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapCity(38, false);
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseShowMessage(489, LocMan.GetStr("old_research_tutor_2"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickCityQuarter(0x19D, QuarterState.Working, false, TutorialArrowStyle.Left, true, 10f, 10f);
		yield return new PhaseShowMessage(489, LocMan.GetStr("old_research_tutor_3"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseWaitForClick(5f);
		yield return new PhaseShowMessage(489, LocMan.GetStr("old_research_tutor_4"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Researches);
		yield return new PhaseShowMessage(489, LocMan.GetStr("old_research_tutor_5"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseWaitForWindow<UIResearchWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		// No earlier step in this sequence yields a PhaseEnsureResearch for item 3331, unlike
		// ResearchTutorialPhases, which yields one just before the same click.
		yield return new PhaseClickResearchWindowItem(3331, true);
		yield return new PhaseCloseAllWindows();
		yield break;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
