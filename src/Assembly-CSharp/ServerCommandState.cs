/// <summary>
/// Server command stages WaitingForSend, WaitingForResponse and Completed take values 0 to 2.
/// </summary>
public enum ServerCommandState
{
  WaitingForSend,
  WaitingForResponse,
  Completed,
}
