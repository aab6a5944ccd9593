/*
 * A script step that sends a click, with an integer parameter, to a component of the city screen.
 * An optional predicate can skip the click and report success. The step fails if the city screen
 * is absent or CallEvent returns false.
 */
using System;
using System.Collections;

public class ClickCityScreenComponent : Drameren.AutoTests.AbstractScriptStep
{
    private ComponentId m_ComponentId;
    private int m_Param;
    private Func<bool> m_SkipCondition;

    /// <summary>
    /// param defaults to 0; a null skipCondition means the click always happens.
    /// </summary>
    public ClickCityScreenComponent(ComponentId componentId, int param = 0, Func<bool> skipCondition = null)
    {
        m_ComponentId = componentId;
        m_Param = param;
        m_SkipCondition = skipCondition;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        var cityScreen = CityScreenManager.Instance.m_cityScreen;
        ITestScriptEntity activeCityScreen = cityScreen;
        // The predicate is evaluated only when supplied.
        var skip = m_SkipCondition != null && m_SkipCondition.Invoke();

        // The skip is checked before the city screen, so a skipped step succeeds even with no city
        // screen.
        if (skip)
        {
            IsSucceeded = true;
            FailMessage = "Skipped";
        }
        else
        if (activeCityScreen != null)
        {
            IsSucceeded = activeCityScreen.CallEvent(m_ComponentId, UIEventId.OnClick, m_Param);
            // Set on success too; meaningful only when CallEvent returned false.
            FailMessage = string.Format("Failed to find component {0} in city screen", m_ComponentId);
        }
        else
        {
            IsSucceeded = false;
            FailMessage = "Failed to find city screen";
        }
    }

    override public string ToString()
    {
        return string.Format("[ClickCityScreenComponent, componentId = {0}]", m_ComponentId);
    }
}
