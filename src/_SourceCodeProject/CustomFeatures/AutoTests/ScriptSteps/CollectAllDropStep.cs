/*
 * A script step that tells the drop manager to collect its registered drops and reports success.
 */
using System.Collections;

public class CollectAllDropStep : Drameren.AutoTests.AbstractScriptStep
{
    public CollectAllDropStep()
    {
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        DropManager.Instance.CollectRegisteredDrop();

        IsSucceeded = true;
    }

    override public string ToString()
    {
        return string.Format("[CollectAllDrop]");
    }
}
