/*
 * Yields the full research tutorial, separating each group of guidance phases with a
 * PhaseSendTutorialStatistic that carries StatisticsTutorialId and a step value. The route runs
 * from a fixed city and science quarter, through the research and research info windows, to the
 * depot, where an engine modification is installed. It ends by reopening the research window on
 * its train section and closing it. Step values are yielded in rising order (100, 200 … 1600), and
 * 100000 is yielded only after the final close click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResearchTutorialPhases : IEnumerable<TutorialPhase>, IEnumerable
{
	/// <summary>
	/// Stores the id that every statistic phase in the sequence is tagged with. Only the
	/// constructor assigns it, and the setter is private, so it stays fixed for the object's life.
	/// </summary>
	public ResearchTutorialPhases(int statisticsTutorialId)
	{
		this.StatisticsTutorialId = statisticsTutorialId;
	}

	public int StatisticsTutorialId { get; private set; }

	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 100);
		// PhaseResearchTutorialStartCheck is yielded right after the first statistic and before
		// any window filter or message. Whatever it checks therefore comes before the player sees
		// anything.
		yield return new PhaseResearchTutorialStartCheck();
		yield return new PhaseEnableWindowFilter(new string[]
		{
			"UIScienceQuarterWindow",
			"UIResearchWindow",
			"UIResearchInfoWindow",
			"UIDepoWindow",
			"UIEngineWindow"
		});
		yield return new PhaseWaitForSeconds(1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_1"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapCity(38, false);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 200);
		yield return new PhaseWaitForSeconds(1f);
		yield return new PhaseZoomOutCityView();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_2"), TutorialMessageAnchor.BottomRight);
		// The quarter id 0x19D here must stay equal to the one passed to
		// PhaseOpenScienceQuarterWindow two steps later.
		yield return new PhaseClickCityQuarter(0x19D, QuarterState.Working, false, TutorialArrowStyle.Left, true, 0.08f, 0.08f);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 300);
		yield return new PhaseOpenScienceQuarterWindow(0x19D);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_3"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseWaitForWindow<UIScienceQuarterWindow>();
		yield return new PhaseFocusWindowWidget("RESOURCE", 10f, 0.05f, TutorialArrowStyle.None, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 400);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_4"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickWindowWidget("RESEARCH", 0.05f, 0.05f, TutorialArrowStyle.Down, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 500);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_5"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForWindow<UIResearchWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		// The ensure phase is yielded immediately before the click on the same research item 3331,
		// so both ids have to change together.
		yield return new PhaseEnsureResearch(3331);
		yield return new PhaseClickResearchWindowItem(3331, false);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 600);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_6"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForWindow<UIResearchInfoWindow>();
		yield return new PhaseClickWindowWidget("RESEARCH", 0.05f, 0.05f, TutorialArrowStyle.Down, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 700);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_7"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForWindow<UIResearchWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseClickWindowWidget("CLOSE", 0.05f, 0.05f, TutorialArrowStyle.Up, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 800);
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Depot);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 900);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_8"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForWindow<UIDepoWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		// The modification is ensured before the depot is scrolled. The scroll and the engine info
		// click both use depot position (14, 0), and those two pairs must stay in step.
		yield return new PhaseEnsureInstallModification(3406);
		yield return new PhaseScrollDepoWindowToEngine(14, 0);
		yield return new PhaseWaitForSeconds(0.5f);
		yield return new PhaseClickDepoWindowEngineInfo(14, 0, UIEngineWindow.WindowSection.Modifications);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1000);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_9"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForWindow<UIEngineWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseClickWindowWidget("FIRST_NOT_INSTALLED_UPGRADE", 0.1f, 0.1f, TutorialArrowStyle.Down, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1100);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_10"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseFocusWindowWidget("STATS", 10f, 0.05f, TutorialArrowStyle.Right, new Vector2(-0.05f, 0f), new Vector2(-0.05f, 0f));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1200);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_11"), TutorialMessageAnchor.Left);
		yield return new PhaseFocusWindowWidget("INSTALL_PRICE", 10f, 0.2f, TutorialArrowStyle.None, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1300);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_12"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickWindowWidget("INSTALL_BUTTON", 0.05f, 0.05f, TutorialArrowStyle.Down, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1400);
		// The research_tutor_13 message key is shown here and again after the research window is
		// reopened, so both steps share one localized string.
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_13"), TutorialMessageAnchor.Right);
		yield return new PhaseClickWindowWidget("FIRST_NOT_INSTALLED_UPGRADE", 0.1f, 0.1f, TutorialArrowStyle.Down, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1450);
		yield return new PhaseFocusWindowWidget("RESEARCH_BUTTON", 0.05f, 0.05f, TutorialArrowStyle.Left, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1500);
		// All windows are closed first. The research window is then reopened through
		// PhaseOpenWindow, using a context whose m_FocusWindowSection is Train, rather than
		// through the HUD button.
		yield return new PhaseCloseAllWindows();
		yield return new PhaseOpenWindow("UIResearchWindow", new UIResearchWindow.ContextData
		{
			m_FocusWindowSection = UIResearchWindow.WindowSection.Train
		}, null);
		yield return new PhaseShowMessage(381, LocMan.GetStr("research_tutor_13"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseWaitForWindow<UIResearchWindow>();
		yield return new PhaseFocusResearchWindowItem(3335);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1600);
		yield return new PhaseWaitForSeconds(1f);
		yield return new PhaseClickWindowWidget("CLOSE", 0.05f, 10f, TutorialArrowStyle.Up, default(Vector2), default(Vector2));
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 100000);
		yield break;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
