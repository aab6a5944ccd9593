/*
 * Chooses between two tutorial scripts for the quarter window. GetEnumerator is a plain method,
 * not an iterator, so FindBuildingZone runs as soon as an enumerator is requested. If a zone
 * waiting to be built is found, the full version leads the player to that zone's city and zone and
 * points at two building-window widgets. Otherwise the fallback version shows the same two
 * messages and only waits for clicks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OldQuarterWindowTutorialPhases : IEnumerable<TutorialPhase>, IEnumerable
{
	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		BuildingZoneLogic zone = this.FindBuildingZone();
		if (zone != null)
		{
			return this.GetFullVersion(zone);
		}
		return this.GetFallbackVersion();
	}

	private IEnumerator<TutorialPhase> GetFullVersion(BuildingZoneLogic zone)
	{
		yield return new PhaseEnableWindowFilter(new string[]
		{
			"UIBuildingWindow"
		});
		yield return new PhaseWaitForSeconds(1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("kvartal_tutor_1"));
		yield return new PhaseClickMapCity(zone.CityScreenLogic.CityLogic.Id, false);
		yield return new PhaseClickCityQuarterZone(0, zone.m_itemId);
		yield return new PhaseWaitForWindow<UIBuildingWindow>();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("kvartal_tutor_2"));
		yield return new PhaseFocusWindowWidget("QUARTER_TYPE_ICON", 10f, 0.05f, TutorialArrowStyle.Down, default(Vector2), default(Vector2));
		yield return new PhaseFocusWindowWidget("QUARTER_INFO_BUTTON", 10f, 0.05f, TutorialArrowStyle.Down, default(Vector2), default(Vector2));
		yield break;
	}

	private IEnumerator<TutorialPhase> GetFallbackVersion()
	{
		yield return new PhaseEnableWindowFilter(new string[0]);
		yield return new PhaseWaitForSeconds(1f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("kvartal_tutor_1"));
		yield return new PhaseWaitForClick(5f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("kvartal_tutor_2"));
		yield return new PhaseWaitForClick(5f);
		yield break;
	}

	/// <summary>
	/// Returns the first zone in WaitForBuild state, scanning available cities in m_cities order
	/// and each city's zones in order. Returns null if there is none, which selects the fallback
	/// sequence.
	/// </summary>
	private BuildingZoneLogic FindBuildingZone()
	{
		foreach (CityScreenLogic cityScreenLogic in CityScreenManager.Instance.m_cities)
		{
			if (cityScreenLogic.CityLogic.IsAvailable)
			{
				foreach (BuildingZoneLogic buildingZoneLogic in cityScreenLogic.BuildingZones)
				{
					if (buildingZoneLogic.State == BuildingZoneState.WaitForBuild)
					{
						return buildingZoneLogic;
					}
				}
			}
		}
		return null;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return this.GetEnumerator();
	}
}
