/*
 * Yields the snow event tutorial, with each group of steps bracketed by a
 * PhaseSendTutorialStatistic tagged with StatisticsTutorialId and a rising step value. It walks
 * through four fixed mines and one fixed quarter on the map, then focuses a train route. Next it
 * opens an engine window for a fixed item fetched from ItemManager, highlights two pairs of mines
 * and finishes after a click wait. The engine window is the only window the filter allows, and
 * PhaseOpenWindow opens it directly instead of waiting for a player click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SnowEventTutorialPhases : IEnumerable<TutorialPhase>, IEnumerable
{
	/// <summary>
	/// Keeps the id attached to each statistic phase. It is set once by the constructor.
	/// </summary>
	public SnowEventTutorialPhases(int statisticsTutorialId)
	{
		this.StatisticsTutorialId = statisticsTutorialId;
	}

	public int StatisticsTutorialId { get; private set; }

	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 100);
		yield return new PhaseEnableWindowFilter(new string[]
		{
			"UIEngineWindow"
		});
		yield return new PhaseWaitForSeconds(1f);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_1"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseWaitForClick(30f);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 200);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_2"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapMine(82, true);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 300);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_3"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapMine(87, true);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 400);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_4"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapMine(84, true);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 500);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_5"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapMine(92, true);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 600);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_6"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapQuarter(6435, true);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 700);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_7"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseFocusMapTrainRoute(92);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 800);
		// GetItem(2618) is evaluated when enumeration reaches this step, so the item lookup
		// happens then and not when the sequence object is constructed.
		yield return new PhaseOpenWindow("UIEngineWindow", new UIEngineWindow.ContextData
		{
			m_Data = PrefabData<ItemManager>.Instance.GetItem(2618)
		}, null);
		yield return new PhaseWaitForWindow<UIEngineWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_8"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseWaitForClick(30f);
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 900);
		yield return new PhaseCloseAllWindows();
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_9"), TutorialMessageAnchor.BottomRight);
		// Mines are highlighted two at a time, each pair in a new array. The second pair, 82 and
		// 84, were also clicked one by one earlier in the sequence.
		yield return new PhaseFocusMapMines(new int[]
		{
			90,
			141
		});
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1000);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_9_2"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseFocusMapMines(new int[]
		{
			82,
			84
		});
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 1100);
		yield return new PhaseShowMessage(2720, LocMan.GetStr("tutor_christ_10"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseWaitForClick(30f);
		// The 100000 value is yielded only after the last click wait, following the 1100 step.
		yield return new PhaseSendTutorialStatistic(this.StatisticsTutorialId, 100000);
		yield break;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
