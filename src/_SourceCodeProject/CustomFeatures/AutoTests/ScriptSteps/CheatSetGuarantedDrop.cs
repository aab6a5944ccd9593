/*
 * A script step that waits for the base step, then copies its constructor flag into the shared
 * static TempireTestCases.IsGuarantedDropEnabled and reports success.
 */
using System.Collections;

namespace Drameren.AutoTests
{
    public class CheatSetGuarantedDrop : AbstractScriptStep
    {
        private bool m_IsEnabled;

        public CheatSetGuarantedDrop(bool enabled)
        {
            m_IsEnabled = enabled;
        }

        public override IEnumerator Run(TestScriptRunner runner)
        {
            yield return runner.StartCoroutine(base.Run(runner));
            // The static flag outlives this step, so later steps see this value until something
            // assigns it again.
            TempireTestCases.IsGuarantedDropEnabled = m_IsEnabled;

            IsSucceeded = true;
        }
    }
}
