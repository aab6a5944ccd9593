using System;
using UnityEngine;

/// The Daltaria SDK on Android, through its Java bridge.
public class DaltariaProxyAndroid : IDaltariaProxy
{
    private const string JAVA_CLASS = "com.talritec.drameren.daltaria.DaltariaUnityExternal";

    public event Action<string, int> ResourceReceived;
    public event Action<int, int> ItemReceived;

    /// The device's push token that the SDK registered.
    public static string PushToken
    {
        get { return Call<string>("getPushToken"); }
    }

    public bool Visible { get { return Call<bool>("isVisible"); } }

    public void Initialize() { Call("initialize"); }

    public void Show() { Call("show"); }

    public void ShowSupport() { Call("showSupport"); }

    public void Hide() { Call("hide"); }

    public void SetPlayerSupportId(string supportId) { Call("setPlayerSupportId", supportId); }

    public void SetPlayerLevel(int level) { Call("setPlayerLevel", level); }

    public void SetMessagesEnabled(bool enabled) { Call("setMessagesEnabled", enabled); }

    public void LogPurchase(string productId, string productName, int quantity, float price, string currency)
    {
        Call("logPurchase", productId, productName, quantity, price, currency);
    }

    private static void Call(string method, params object[] args)
    {
        using (var bridge = new AndroidJavaClass(JAVA_CLASS))
            bridge.CallStatic(method, args);
    }

    private static T Call<T>(string method)
    {
        using (var bridge = new AndroidJavaClass(JAVA_CLASS))
            return bridge.CallStatic<T>(method);
    }
}
