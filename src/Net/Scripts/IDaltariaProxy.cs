using System;

/// The Daltaria support/messaging SDK as the game calls it.
public interface IDaltariaProxy
{
    event Action<string, int> ResourceReceived;
    event Action<int, int> ItemReceived;

    bool Visible { get; }

    void Initialize();
    void Show();
    void ShowSupport();
    void Hide();
    void SetPlayerSupportId(string supportId);
    void SetPlayerLevel(int level);
    void SetMessagesEnabled(bool enabled);
    void LogPurchase(string productId, string productName, int quantity, float price, string currency);
}
