using System;
using UnityEngine;

/// The Fyber bridge of a device: the native side answers with UnitySendMessage to this object.
public abstract class FyberProxyMobile : MonoBehaviour, IFyberProxy
{
   public event Action<FyberRequestOffersResult> RequestOffersCallback;
   public event Action<FyberStartOffersResult> StartOffersCallback;

   public void RequestOffers()
   {
      FyberRequestOffers();
   }

   public bool CanStartOffers()
   {
      return FyberCanStartOffers();
   }

   public bool StartOffers()
   {
      return FyberStartOffers();
   }

   public void OnRequestOffersResult(string result)
   {
      if (RequestOffersCallback != null)
         RequestOffersCallback(Parse(result, FyberRequestOffersResult.Error));
   }

   public void OnStartOffersResult(string result)
   {
      if (StartOffersCallback != null)
         StartOffersCallback(Parse(result, FyberStartOffersResult.Error));
   }

   private static T Parse<T>(string value, T fallback) where T : struct
   {
      T result;
      return Enum.TryParse(value, true, out result) ? result : fallback;
   }

   protected abstract void FyberRequestOffers();
   protected abstract bool FyberCanStartOffers();
   protected abstract bool FyberStartOffers();
}
