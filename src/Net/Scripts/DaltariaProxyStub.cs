/*
 * Implements IDaltariaProxy with no backend: each method only writes its own name and arguments to
 * the Unity console, nothing is stored, Visible is always false, and neither event is raised by
 * this class.
 */
using UnityEngine;
using System;

public class DaltariaProxyStub: IDaltariaProxy
{
    public event Action<string, int> ResourceReceived;
    public event Action<int, int> ItemReceived;

    /// <summary>
    /// Stays false even right after Show, because the stub keeps no visibility state.
    /// </summary>
    public bool Visible { get { return false; } }

    public void Initialize()
    {
        Debug.Log("DaltariaProxyStub::Initialize");
    }

    public void Show()
    {
        Debug.Log("DaltariaProxyStub::Show");
    }

    public void ShowSupport()
    {
        Debug.Log("DaltariaProxyStub::ShowSupport");
    }

    public void Hide()
    {
        Debug.Log("DaltariaProxyStub::Hide");
    }

    public void SetPlayerSupportId(string supportId)
    {
        Debug.Log(string.Format("DaltariaProxyStub::SetPlayerSupportId supportId={0}", supportId));
    }

    public void SetPlayerLevel(int level)
    {
        Debug.Log(string.Format("DaltariaProxyStub::SetPlayerLevel level={0}", level));
    }

    public void SetMessagesEnabled(bool enabled)
    {
        Debug.Log(string.Format("DaltariaProxyStub::SetMessagesEnabled enabled={0}", enabled));
    }

    public void LogPurchase(string productId, string productName, int quantity, float price, string currency)
    {
        // string.Format without a format provider uses the current culture, so the logged price's
        // decimal separator can differ between devices.
        Debug.Log(string.Format("DaltariaProxyStub::LogPurchase productId={0} productName={1} quantity={2} price={3} currency={4}", productId, productName, quantity, price, currency));
    }
}
