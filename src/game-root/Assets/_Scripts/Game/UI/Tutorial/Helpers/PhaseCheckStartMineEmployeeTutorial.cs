/// Goes on only when the mines of the mine employee tutorial (groups 10 and 1) are on the map.
public class PhaseCheckStartMineEmployeeTutorial : TutorialPhase
{
    protected override void OnStarted()
    {
        Complete(PhaseHelperContracts.FindMine(10) != null && PhaseHelperContracts.FindMine(1) != null);
    }
}
