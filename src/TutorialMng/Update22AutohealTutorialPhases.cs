/*
 * Yields the autoheal tutorial only when FindEngine finds an eligible train; otherwise the
 * sequence ends before its first phase. It opens the depot, scrolls to that engine and opens its
 * repair section. The player then opens the autoheal window and presses its install button while
 * the heal controller's InstallHealerFreeModeEnabled flag is on, and finally reopens the autoheal
 * window. FindEngine runs on the first MoveNext, not when GetEnumerator is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Update22AutohealTutorialPhases : IEnumerable<TutorialPhase>, IEnumerable
{
	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		TransportEngine engine = FindEngine();
		if(engine == null)
			yield break;

		yield return new PhaseEnableWindowFilter(new string[] {"UIDepoWindow","UIEngineWindow","UIAutohealWindow"});
		yield return new PhaseWaitForSeconds(1);
		yield return new PhaseShowMessage(381, LocMan.GetStr("update_tutorial_2_2_4094_1"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Depot);
		yield return new PhaseWaitForWindow<UIDepoWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("update_tutorial_2_2_4094_2"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseScrollDepoWindowToEngine(engine);
		yield return new PhaseClickDepoWindowEngineInfo(engine, UIEngineWindow.WindowSection.Repair);
		yield return new PhaseWaitForWindow<UIEngineWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		// This assignment runs when the enumerator is advanced past the preceding wait phase, not
		// when any phase executes. The flag is switched back off only when enumeration moves past
		// the INSTALL_BUTTON click, so it stays on across both the AUTOHEAL and INSTALL_BUTTON
		// steps.
		TransportManager.Instance.HealController.InstallHealerFreeModeEnabled = true;
		yield return new PhaseClickWindowWidget("AUTOHEAL");
		yield return new PhaseWaitForWindow<UIAutohealWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("update_tutorial_2_2_4094_3"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickWindowWidget("INSTALL_BUTTON");
		TransportManager.Instance.HealController.InstallHealerFreeModeEnabled = false;
		yield return new PhaseShowMessage(381, LocMan.GetStr("update_tutorial_2_2_4094_4"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForWindow<UIEngineWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseClickWindowWidget("AUTOHEAL");
		yield return new PhaseWaitForWindow<UIAutohealWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseWaitForClick(30);
		yield break;
	}

	/// <summary>
	/// Keeps the train that is damageable, not broken and without autoheal installed whose ItemData
	/// compares greatest. A candidate replaces best only when CompareEngines(best, candidate) is
	/// negative, so an equal engine keeps the earlier one. Returns null when no engine qualifies.
	/// </summary>
	private TransportEngine FindEngine()
	{
		List<TransportEngine> engines = TransportManager.Instance.Engines;
		TransportEngine best = null;
		for(int i = 0, n = engines.Count; i < n; i++)
		{
			TransportEngine engine = engines[i];
			if(engine.Type != TransportType.Train) continue;
			if(!engine.Damageable) continue;
			if(engine.Broken) continue;
			if(engine.AutohealInstalled) continue;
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

	private static int CompareEngines(TransportEngine x, TransportEngine y)
	{
		return x.ItemData.CompareTo(y.ItemData);
	}
}
