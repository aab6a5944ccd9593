/*
 * A script step that clicks a route selecting panel. With id 0 it uses any live panel; otherwise
 * it uses the panel of the route view with that id.
 */
using System;
using System.Collections;
using UnityEngine;

public class ClickOnRouteBuilder : Drameren.AutoTests.AbstractScriptStep
{
    private int m_routeBuilderId;

    /// <summary>
    /// 0 is the default and means "any panel".
    /// </summary>
    public ClickOnRouteBuilder(int routeBuilderId = 0)
    {
        m_routeBuilderId = routeBuilderId;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        UIRouteSelectingPanel routeBuilder;
        if (m_routeBuilderId == 0)
        {
            // When several panels exist, which one is found is not defined here.
            routeBuilder = UnityEngine.Object.FindObjectOfType<UIRouteSelectingPanel>();
        }
        else
        {
            var route = RouteManager.Instance.FindRouteView(m_routeBuilderId);
            routeBuilder = route.SelectingPanel;
        }

        if (routeBuilder != null)
        {
            // CallEvent's result is ignored; finding the panel is enough for success.
            routeBuilder.CallEvent(ComponentId.BuildingShield, UIEventId.OnClick, 0);
            IsSucceeded = true;
        }
        else
        {
            IsSucceeded = false;
            FailMessage = string.Format("Cant find route builder {0}", m_routeBuilderId);
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickOnRouteBuilder]");
    }
}
