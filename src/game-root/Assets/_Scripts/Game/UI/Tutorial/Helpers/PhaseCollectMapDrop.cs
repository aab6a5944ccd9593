using System.Collections;
using System.Linq;
using UnityEngine;

/// Waits for the drop emitted on the map (autocollect is off in tutorials) and gives it to the player.
public class PhaseCollectMapDrop : TutorialPhase
{
    private const float WAIT_DURATION = 5.0f;

    protected override void OnStarted()
    {
        TutorialManager.Instance.StartCoroutine(CollectCoroutine());
    }

    private IEnumerator CollectCoroutine()
    {
        float timeout = Time.time + WAIT_DURATION;
        while (!DropManager.Instance.DropRegistry.Any() && Time.time < timeout)
        {
            yield return new WaitForSeconds(0.1f);
        }
        DropManager.Instance.CollectRegisteredDrop();
        Complete(true);
    }
}
