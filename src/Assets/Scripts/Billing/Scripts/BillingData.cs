/*
 * Plain data carriers for the billing flow. The Android proxy parses native JSON into
 * BillingProduct and BillingTransaction objects, and the manager checks each transaction's State
 * and passes it to its purchase events.
 */
using UnityEngine;

public class BillingProduct
{
    public string Id { get; set; }
    public string FormattedPrice { get; set; }

    public override string ToString()
    {
        return string.Format ("[BillingProduct: Id={0}, FormattedPrice={1}]", Id, FormattedPrice);
    }
}

public class BillingTransaction
{
    public string Id { get; set; }
    public BillingTransactionState State { get; set; }
    public string ProductId { get; set; }
    public string AmazonUserId { get; set; }
    public bool Sandbox { get; set; }
    public int ProductQuantity { get; set; }
    /// <summary>
    /// The Android parser stores the purchase token here, and BillingFinishTransaction passes it
    /// back to consume the purchase.
    /// </summary>
    public string Receipt { get; set; }
    public int ErrorCode { get; set; }
    public string ErrorMessage { get; set; }

    public string PurchaseData { get; set; }
    public string PurchaseDataSignature { get; set; }

    public override string ToString()
    {
        return string.Format ("[BillingTransaction: Id={0}, State={1}, ProductId={2}, ProductQuantity={3}, Receipt={4}, ErrorCode={5}, ErrorMesage={6}]",
                              Id, State, ProductId, ProductQuantity, Receipt, ErrorCode, ErrorMessage);
    }
}
