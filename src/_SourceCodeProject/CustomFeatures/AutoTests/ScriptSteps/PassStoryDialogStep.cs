/*
 * A script step that clicks through story dialogs while the active window is a UIDialogWindow.
 * Each click comes after a two-second wait.
 */
using System.Collections;
using UnityEngine;

public class PassStoryDialogStep : Drameren.AutoTests.AbstractScriptStep
{
    public PassStoryDialogStep()
    {
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        var window = WindowsManager.Instance.ActiveWindow;
        // The loop has no iteration limit and runs while a dialog window stays active; with no
        // dialog it exits at once.
        while (window != null && window is UIDialogWindow)
        {
            yield return new WaitForSeconds(2.0f);
            // The window is re-read after the wait, since it may have changed.
            var window2 = WindowsManager.Instance.ActiveWindow as ITestScriptEntity;
            if (window2 != null)
            {
                window2.CallEvent(ComponentId.Own, UIEventId.OnClick);
            }

            // The loop ends when no window is active or the active one is not a dialog.
            window = WindowsManager.Instance.ActiveWindow;
        }

        IsSucceeded = true;
    }

    override public string ToString()
    {
        return string.Format("[PassStoryDialogStep]");
    }
}
