/*
 * Implements IFyberProxy as a no-op: requests do nothing, offers can never start, and neither
 * result event is raised.
 */
using UnityEngine;
using System;

public class FyberProxyStub : IFyberProxy
{
   public event Action<FyberRequestOffersResult> RequestOffersCallback;
   public event Action<FyberStartOffersResult> StartOffersCallback;

   public void RequestOffers()
   {

   }

   public bool CanStartOffers()
   {
      return false;
   }

   public bool StartOffers()
   {
      return false;
   }
}
