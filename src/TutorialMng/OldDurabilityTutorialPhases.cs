/*
 * Yields the durability tutorial. After limiting windows to the depot and engine windows, it opens
 * the depot, picks a train with FindEngine, scrolls to it, opens its repair section and then
 * points at the repair content. FindEngine is called lazily, only when enumeration reaches that
 * statement, so it sees the engines as they are after the depot phases were yielded. The same
 * engine object feeds both the scroll phase and the click phase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OldDurabilityTutorialPhases : IEnumerable<TutorialPhase>, IEnumerable
{
	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		yield return new PhaseEnableWindowFilter(new string[]
		{
			"UIDepoWindow",
			"UIEngineWindow"
		});
		yield return new PhaseWaitForSeconds(1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("iznos_tutor_1"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickHudButton(PhaseClickHudButton.ButtonType.Depot);
		yield return new PhaseWaitForWindow<UIDepoWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		TransportEngine engine = this.FindEngine();
		yield return new PhaseScrollDepoWindowToEngine(engine);
		yield return new PhaseClickDepoWindowEngineInfo(engine, UIEngineWindow.WindowSection.Repair);
		yield return new PhaseWaitForWindow<UIEngineWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("iznos_tutor_2"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForClick(5f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("iznos_tutor_3"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseFocusWindowWidget("REPAIR_SECTION_CONTENT", 10f, 10f, TutorialArrowStyle.Down, new Vector2(0f, -0.1f), default(Vector2));
		yield break;
	}

	/// <summary>
	/// Searches TransportManager.Instance.Engines in up to three passes, each with looser filters
	/// than the last. Each pass keeps the engine that CompareDefaut ranks lowest; a candidate
	/// replaces the current pick only on a strictly negative result, so ties keep the earlier
	/// engine. Pass one wants damageable trains that are neither occupied nor broken, pass two
	/// drops the occupied and broken checks, and pass three takes any train. Returns null when no
	/// engine is a train.
	/// </summary>
	private TransportEngine FindEngine()
	{
		TransportEngine transportEngine = null;
		foreach (TransportEngine transportEngine2 in TransportManager.Instance.Engines)
		{
			if (transportEngine2.ItemData.m_transportType == TransportType.Train && transportEngine2.Damageable && !transportEngine2.Occupied && !transportEngine2.Broken)
			{
				if (transportEngine == null || TransportEngine.CompareDefaut(transportEngine2, transportEngine) < 0)
				{
					transportEngine = transportEngine2;
				}
			}
		}
		if (transportEngine == null)
		{
			foreach (TransportEngine transportEngine3 in TransportManager.Instance.Engines)
			{
				if (transportEngine3.ItemData.m_transportType == TransportType.Train && transportEngine3.Damageable)
				{
					if (transportEngine == null || TransportEngine.CompareDefaut(transportEngine3, transportEngine) < 0)
					{
						transportEngine = transportEngine3;
					}
				}
			}
		}
		if (transportEngine == null)
		{
			foreach (TransportEngine transportEngine4 in TransportManager.Instance.Engines)
			{
				if (transportEngine4.ItemData.m_transportType == TransportType.Train && (transportEngine == null || TransportEngine.CompareDefaut(transportEngine4, transportEngine) < 0))
				{
					transportEngine = transportEngine4;
				}
			}
		}
		return transportEngine;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
