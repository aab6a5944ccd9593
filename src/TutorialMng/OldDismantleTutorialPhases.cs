/*
 * Yields a fixed, linear sequence of tutorial phases for the dismantle walkthrough. It limits
 * windows to the depot and engine windows and shows five localized messages in turn. Between them
 * it steers the player from the HUD depot button to the modifications section of the engine at
 * depot position (0, 0), then to the dismantle widgets, and closes all windows at the end. The
 * iterator builds each phase only when the consumer advances it, so nothing is created up front.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OldDismantleTutorialPhases : IEnumerable<TutorialPhase>, IEnumerable
{
	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		yield return new PhaseEnableWindowFilter(new string[]
		{
			"UIDepoWindow",
			"UIEngineWindow"
		});
		yield return new PhaseWaitForSeconds(1f);
		yield return new PhaseShowMessage(489, LocMan.GetStr("dismantle_tutor_1"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Depot);
		yield return new PhaseShowMessage(489, LocMan.GetStr("dismantle_tutor_2"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForWindow<UIDepoWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		// The scroll and the following info click take the same (0, 0) arguments. Change them
		// together, or the click targets a different entry than the one scrolled to.
		yield return new PhaseScrollDepoWindowToEngine(0, 0);
		yield return new PhaseClickDepoWindowEngineInfo(0, 0, UIEngineWindow.WindowSection.Modifications);
		yield return new PhaseShowMessage(489, LocMan.GetStr("dismantle_tutor_3"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForWindow<UIEngineWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseWaitForClick(5f);
		yield return new PhaseShowMessage(489, LocMan.GetStr("dismantle_tutor_4"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickWindowWidget("DISMANTLE_SECTION", 0.05f, 0.05f, TutorialArrowStyle.Down, new Vector2(0f, 0.025f), new Vector2(0f, 0.025f));
		yield return new PhaseShowMessage(489, LocMan.GetStr("dismantle_tutor_5"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseFocusWindowWidget("DISMANTLE_REWARD", 10f, 10f, TutorialArrowStyle.Down, new Vector2(0f, -0.05f), new Vector2(0f, -0.05f));
		yield return new PhaseCloseAllWindows();
		yield break;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
