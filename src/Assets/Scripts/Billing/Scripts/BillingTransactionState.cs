public enum BillingTransactionState
{
    Purchasing,
    Purchased,
    Failed,
    Restored,
}
