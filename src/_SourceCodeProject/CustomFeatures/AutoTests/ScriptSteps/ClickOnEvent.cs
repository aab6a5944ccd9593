/*
 * A script step that clicks a live MapEvent object on its Own component, failing when none exists.
 */
using System.Collections;
using UnityEngine;

public class ClickOnEvent : Drameren.AutoTests.AbstractScriptStep
{
    public ClickOnEvent()
    {
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        // When several events exist, which one is found is not defined here.
        var activeEvent = Object.FindObjectOfType<MapEvent>();

        if (activeEvent != null)
        {
            IsSucceeded = activeEvent.CallEvent(ComponentId.Own, UIEventId.OnClick);
        }
        else
        {
            IsSucceeded = false;
            FailMessage = "Cant find any events";
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickOnEvent]");
    }
}
