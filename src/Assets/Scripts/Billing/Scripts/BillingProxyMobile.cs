/*
 * Shared base for native billing proxies. The public IBillingProxy methods delegate to abstract
 * Billing* hooks and Parse* methods that a platform subclass supplies. Transactions are fetched as
 * a JSON string and parsed on demand. Product requests are asynchronous: RequestProducts stores
 * the callback under a numeric userdata id and sends that id with the request, and
 * RequestProductsCallback later matches the reply's userdata, parses the products and fires the
 * stored callback once. TransactionsUpdateCallback only logs and raises TransactionsChanged.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class BillingProxyMobile : MonoBehaviour, IBillingProxy
{
    private class RequestProductsCallbackData
    {
        public int m_Userdata;
        public RequestProductsCallback m_Callback;
    }

    /// <summary>
    /// Static, so userdata ids stay unique across all proxy instances. It is incremented before
    /// use, so the first id is 1.
    /// </summary>
    private static int LAST_USERDATA = 0;
    private List<RequestProductsCallbackData> m_Callbacks = new List<RequestProductsCallbackData>();

	#region IBillingProxy implementation
    
    public event System.Action TransactionsChanged;

    #endregion

    protected BillingProxyMobile() : base() { }
	
	#region IBillingProxy implementation

	public bool CanMakePayments()
	{
		return BillingCanMakePayments();
	}

    public List<BillingTransaction> GetTransactions()
    {
        string transactionsJson = BillingGetTransactions();
        // Anything that does not deserialize to an object with a transactions key yields an empty
        // list.
        var hashtable = MiniJSON.Json.Deserialize(transactionsJson) as Dictionary<string, object>;
        if (hashtable != null && hashtable.ContainsKey("transactions"))
        {
            return ParseTransactions(hashtable["transactions"] as List<object>);
        }

        return new List<BillingTransaction>();
    }

	public void AddPayment(string productId)
	{
		BillingAddPayment(productId);
	}

    public void FinishTransaction(BillingTransaction transaction)
    {
        BillingFinishTransaction(transaction);
    }

    public void RequestProducts(List<string> productIds, RequestProductsCallback callback)
    {
        // Null or empty ids with a callback get an immediate empty list. A null callback means no
        // request is sent at all.
        if (productIds != null && productIds.Count > 0 && callback != null)
        {
            string productIdsString = MiniJSON.Json.Serialize(productIds);

            int userdata = PushCallback(callback);

            BillingRequestProducts(productIdsString, userdata);
        }
        else if (callback != null)
        {
            callback(new List<BillingProduct>());
        }
    }

    #endregion
    
    void RequestProductsCallback(string message)
    {
        var hashtable = MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
        int userdata;
        // userdata is parsed from its string form, so any numeric type the JSON parser produced is
        // accepted. A reply whose userdata is missing, unparsable or has no pending callback is
        // ignored.
        if (hashtable != null && hashtable.ContainsKey("userdata") && 
		    hashtable["userdata"] != null && int.TryParse(hashtable["userdata"].ToString(), out userdata))
        {
            RequestProductsCallback callback = PopCallback(userdata);
            if (callback != null)
            {
                List<BillingProduct> products;
                // A reply without a products key still completes the request, with an empty list.
                if (hashtable.ContainsKey("products"))
                {
                    products = ParseProducts(hashtable["products"] as List<object>);
                }
                else
                {
                    products = new List<BillingProduct>();
                }

                callback(products);
            }
        }
    }

    void TransactionsUpdateCallback(string message)
    {
        Debug.Log("TransactionsUpdateCallback: " + message);

        if (TransactionsChanged != null)
            TransactionsChanged();
    }

    private int PushCallback(RequestProductsCallback callback)
    {
        LAST_USERDATA++;

        RequestProductsCallbackData data = new RequestProductsCallbackData();
        data.m_Userdata = LAST_USERDATA;
        data.m_Callback = callback;
        m_Callbacks.Add(data);

        return LAST_USERDATA;
    }

    /// <summary>
    /// Removing the entry means each callback fires at most once. Entries leave m_Callbacks only
    /// when a reply with their id arrives.
    /// </summary>
    private RequestProductsCallback PopCallback(int userdata)
    {
        RequestProductsCallbackData data = m_Callbacks.FirstOrDefault(arg => arg.m_Userdata == userdata);
        if (data != null)
        {
            m_Callbacks.Remove(data);
            return data.m_Callback;
        }

        return null;
    }

    protected abstract List<BillingProduct> ParseProducts(List<object> productObjects);
    protected abstract List<BillingTransaction> ParseTransactions(List<object> transactionObjects);

    protected abstract bool BillingCanMakePayments();
    protected abstract string BillingGetTransactions();
    protected abstract void BillingAddPayment(string productId);
    protected abstract void BillingFinishTransaction(BillingTransaction transaction);
    protected abstract void BillingRequestProducts(string productIds, int userdata);
}
