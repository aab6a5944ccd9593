using System;

/// The Fyber video offers SDK as the game calls it.
public interface IFyberProxy
{
   event Action<FyberRequestOffersResult> RequestOffersCallback;
   event Action<FyberStartOffersResult> StartOffersCallback;

   void RequestOffers();

   bool CanStartOffers();

   bool StartOffers();
}
