/*
 * Implements the three native hooks of FyberProxyMobile by calling static methods of a Java class
 * through Unity's Android bridge: requestOffers, plus canStartOffers and startOffers, which return
 * booleans.
 */
using UnityEngine;

public class FyberProxyAndroid: FyberProxyMobile
{
    protected override void FyberRequestOffers()
    {
        AndroidJavaClass fyberClass = new AndroidJavaClass("com.talritec.drameren.fyber.FyberUnityExternal");
        fyberClass.CallStatic("requestOffers");
    }

    protected override bool FyberCanStartOffers()
    {
        AndroidJavaClass fyberClass = new AndroidJavaClass("com.talritec.drameren.fyber.FyberUnityExternal");
        return fyberClass.CallStatic<bool>("canStartOffers");
    }

    protected override bool FyberStartOffers()
    {
        AndroidJavaClass fyberClass = new AndroidJavaClass("com.talritec.drameren.fyber.FyberUnityExternal");
        return fyberClass.CallStatic<bool>("startOffers");
    }
}
