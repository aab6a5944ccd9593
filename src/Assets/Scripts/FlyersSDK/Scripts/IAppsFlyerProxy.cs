/// The AppsFlyer SDK as the game calls it.
public interface IAppsFlyerProxy
{
    void InAppPurchase(float price, string currencyName, bool first);

    void TutorialCompleted();

    void AssetBundlesDownloadingCompleted();
}
