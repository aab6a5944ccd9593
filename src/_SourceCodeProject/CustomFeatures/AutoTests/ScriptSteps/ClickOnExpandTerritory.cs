/*
 * A script step that clicks a global map zone, chosen by zone id, on its Own component.
 */
using System.Collections;
using UnityEngine;

internal class ClickOnExpandTerritory : Drameren.AutoTests.AbstractScriptStep
{
    private int m_ZoneId;

    public ClickOnExpandTerritory(int zoneId)
    {
        m_ZoneId = zoneId;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        // The lookup result is used through the test entity interface so CallEvent can be invoked.
        ITestScriptEntity zone = GlobalMapZoneManager.Instance.GetGlobalMapZone(m_ZoneId);
        if (zone != null)
        {
            // The result comes from CallEvent.
            IsSucceeded = zone.CallEvent(ComponentId.Own, UIEventId.OnClick);
        }
        else
        {
            IsSucceeded = false;
            FailMessage = string.Format("Cant find zone with id {0}", m_ZoneId);
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickOnExpandTerritory, ZoneId = {0}]", m_ZoneId);
    }
}
