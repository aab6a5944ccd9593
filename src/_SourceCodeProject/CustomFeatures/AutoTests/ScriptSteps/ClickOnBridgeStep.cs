/*
 * A script step that finds a Bridge object by item id and sends it a click on its Own component.
 */
using System.Collections;
using System.Linq;
using Object = UnityEngine.Object;

public class ClickOnBridgeStep : Drameren.AutoTests.AbstractScriptStep
{
    private int m_BridgeId;

    public ClickOnBridgeStep(int bridgeId)
    {
        m_BridgeId = bridgeId;
    }

    public override IEnumerator Run(TestScriptRunner runner)
    {
        yield return runner.StartCoroutine(base.Run(runner));

        // Scans every live Bridge on each run and takes the first match.
        var bridge = Object.FindObjectsOfType<Bridge>().FirstOrDefault(candidate => candidate.ItemId == m_BridgeId);
        if (bridge != null)
        {
            // The result comes from CallEvent.
            IsSucceeded = bridge.CallEvent(ComponentId.Own, UIEventId.OnClick);
        }
        else
        {
            IsSucceeded = false;
            FailMessage = string.Format("Cant find bridghe with id {0}", m_BridgeId);
        }
    }
}
