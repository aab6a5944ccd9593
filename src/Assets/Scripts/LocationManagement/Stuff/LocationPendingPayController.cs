/*
 * Keeps the list of pending location rewards. DepositForLocation pays and then drops every entry
 * for one location id. Store and Restore persist the list under "pending_pays" as one dictionary
 * per entry.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocationPendingPayController
{

    private List<LocationPendingPay> m_PendingPays = new List<LocationPendingPay>();

    public List<LocationPendingPay> PendingPays
    {
        get
        {
            return m_PendingPays;
        }
    }

    public void DepositForLocation(int locationItemId)
    {
        foreach (var pendingPay in PendingPays)
        {
            if (pendingPay.m_LocationItemId == locationItemId)
            {
                pendingPay.Deposit();
            }
        }
        // Removal happens after the loop, because removing from a List while enumerating it with
        // foreach throws.
        PendingPays.RemoveAll(arg => arg.m_LocationItemId == locationItemId);
    }

    public Dictionary<string, object> Store()
    {
        List<object> items = new List<object>(m_PendingPays.Count);
        foreach (var pendingPay in m_PendingPays)
        {
            items.Add(pendingPay.Store());
        }
        Dictionary<string, object> data = new Dictionary<string, object>(1);
        data["pending_pays"] = items;
        return data;
    }

    /// <summary>
    /// Appends to the existing list rather than replacing it, and skips entries that aren't
    /// dictionaries.
    /// </summary>
    public void Restore(Dictionary<string, object> data)
    {
        foreach (object item in data.GetList("pending_pays"))
        {
            Dictionary<string, object> pay = item as Dictionary<string, object>;
            if (pay != null)
            {
                LocationPendingPay pendingPay = new LocationPendingPay();
                pendingPay.Restore(pay);
                m_PendingPays.Add(pendingPay);
            }
        }
    }

}
