/*
 * A script step that clicks the close button of the active window when that window is a level-up
 * window.
 */
using System.Collections;

public class CloseLevelUpWindow : Drameren.AutoTests.AbstractScriptStep
{
    public CloseLevelUpWindow()
    {
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        var window = WindowsManager.Instance.ActiveWindow as UILevelUpWindow;

        if (window != null)
        {
            window.CallEvent(ComponentId.ButtonClose, UIEventId.OnClick);
        }

        // Succeeds whether or not a level-up window was showing, so the step is safe to run
        // unconditionally.
        IsSucceeded = true;
    }

    override public string ToString()
    {
        return string.Format("[CloseLevelUpWindow]");
    }
}
