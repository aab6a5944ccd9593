/*
 * Forwards statistics events to static methods on a Java class resolved lazily on first use, with
 * each call wrapped in SafeRunner.Run for Android.
 */
using UnityEngine;

public class AppsFlyerProxyAndroid : IAppsFlyerProxy
{
    private AndroidJavaObject m_sender;

    private AndroidJavaObject sender
    {
        get
        {
            // If resolving the class throws, the exception is logged, the field stays null and the
            // next call tries again.
            if (m_sender == null)
            {
                try
                {
                    m_sender = new AndroidJavaClass("com.talritec.drameren.appsflyer.AppsFlyerHelper");
                }
                catch (System.Exception ex) 
                {
                    Debug.LogException(ex);
                }
            }

            return m_sender;
        }
    }

    #region IFlyerProxy implementation

    public void InAppPurchase(float price, string currencyName, bool first)
    {
    	SafeRunner.Run(() => 
	    {
	        // The Java side receives the currency first, then the price and the first-purchase
	        // flag.
	        sender.CallStatic("onPurchase", currencyName, price, first);
	    }, RuntimePlatform.Android);
    }

    public void TutorialCompleted()
    {
    	SafeRunner.Run(() => 
	    {
	        sender.CallStatic("onTutorial");
	    }, RuntimePlatform.Android);
    }

    public void AssetBundlesDownloadingCompleted()
    {
    	SafeRunner.Run(() => 
	    {
	        sender.CallStatic("onAssetBundlesDownloadingCompleted");
	    }, RuntimePlatform.Android);
    }

	#endregion
}
