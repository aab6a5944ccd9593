/// <summary>
/// Tutorial states WaitingForStart, Working and Finished take values 0 to 2.
/// </summary>
public enum TutorialState
{
  WaitingForStart,
  Working,
  Finished,
}
