/*
 * A generic script step that clicks a component in the active window, provided that window is of
 * type T. The result comes from CallEvent unless the step was built to ignore failures. One-second
 * pauses wrap the click.
 */
using System.Collections;

public class ClickButtonInWindowStep<T> : Drameren.AutoTests.AbstractScriptStep where T : class, ITestScriptEntity
{
    /// <summary>
    /// Context id sent with the click when the caller gives none.
    /// </summary>
    private const int EmptyContractId = 0;
    private ComponentId m_ComponentId;
    private int m_ComponentContextId;
    /// <summary>
    /// When true, the step reports success even if the window is missing or the click fails.
    /// </summary>
    private bool m_Ignore;

    public ClickButtonInWindowStep(ComponentId componentId, bool ignoreIfNotExists = false)
    {
        m_ComponentId = componentId;
        m_ComponentContextId = EmptyContractId;
        m_Ignore = ignoreIfNotExists;
    }

    /// <summary>
    /// This overload sends a specific context id, for example an item id, and never ignores
    /// failures.
    /// </summary>
    public ClickButtonInWindowStep(ComponentId componentId, int componentContextId)
    {
        m_ComponentId = componentId;
        m_ComponentContextId = componentContextId;
        m_Ignore = false;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));
        yield return new UnityEngine.WaitForSeconds(1.0f);

        // The cast yields null both when no window is active and when the active window is another
        // type.
        var window = WindowsManager.Instance.ActiveWindow as T;
        if (window == null)
        {
            IsSucceeded = false;
            FailMessage = string.Format("Cant send message to window {0}, {1} expected", WindowsManager.Instance.ActiveWindow, typeof(T).ToString());
        }
        else
        {
            IsSucceeded = window.CallEvent(m_ComponentId, UIEventId.OnClick, m_ComponentContextId);
            // The message is filled even on success.
            FailMessage = $"CallEvent failed: window:{window.GetType()}, componentId:{m_ComponentId}, event:{UIEventId.OnClick}, itemId:{m_ComponentContextId}";
        }

        // Overrides the result from either branch; FailMessage keeps its text.
        if (m_Ignore)
            IsSucceeded = true;

        yield return new UnityEngine.WaitForSeconds(1.0f);
    }

    override public string ToString()
    {
        return string.Format("[ClickButtonInWindowStep windowType = {0}, buttonId = {1}]", typeof(T).ToString(), m_ComponentId);
    }
}
