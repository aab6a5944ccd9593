/*
 * A generic script step that finds a live object of type T and sends a click to the given
 * component on it. A one-second pause comes before the lookup and after the click.
 */
using System.Collections;
using UnityEngine;

public class ClickButtonInTestScriptEntity<T> : Drameren.AutoTests.AbstractScriptStep
    where T : MonoBehaviour, ITestScriptEntity
{
    private ComponentId m_ComponentId;

    public ClickButtonInTestScriptEntity(ComponentId componentId)
    {
        m_ComponentId = componentId;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));
        yield return new WaitForSeconds(1.0f);

        // When several T objects exist, which one is returned is not defined here.
        var entity = Object.FindObjectOfType<T>();
        if (entity != null)
        {
            // CallEvent's return value is ignored, so a found entity always counts as success.
            entity.CallEvent(m_ComponentId, UIEventId.OnClick);
            IsSucceeded = true;
        }
        else
        {
            IsSucceeded = false;
            FailMessage = "Cant find entity";
        }

        yield return new WaitForSeconds(1.0f);
    }

    override public string ToString()
    {
        return string.Format("[ClickButtonInTestScriptEntity Type = {0}, buttonId = {1}]", typeof(T).ToString(), m_ComponentId);
    }
}
