/// <summary>
/// Delegate signatures: one reports silver, gold and purchased-gold amounts spent, the other a
/// purchase's success.
/// </summary>
public delegate void MoneySpendEventHandler(int silver, int gold, int purchasedGold);

public delegate void ProcessPurchaseResultCallback(bool success);
