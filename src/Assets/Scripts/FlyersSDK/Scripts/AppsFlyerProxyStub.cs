/*
 * Logs each statistics event with its arguments through Debug.Log instead of calling native code,
 * behind the same IAppsFlyerProxy interface.
 */
using UnityEngine;

public class AppsFlyerProxyStub : IAppsFlyerProxy
{
    #region IFlyerProxy implementation

    public void InAppPurchase(float price, string currencyName, bool first)
    {
    	Debug.Log(string.Format("AppsFlyerProxyStub::InAppPurchase price={0} currencyName={1} first={2}", 
    		price, currencyName, first));
    }

	public void TutorialCompleted()
    {
    	Debug.Log("AppsFlyerProxyStub::TutorialCompleted");
    }

    public void AssetBundlesDownloadingCompleted()
	{
		Debug.Log("AppsFlyerProxyStub::AssetBundlesDownloadingCompleted");
	}

	#endregion
}
