using System;
using System.Collections.Generic;

/// A store's billing SDK as the game calls it.
public interface IBillingProxy
{
    event Action TransactionsChanged;

    bool CanMakePayments();

    List<BillingTransaction> GetTransactions();

    void AddPayment(string productId);

    void FinishTransaction(BillingTransaction transaction);

    void RequestProducts(List<string> productIds, RequestProductsCallback callback);
}
