/*
 * A script step that runs the base step's coroutine to completion and then reports success; it
 * does nothing else of its own.
 */
using System.Collections;

namespace Drameren.AutoTests
{
    public class CheatResearchAll : AbstractScriptStep
    {
        public CheatResearchAll()
        {
        }

        public override IEnumerator Run(TestScriptRunner runner)
        {
            yield return runner.StartCoroutine(base.Run(runner));

            IsSucceeded = true;
        }

        override public string ToString()
        {
            return string.Format("[CheatResearchAll]");
        }
    }
}
