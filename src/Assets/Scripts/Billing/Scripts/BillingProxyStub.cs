/*
 * Inert IBillingProxy that logs each call. It reports payments as unavailable, returns no
 * transactions, answers product requests at once with an empty list and never raises
 * TransactionsChanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class BillingProxyStub : IBillingProxy
{
    #region IBillingProxy implementation

    public event System.Action TransactionsChanged;
    
    #endregion
    
    #region IBillingProxy implementation

    public bool CanMakePayments()
    {
        Debug.Log("BillingProxyStub::CanMakePayments");
        return false;
    }

    public List<BillingTransaction> GetTransactions()
    {
        Debug.Log("BillingProxyStub::GetTransactions");

        return new List<BillingTransaction>();
    }

    public void AddPayment(string productId)
    {
        Debug.Log("BillingProxyStub::AddPayment productId=" + productId);
    }

    public void FinishTransaction(BillingTransaction transaction)
    {
        Debug.Log("BillingProxyStub::FinishTransaction transactionId=" + transaction.Id);
    }

    public void RequestProducts(List<string> productIds, RequestProductsCallback callback)
    {
        Debug.Log("BillingProxyStub::RequestProducts productIds.Count=" + productIds.Count);

        // Because the answer is synchronous, the callback runs before RequestProducts returns,
        // unlike in the native proxy.
        if (callback != null)
            callback(new List<BillingProduct>());
    }

    #endregion
}
