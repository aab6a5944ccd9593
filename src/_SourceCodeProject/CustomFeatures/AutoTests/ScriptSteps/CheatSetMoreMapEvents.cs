/*
 * A script step that waits for the base step, then shortens the map event timing by writing new
 * global parameter values, restarts the map event slots and reports success.
 */
using System.Collections;
using UnityEngine;

namespace Drameren.AutoTests
{
    public class CheatSetMoreMapEvents : AbstractScriptStep
    {
        public CheatSetMoreMapEvents()
        {
        }

        public override IEnumerator Run(TestScriptRunner runner)
        {
            yield return runner.StartCoroutine(base.Run(runner));
            // Values are passed as strings, maximum first and then minimum, with 0.02 above 0.01
            // so the maximum stays larger.
            GameManager.Instance.m_globalParameters.SetValue(GlobalParameters.Type.MapEventMaxTime, "0.02");
            GameManager.Instance.m_globalParameters.SetValue(GlobalParameters.Type.MapEventMinTime, "0.01");
            // Runs only after both parameters have been written.
            MapEventsManager.Instance.RestartSlots();

            IsSucceeded = true;
        }

        override public string ToString()
        {
            return string.Format("[CheatSetMoreMapEvents]");
        }
    }
}
