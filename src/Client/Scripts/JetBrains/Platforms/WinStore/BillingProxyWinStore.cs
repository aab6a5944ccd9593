/*
 * Adapts the WinStorePlugin billing wrapper to the IBillingProxy interface. Transactions are a
 * cached list of unfulfilled purchases, rebuilt by FillCurrentTransactions after construction,
 * after each purchase callback and after each consume request. Each rebuild raises
 * TransactionsChanged once the wrapper's callback has filled the list. Product queries map the
 * wrapper's product details to BillingProduct and hand them to the caller's callback.
 */
using System;
using System.Collections.Generic;


public class BillingProxyWinStore : IBillingProxy
{    
    /// <summary>
    /// Swapped for a new list on every refresh, so a reference taken from GetTransactions earlier
    /// does not see later refreshes.
    /// </summary>
    private  List<BillingTransaction> m_CurrentTransactions;

    public event Action TransactionsChanged;

    public BillingProxyWinStore()
    {
        m_CurrentTransactions = new List<BillingTransaction>();
        // Loads unfulfilled purchases at once, so purchases left unconsumed earlier show up as
        // transactions.
        FillCurrentTransactions();
    }

    private void OnTransactionsChanged()
    {
        if (TransactionsChanged != null)
            TransactionsChanged();
    }
    
    public bool CanMakePayments()
    {
        // Payments are possible only after the wrapper reports that it is initialized.
        return WinStorePlugin.WinBillingWrapper.IsInitialized;
    }

    public List<BillingTransaction> GetTransactions()
    {
        return m_CurrentTransactions;
    }

    public void AddPayment(string productId)
    {                

        // The purchase result is not inspected; the refresh reads the purchase's state back from
        // the unfulfilled list instead.
        WinStorePlugin.WinBillingWrapper.Buy(productId, (result) =>
            {
                FillCurrentTransactions();
            }
        );
    }

    public void FinishTransaction(BillingTransaction transaction)
    {
        // A transaction without an ID is not consumed, but the list is still refreshed below.
        if (!string.IsNullOrEmpty(transaction.Id))
        {
            WinStorePlugin.WinBillingWrapper.ConsumePurchase(transaction.ProductId, transaction.Id);            
        }

        FillCurrentTransactions();
    }

    public void RequestProducts(List<string> productIds, RequestProductsCallback callback)
    {        
        // Copies only the product ID and price into each BillingProduct; with no products the
        // callback gets an empty list.
        Action<WinStorePlugin.ProductDetailsList> onProductsAwailable = (products) =>
        {

            List<BillingProduct> gameProducts = new List<BillingProduct>();

            for (int i = 0; i < products.Products.Count; i++)
            {
                var currentProduct = products.Products[i];
                var product       = new BillingProduct();
                product.Id              = currentProduct.ProductId;
                product.FormattedPrice  = currentProduct.Price;

                gameProducts.Add(product);
            }
            
             callback(gameProducts);
        };

        WinStorePlugin.WinBillingWrapper.FillProductsInfo(onProductsAwailable, productIds);
    }

    private void FillCurrentTransactions() 
    {
        // The new empty list is visible to GetTransactions until the wrapper's callback adds the
        // purchases.
        m_CurrentTransactions = new List<BillingTransaction>();
        
        WinStorePlugin.WinBillingWrapper.GetUnfulfilled((results) =>
        {
            for (int i = 0; i < results.Purchases.Count; i++)
            {
                var purchase = results.Purchases[i];
                var transaction = PurchaseConverter(purchase);
                m_CurrentTransactions.Add(transaction);
            }

            // Listeners are told only after every purchase from this query has been added.
            OnTransactionsChanged();
        });

    }
    
  /// <summary>
  /// Each purchase becomes one non-sandbox transaction with quantity 1.
  /// </summary>
  private BillingTransaction PurchaseConverter(WinStorePlugin.PurchaseResult result)
  {
    var transaction = new BillingTransaction();

    transaction.Id              = result.TransactionId;
    transaction.ProductId       = result.ProductId;
    transaction.Receipt         = result.Receipt;
    transaction.Sandbox         = false;
    transaction.ProductQuantity = 1; 
    transaction.State           = ConvertState(result);

    return transaction;
  }

  private BillingTransactionState ConvertState(WinStorePlugin.PurchaseResult result)
  {
      // Any purchase not marked complete is reported as Failed; there is no pending state.
      if (result.PurchaseComplited)
      {
          return BillingTransactionState.Purchased;
      }

     return BillingTransactionState.Failed;
  }
}
