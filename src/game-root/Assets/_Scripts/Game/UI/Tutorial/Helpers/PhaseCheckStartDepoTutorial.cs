using System.Linq;

/// Goes on only when the depot has a free working train engine in use and one in reserve to exchange.
public class PhaseCheckStartDepoTutorial : TutorialPhase
{
    protected override void OnStarted()
    {
        var engines = TransportManager.Instance.Engines.Where(e => e.Type == TransportType.Train && !e.Broken && !e.Occupied).ToList();
        Complete(engines.Any(e => e.Exploitable) && engines.Any(e => !e.Exploitable));
    }
}
