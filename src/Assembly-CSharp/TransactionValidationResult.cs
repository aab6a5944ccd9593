/// <summary>
/// Transaction validation outcomes. Valid is 0, so it is the default value.
/// </summary>
public enum TransactionValidationResult
{
  Valid,
  Invalid,
  Unknown,
}
