/*
 * Yields the max upgrade tutorial for one train that FindEngine picks from those where
 * IsMaxUpgradeRewardExists is true. Without such a train the sequence is empty. Otherwise it opens
 * the depot, scrolls to the engine, opens its modifications section, points at the
 * MAX_UPGRADE_REWARD widget and ends with a click wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Update22MaxUpgradeTutorialPhases : IEnumerable<TutorialPhase>, IEnumerable
{
	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		TransportEngine engine = FindEngine();
		if(engine == null)
			yield break;

		yield return new PhaseEnableWindowFilter(new string[] {"UIDepoWindow","UIEngineWindow"});
		yield return new PhaseWaitForSeconds(1);
		yield return new PhaseShowMessage(381, LocMan.GetStr("update_tutorial_2_2_4093_1"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Depot);
		yield return new PhaseWaitForWindow<UIDepoWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseScrollDepoWindowToEngine(engine);
		yield return new PhaseClickDepoWindowEngineInfo(engine, UIEngineWindow.WindowSection.Modifications);
		yield return new PhaseWaitForWindow<UIEngineWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("update_tutorial_2_2_4093_2"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseFocusWindowWidget("MAX_UPGRADE_REWARD", 10f, 0.05f, TutorialArrowStyle.None, default(Vector2), default(Vector2));
		yield return new PhaseShowMessage(381, LocMan.GetStr("update_tutorial_2_2_4093_3"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForClick(30);
		yield break;
	}

	private TransportEngine FindEngine()
	{
		List<TransportEngine> engines = TransportManager.Instance.Engines;
		TransportEngine best = null;
		for(int i = 0, n = engines.Count; i < n; i++)
		{
			TransportEngine engine = engines[i];
			if(engine.Type != TransportType.Train) continue;
			if(!engine.IsMaxUpgradeRewardExists()) continue;
			if(best != null)
			{
				if(CompareEngines(best, engine) < 0)
				{
					best = engine;
				}
			}
			else
			{
				best = engine;
			}
		}

		return best;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Orders engines so that FindEngine, which replaces best on a negative result, prefers in turn
	/// a modification at or above MaxLevel, then a reward not yet received, then the greater
	/// ItemData. For example, with best at level 3 of 5 and a candidate at 5 of 5, xMaxed is false
	/// and yMaxed is true. The result is -1, so the candidate wins even if its ItemData ranks
	/// lower.
	/// </summary>
	private static int CompareEngines(TransportEngine x, TransportEngine y)
	{
		bool xMaxed = x.Modification.Level >= x.Modification.MaxLevel;
		bool yMaxed = y.Modification.Level >= y.Modification.MaxLevel;
		if(xMaxed != yMaxed)
		{
			return xMaxed ? 1 : -1;
		}

		bool xFree = !x.IsMaxUpgradeRewardReceived();
		bool yFree = !y.IsMaxUpgradeRewardReceived();
		if(xFree != yFree)
		{
			return xFree ? 1 : -1;
		}

		return x.ItemData.CompareTo(y.ItemData);
	}
}
