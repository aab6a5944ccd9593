/// <summary>
/// Ban reason codes run from 1 to 4, so the default value 0 matches no named member.
/// </summary>
public enum PlayerBanReason
{
  TimeCheating = 1,
  ModifyingAccountData = 2,
  FraudTransactions = 3,
  MultiDeviceUsage = 4,
}
