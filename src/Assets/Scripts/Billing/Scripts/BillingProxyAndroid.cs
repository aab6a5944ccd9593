/*
 * Android side of the billing proxy. Each hook calls a static method on a lazily resolved Java
 * class through SafeRunner.Run, and the two parsers turn deserialized JSON lists into
 * BillingProduct and BillingTransaction objects. Native purchase state codes are mapped to
 * BillingTransactionState through m_ConversionTable, and unknown codes fall back to Purchasing.
 */
using UnityEngine;
using System.Collections.Generic;

public class BillingProxyAndroid : BillingProxyMobile
{
    private readonly Dictionary<int, BillingTransactionState> m_ConversionTable =
        new Dictionary<int, BillingTransactionState>(){
            {0, BillingTransactionState.Purchased},
            {1, BillingTransactionState.Failed},
            {2, BillingTransactionState.Restored}
    };

    private AndroidJavaObject m_sender;

    private AndroidJavaObject sender
    {
        get
        {
            // Resolved on first use. If creating the Java class throws, the exception is logged,
            // the field stays null and the next access tries again.
            if (m_sender == null)
            {
                try
                {
                    m_sender = new AndroidJavaClass("com.talritec.drameren.billing.Billing");
                }
                catch (System.Exception ex) 
                {
                    Debug.LogException(ex);
                }
            }

            return m_sender;
        }
    }

    #region BillingProxyMobile implementation

    protected override bool BillingCanMakePayments()
    {
    	return SafeRunner.Run<bool>(() => sender.CallStatic<bool>("isBillingSupported"), RuntimePlatform.Android);
    }

    protected override string BillingGetTransactions()
    {
        return SafeRunner.Run<string>(() => sender.CallStatic<string>("getTransactions"), RuntimePlatform.Android);
    }

    protected override void BillingAddPayment(string productId)
    {
        SafeRunner.Run(() => sender.CallStatic("buy", productId), RuntimePlatform.Android);
    }

    protected override void BillingFinishTransaction(BillingTransaction transaction)
    {
        // Consumption is keyed by Receipt, the purchase token set in ParseTransactions, not by the
        // order Id.
        SafeRunner.Run(() => sender.CallStatic("ConsumePurchase", transaction.Receipt), RuntimePlatform.Android);
    }

    protected override void BillingRequestProducts(string productIds, int userData)
    {
        // productIds arrives as a JSON array string. userData is the id that BillingProxyMobile
        // later uses to match the reply to its callback.
        SafeRunner.Run(() => sender.CallStatic("sendItemsRequest", productIds, userData), RuntimePlatform.Android);
    }

    protected override List<BillingProduct> ParseProducts(List<object> productObjects)
    {
        var products = new List<BillingProduct>();

        // A missing key, a non-dictionary element or a null list throws inside the loop. The catch
        // then clears the list, so callers get every product or none.
        try
        {
            foreach (object obj in productObjects)
            {
                var item = (Dictionary<string, object>)obj;

                var product = new BillingProduct();
                product.Id = item["productId"].ToString();
                product.FormattedPrice = item["price"].ToString();

                products.Add(product);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
            products.Clear();
        }

        return products;
    }

    protected override List<BillingTransaction> ParseTransactions(List<object> transactionObjects)
    {
        var transactions = new List<BillingTransaction>();

        try
        {
            foreach(object obj in transactionObjects)
            {
                var item = (Dictionary<string, object>)obj;

                BillingTransaction transaction = new BillingTransaction();
                transaction.Id = item["orderId"].ToString();
                transaction.ProductId = item["productId"].ToString();
                transaction.ProductQuantity = 1;
                transaction.State = StringToState(item["purchaseState"].ToString());
                transaction.Receipt = item["purchaseToken"].ToString();
                transaction.PurchaseData = item["purchaseData"].ToString();
                transaction.PurchaseDataSignature = item["dataSignature"].ToString();

                transactions.Add(transaction);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
            // As with products, one malformed entry, including a non-numeric purchaseState
            // rejected in StringToState, empties the whole result.
            transactions.Clear();
        }

        return transactions;
    }

    private BillingTransactionState StringToState(string state)
    {
        // Convert.ToInt32 throws FormatException on non-numeric text. For example, "1" becomes
        // Failed, while "5" is not in the table and becomes Purchasing, which BillingManager skips
        // without finishing.
        int stateCode = System.Convert.ToInt32(state);
        if(m_ConversionTable.ContainsKey(stateCode))
            return m_ConversionTable[stateCode];
        return BillingTransactionState.Purchasing;
    }

    #endregion
}
