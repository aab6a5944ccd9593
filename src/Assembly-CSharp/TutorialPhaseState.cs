/// <summary>
/// Tutorial phase states WaitingForStart, Working and Completed take values 0 to 2.
/// </summary>
public enum TutorialPhaseState
{
  WaitingForStart,
  Working,
  Completed,
}
