using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

/// The Daltaria support and messages window (the SDK on Android, its stub elsewhere); rewards sent through it are deposited.
public class DaltariaManager : BaseManager, IStatisticsService
{
    private IDaltariaProxy m_Proxy;

    public static DaltariaManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<DaltariaManager>() : null; }
    }

    public bool WindowVisible
    {
        get { return m_Proxy.Visible; }
    }

    public override void Init()
    {
        base.Init();
        m_Proxy = Application.platform == RuntimePlatform.Android ? (IDaltariaProxy) new DaltariaProxyAndroid() : new DaltariaProxyStub();
        m_Proxy.Initialize();
        m_Proxy.ResourceReceived += OnResourceReceived;
        m_Proxy.ItemReceived += OnItemReceived;
    }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        m_Proxy.SetPlayerSupportId(PlayerProfileManager.Instance.UserId);
        m_Proxy.SetPlayerLevel(PlayerProfileManager.Instance.PlayerLevel);
        PlayerProfileManager.Instance.OnLevelUp += m_Proxy.SetPlayerLevel;
    }

    public void ShowWindow()
    {
        m_Proxy.Show();
    }

    public void ShowSupportWindow()
    {
        m_Proxy.ShowSupport();
    }

    public void HideWindow()
    {
        m_Proxy.Hide();
    }

    private void OnResourceReceived(string resource, int amount)
    {
        var pay = new Pay();
        if (resource == "gold")
            pay.m_RealMoney = amount;
        else if (resource == "silver")
            pay.m_GameMoney = amount;
        else if (resource == "exp")
            pay.m_Experience = amount;
        Deposit(pay);
    }

    private void OnItemReceived(int itemId, int amount)
    {
        Deposit(new Pay { m_Items = new[] { new ItemPrice(itemId, amount) } });
    }

    private void Deposit(Pay pay)
    {
        if (!pay.IsEmpty())
        {
            Tools.Deposit(pay, GameTransactionContextType.ServerSupportTeam, 0, true);
            UiUtility.ShowPurchaseSuccessWindow(pay);
        }
    }

    public void Report(List<StatisticsReport> reports, StatisticsServiceReportCallback callback)
    {
        foreach (var purchase in reports.OfType<InAppPurchaseStatisticsReport>())
        {
            string productId = purchase.Data.GetString("product_id", string.Empty);
            m_Proxy.LogPurchase(productId, productId, 1, purchase.ProductPrice, purchase.CurrencyCode);
        }
        if (callback != null)
            callback(true);
    }
}
