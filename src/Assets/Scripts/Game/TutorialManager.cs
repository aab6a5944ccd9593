/*
 * Builds three scripted tutorials as lazy sequences of TutorialPhase objects. Each GetEnumerator
 * is an iterator, so phases, and the LocMan.GetStr text they carry, are created only as the
 * consumer advances to them. Each sequence limits windows early with PhaseEnableWindowFilter, then
 * alternates messages with steps that wait for clicks on map objects, quarters or windows. Two of
 * the classes interleave PhaseSendTutorialStatistic steps whose step numbers rise in hundreds and
 * end at 100000; AirEventTutorialPhases sends none.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

#region help classes

/// <summary>
/// Air transport tutorial: all messages use character 381, and it moves from a map city click
/// through the two air transport windows to the contract button.
/// </summary>
public class AirTutorialPhases : IEnumerable<TutorialPhase>
{
	public AirTutorialPhases(int statisticsTutorialId)
	{
		StatisticsTutorialId = statisticsTutorialId;
	}

	#region IEnumerable implementation

	/// <summary>
	/// The non-generic enumerator delegates to the generic iterator, so both forms yield the same
	/// freshly built sequence.
	/// </summary>
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
	#endregion

	#region public properties

	public int StatisticsTutorialId { get; private set; }

	#endregion

	#region IEnumerable<TutorialPhase> implementation

	/// <summary>
	/// Every call starts a new iterator and so builds new phase objects; step 100000 comes last and
	/// is reached only after all earlier phases have been consumed.
	/// </summary>
	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100);
		yield return new PhaseEnableWindowFilter(new[] { typeof(UIAirTransportQuarterWindow).Name, typeof(UIAirTransportWindow).Name });
		yield return new PhaseWaitForSeconds(1.0f);
		yield return new PhaseShowMessage(381, LocMan.GetStr("dir_tutor1"));
		yield return new PhaseClickMapCity(182, false);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 200);
		yield return new PhaseShowMessage(381, LocMan.GetStr("dir_tutor2"));
		// The explicit 5 seconds equals PhaseWaitForClick.DEFAULT_AUTOSKIP_DELAY.
		yield return new PhaseWaitForClick(5.0f);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 300);
		yield return new PhaseShowMessage(381, LocMan.GetStr("dir_tutor3"));
		yield return new PhaseClickCityQuarter(342, QuarterState.Working, true, TutorialArrowStyle.Left, false, 0.08f, 0.08f);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 400);
		yield return new PhaseWaitForWindow<UIAirTransportQuarterWindow>();
		yield return new PhaseShowMessage(381, LocMan.GetStr("dir_tutor4"));
		yield return new PhaseClickWindowDefaultButton();
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 500);
		yield return new PhaseWaitForWindow<UIAirTransportWindow>();
		yield return new PhaseHideMessage();
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseEnsureAirContractStartPrice(259, 342);
		yield return new PhaseWaitForSeconds(0.5f);
		yield return new PhaseClickAirWindowContractButton();
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100000);
	}
	#endregion
}

/// <summary>
/// Coffee event tutorial: all messages use character 486 anchored bottom right, and it walks
/// through mine clicks, route focus and the coffee location window.
/// </summary>
public class CoffeeEventTutorialPhases : IEnumerable<TutorialPhase>
{
	#region constructor

	public CoffeeEventTutorialPhases(int statisticsTutorialId)
	{
		StatisticsTutorialId = statisticsTutorialId;
	}

	#endregion

	#region IEnumerable implementation

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	#endregion

	#region public properties

	public int StatisticsTutorialId { get; private set; }

	#endregion

	#region IEnumerable<TutorialPhase> implementation

	public IEnumerator<TutorialPhase> GetEnumerator()
	{
		// The context is built when PhaseOpenWindow starts, not here, so the current level
		// parameters and player value are read at that moment; FindLocation's result is used
		// without a null check, so the coffee location must exist by then.
		Func<object> coffeeWindowContextBuilder = () =>
			{
				Location coffeeLocation = LocationManager.Instance.FindLocation(Location.COFFEE_EVENT_ITEM_ID);
				return new UICoffeeLocationInfoWindow.ContextData()
					{
					m_Item = coffeeLocation.Item,
					m_Parameters = coffeeLocation.CurrentLevelParameters,
					m_PlayerValue = coffeeLocation.VictoryCondition.PlayerValue
				};
			};
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100);
		yield return new PhaseEnableWindowFilter(new []{ typeof(UICraftWindow).Name, typeof(UICoffeeLocationInfoWindow).Name});
		yield return new PhaseWaitForSeconds(1.0f);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_1"), TutorialMessageAnchor.BottomRight);
		// 30 seconds matches PhaseWaitForClick.LARGE_AUTOSKIP_DELAY.
		yield return new PhaseWaitForClick(30.0f);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 200);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_2"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapMine(162, true);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 300);
		// Opens the craft window focused on the icon of item 3971; the next phase waits until it
		// is the active window.
		yield return new PhaseOpenWindow(typeof(UICraftWindow).Name, new UICraftWindow.ContextData()
		                                 {
			m_FocusItemId = 3971, 
			m_FocusType = UICraftWindowItemSelector.FocusType.Icon 
		});
		yield return new PhaseWaitForWindow<UICraftWindow>();
		yield return new PhaseWaitForSeconds(0.5f);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_3"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseWaitForClick(30.0f);
		yield return new PhaseCloseWindow<UICraftWindow>();
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 400);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_4"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseWaitForClick(30.0f);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 500);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_5"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapMine(147, true);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 600);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_6"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapMine(142, true);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 700);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_7"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapMine(152, true);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 800);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_7_2"), TutorialMessageAnchor.BottomRight);
		// The two route focus steps share sizes, arrow style and zero offsets and differ only in
		// the route id.
		yield return new PhaseFocusMapRoutes(6712, 10.0f, 10.0f, TutorialArrowStyle.Down, Vector2.zero, Vector2.zero);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 900);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_7_3"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseFocusMapRoutes(6714, 10.0f, 10.0f, TutorialArrowStyle.Down, Vector2.zero, Vector2.zero);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1000);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_8"), TutorialMessageAnchor.BottomRight);
		// Three mine clicks follow in a row with a statistic after each and no message in between.
		yield return new PhaseClickMapMine(149, true);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1100);
		yield return new PhaseClickMapMine(157, true);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1200);
		yield return new PhaseClickMapMine(158, true);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1300);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_9"), TutorialMessageAnchor.BottomRight);
		yield return new PhaseClickMapQuarter(6745, true);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 1400);
		// The context is null because the builder above supplies it at phase start.
		yield return new PhaseOpenWindow(typeof(UICoffeeLocationInfoWindow).Name, null, coffeeWindowContextBuilder);
		yield return new PhaseWaitForWindow<UICoffeeLocationInfoWindow>();
		yield return new PhaseWaitForSeconds(0.5f);
		yield return new PhaseShowMessage(486, LocMan.GetStr("tutor_coffee_10"), TutorialMessageAnchor.BottomRight);
		// The final interactive step focuses the LAST_REWARD widget inside the coffee window
		// before the 100000 report.
		yield return new PhaseFocusWindowWidget("LAST_REWARD", 10.0f, 10.0f, TutorialArrowStyle.Down, Vector2.zero, Vector2.zero);
		yield return new PhaseSendTutorialStatistic(StatisticsTutorialId, 100000);
	}

	#endregion
}

/// <summary>
/// Airship event tutorial: it has no constructor and no statistics steps, and it ends on the HUD
/// plot quest info button.
/// </summary>
public class AirEventTutorialPhases : IEnumerable<TutorialPhase>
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
		yield return new PhaseEnableWindowFilter(new []{ typeof(UIMineWindow).Name, typeof(UICollectionTransportWindow).Name, typeof(UIQuestWindow).Name });
		yield return new PhaseWaitForSeconds(0.1f);
		yield return new PhaseShowMessage(485, LocMan.GetStr("event_airship_tutor_1"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickMapCity(5885, true);
		yield return new PhaseShowMessage(485, LocMan.GetStr("event_airship_tutor_2"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseWaitForClick(30.0f);
		yield return new PhaseShowMessage(485, LocMan.GetStr("event_airship_tutor_3"), TutorialMessageAnchor.BottomLeft);
		// Four consecutive quarter clicks, 5888 through 5891, each its own phase.
		yield return new PhaseClickMapQuarter(5888, true);
		yield return new PhaseClickMapQuarter(5889, true);
		yield return new PhaseClickMapQuarter(5890, true);
		yield return new PhaseClickMapQuarter(5891, true);
		yield return new PhaseShowMessage(485, LocMan.GetStr("event_airship_tutor_4"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickMapMine(132, true);
		yield return new PhaseShowMessage(485, LocMan.GetStr("event_airship_tutor_5"), TutorialMessageAnchor.BottomLeft);
		// Unlike the previous mine click, this one passes false and is followed by an explicit
		// wait for the mine window.
		yield return new PhaseClickMapMine(133, false);
		yield return new PhaseWaitForWindow<UIMineWindow>();
		yield return new PhaseShowMessage(485, LocMan.GetStr("event_airship_tutor_5_1"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickMineWindowStoragePanel();
		yield return new PhaseCloseWindow<UIMineWindow>();
		yield return new PhaseShowMessage(485, LocMan.GetStr("event_airship_tutor_6"), TutorialMessageAnchor.BottomLeft);
		// Quarter 5890 is clicked a second time here, after the storage panel step.
		yield return new PhaseClickMapQuarter(5890, true);
		yield return new PhaseShowMessage(485, LocMan.GetStr("event_airship_tutor_7"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickMapQuarter(5887, false);
		yield return new PhaseWaitForWindow<UICollectionTransportWindow>();
		yield return new PhaseHideMessage();
		// The message is hidden before this 10 second click wait, and the collection window is
		// closed afterwards.
		yield return new PhaseWaitForClick(10.0F);
		yield return new PhaseCloseWindow<UICollectionTransportWindow>();
		yield return new PhaseShowMessage(485, LocMan.GetStr("event_airship_tutor_8"), TutorialMessageAnchor.BottomLeft);
		yield return new PhaseClickHudPlotQuestInfoButton(0.05f, 0.05f);
	}
	#endregion
}
#endregion
