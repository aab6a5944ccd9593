/*
 * Yields a short chest tutorial aimed at one working Industrial2 quarter in an available city. It
 * allows only the contract quarter window, moves to that quarter's city and has the player click
 * the quarter. If no such quarter exists, the sequence ends before yielding anything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Update22ChestTutorialPhases : IEnumerable<TutorialPhase>, IEnumerable
{
	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		BaseQuarterLogic quarter = this.FindQuarter();
		if(quarter == null)
			yield break;

		yield return new PhaseEnableWindowFilter(new string[] {"UIContractQuarterWindow"});
		yield return new PhaseWaitForSeconds(1);
		yield return new PhaseShowMessage(381, LocMan.GetStr("update_tutorial_2_2_4095_1"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapCity(quarter.CityScreenLogic.CityLogic.Id, false);
		yield return new PhaseWaitForSeconds(0.5f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("update_tutorial_2_2_4095_2"), TutorialMessageAnchor.BottomRight);
		// The fourth argument passes whether the chosen quarter already has an active contract,
		// read at the moment this phase is built.
		yield return new PhaseClickCityQuarter(quarter, true, TutorialArrowStyle.Down, quarter.ActiveContract != null, 0.08f, 0.08f);
		yield break;
	}

	/// <summary>
	/// Scans available cities in m_cities order and their quarters in order, considering only
	/// quarters in Working state whose m_item.m_type is Industrial2. Returns null if none match.
	/// </summary>
	private BaseQuarterLogic FindQuarter()
	{
		BaseQuarterLogic best = null;
		var cities = CityScreenManager.Instance.m_cities;
		for(int i = 0, n = cities.Count; i < n; i++)
		{
			var city = cities[i];
			if(!city.CityLogic.IsAvailable) continue;
			var quarters = city.Quarters;
			for(int j = 0, l = quarters.Count; j < l; j++)
			{
				var quarter = quarters[j];
				if(quarter.State != QuarterState.Working) continue;
				if(quarter.m_item.m_type != QuarterItem.QuarterType.Industrial2) continue;

				if(best != null)
				{
					if(CompareQuarters(best, quarter) < 0)
					{
						best = quarter;
					}
				}
				else
				{
					best = quarter;
				}
			}
		}

		return best;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Ranks a quarter with no active contract above one that has a contract, and treats every
	/// other pair as equal. FindQuarter replaces best only on a negative result, which happens when
	/// best is busy and the candidate is free. The first free quarter found is therefore kept, or
	/// the first match if none is free.
	/// </summary>
	private static int CompareQuarters(BaseQuarterLogic x, BaseQuarterLogic y)
	{
		bool xFree = x.ActiveContract == null;
		bool yFree = y.ActiveContract == null;
		if(xFree != yFree)
		{
			return xFree ? 1 : -1;
		}

		return 0;
	}
}
