/*
 * A script step that asks the windows manager to close every window and then reports success.
 */
using System.Collections;

public class CloseAllWindows : Drameren.AutoTests.AbstractScriptStep
{
    public CloseAllWindows()
    {
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        WindowsManager.Instance.CloseAllWindows();

        IsSucceeded = true;
    }
}
