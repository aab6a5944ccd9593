/// <summary>
/// Transport states: Idle (0), Working, WaitingForContractClose, Finished (3).
/// </summary>
public enum TransportState {
  Idle,
  Working,
  WaitingForContractClose,
  Finished
}
