/*
 * Holds a location reward that is waiting to be paid. Deposit pays it under the location's id and,
 * when verbose, queues a window showing it. Store and Restore save the flags as 1/0 ints along
 * with the stored Pay.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocationPendingPay
{

    public int m_LocationItemId;
    public bool m_Verbose;
    public Drameren.Pay m_Pay;
    public bool m_Unlimited;

    public LocationPendingPay()
    {

    }

    public LocationPendingPay(int locationItemId, bool verbose, Drameren.Pay pay, bool unlimited)
    {
        m_LocationItemId = locationItemId;
        m_Verbose = verbose;
        m_Pay = pay;
        m_Unlimited = unlimited;
    }

    public void Deposit()
    {
        m_Pay.Deposit(GameTransactionContextType.location, m_LocationItemId, m_Unlimited, 0);
        if (m_Verbose)
        {
            UIExtraFeeWindow.ContextData args = new UIExtraFeeWindow.ContextData();
            args.result = m_Pay;
            WindowsManager.Instance.EnqueueWindow("UIExtraFeeWindow", args);
        }
    }

	public Dictionary<string, object> Store()
	{
		Dictionary<string, object> result = new Dictionary<string, object>(3);
		result["location_item_id"] = m_LocationItemId;
		result["verbose"] = m_Verbose ? 1 : 0;
        result["unlimited"] = m_Unlimited ? 1 : 0;
		result["pay"] = m_Pay.Store();
		return result;
	}

	public void Restore(Dictionary<string, object> data)
	{
		// Both a missing id and a stored 0 become Location.DEFAULT_ITEM_ID.
		m_LocationItemId = data.GetInt("location_item_id", Location.DEFAULT_ITEM_ID);
        if (m_LocationItemId == 0)
        {
            m_LocationItemId = Location.DEFAULT_ITEM_ID;
        }
		m_Verbose = data.GetInt("verbose", 0) != 0;
        m_Unlimited = data.GetInt("unlimited", 0) != 0;
		m_Pay = new Drameren.Pay();
		m_Pay.Restore(data.GetData("pay"));
	}

}
