/*
 * Manages rewarded video offers through a platform proxy and caps how often each offer may be
 * shown. Init creates the proxy and two offers, each with a time-interval count limiter, and
 * RefreshOffers can later replace their enabled flags and limits. OnInstanceStart subscribes to
 * the proxy's result events, so it must run after Init. Tick re-requests offers from the proxy
 * every 30 seconds while none can be started. Starting an offer by id checks its limiter, locks
 * back-key handling until the proxy reports a result, then counts a successful view, reports
 * statistics and raises OfferFinished.
 */
using System.Collections.Generic;
using DaVikingCode.AssetPacker;
using UnityEngine;
using System;

public class FyberManager : BaseManager, IStorable, ITickable
{
   public const int MINE_ADMIN_OFFER_ID  = 1;
   public const int MAP_EVENT_OFFER_ID   = 2;

   private const string KEY_OFFERS = "offers";

   /// <summary>
   /// 1*24*60*60 = 86400 seconds, one day, paired below with a maximum count of 1.
   /// </summary>
   private const int DEFAULT_MINE_ADMIN_OFFERS_INTERVAL_DURATION = 1 * 24 * 60 * 60;
   /// <summary>
   /// 1*1*60*60 = 3600 seconds, one hour, paired below with a maximum count of 5.
   /// </summary>
   private const int DEFAULT_MAP_EVENT_OFFERS_INTERVAL_DURATION  = 1 * 1  * 60 * 60;
   private const int DEFAULT_MINE_ADMIN_OFFERS_MAX_COUNT = 1;
   private const int DEFAULT_MAP_EVENT_OFFERS_MAX_COUNT  = 5;

   private const float AUTO_REFRESH_INTERVAL = 30f;

   private IFyberProxy m_Proxy;
   private Action<FyberStartOffersResult> m_OfferCallback;
   /// <summary>
   /// Starting at the full interval makes the very first Tick exceed it, so offers are requested at
   /// once instead of after 30 seconds.
   /// </summary>
   private float m_AutoRefreshTimer = AUTO_REFRESH_INTERVAL;

   private List<FyberOffer> m_Offers = new List<FyberOffer>();

   public event Action<FyberRequestOffersResult> RequestOffersComplete;
   public event Action OfferStarted;
   public event Action<FyberStartOffersResult> OfferFinished;

   /// <summary>
   /// Each offer's data is keyed by its id as a string, "1" and "2", which is how Restore finds it
   /// again.
   /// </summary>
   void IStorable.Store(Dictionary<string, object> data)
   {
      Dictionary<string, object> offersData = new Dictionary<string, object>();

      foreach (FyberOffer offer in m_Offers)
      {
         offersData[offer.m_Id.ToString()] = offer.Store();
      }
      
      data[KEY_OFFERS] = offersData;
   }

   /// <summary>
   /// Only offers already in m_Offers are restored, so this must run after Init; saved entries for
   /// other ids are ignored, and the result is always true.
   /// </summary>
   bool IStorable.Restore(Dictionary<string, object> data)
   {
      Dictionary<string, object> offersData = data.GetData(KEY_OFFERS);

      foreach (FyberOffer offer in m_Offers)
      {
         offer.Restore(offersData.GetData(offer.m_Id.ToString()));
      }

      return true;
   }

   /// <summary>
   /// Null when no GameManager exists, so callers must check before use.
   /// </summary>
   public static FyberManager Instance
   {
      get { return GameManager.Instance != null ? GameManager.Instance.GetManager<FyberManager>() : null; }
   }

   private bool m_OffersEnabled = true;

   public bool OffersEnabled
   {
      get { return m_OffersEnabled; }
      set { m_OffersEnabled = value; }
   }

   public override void Init()
   {
      base.Init();

      // The proxy component gets its own new GameObject; the Android implementation is the one
      // created here.
      m_Proxy = new GameObject("FyberProxy").AddComponent<FyberProxyAndroid>();

      FyberOffer mineAdminOffer = new FyberOffer();
      mineAdminOffer.m_Id = MINE_ADMIN_OFFER_ID;
      // Both offers start disabled; within this class only RefreshOffers can enable them.
      mineAdminOffer.m_Enabled = false;
      mineAdminOffer.m_Limiter = new TimeIntervalCountLimiter(DEFAULT_MINE_ADMIN_OFFERS_INTERVAL_DURATION,
                                                              DEFAULT_MINE_ADMIN_OFFERS_MAX_COUNT);
      FyberOffer mapEventOffer = new FyberOffer();
      mapEventOffer.m_Id = MAP_EVENT_OFFER_ID;
      mapEventOffer.m_Enabled = false;
      mapEventOffer.m_Limiter = new TimeIntervalCountLimiter(DEFAULT_MAP_EVENT_OFFERS_INTERVAL_DURATION,
                                                             DEFAULT_MAP_EVENT_OFFERS_MAX_COUNT);

      m_Offers = new List<FyberOffer>() {mineAdminOffer, mapEventOffer};
   }

   /// <summary>
   /// A null list is ignored and unknown ids are skipped; if an id appears twice, the later entry's
   /// values win because each one overwrites the last.
   /// </summary>
   public void RefreshOffers(List<FyberOfferParameters> parameters)
   {
      if (parameters != null)
      {
         foreach (FyberOfferParameters offerParameters in parameters)
         {
            FyberOffer offer = FindOffer(offerParameters.m_Id);
            if (offer != null)
            {
               offer.m_Enabled = offerParameters.m_Enabled;
               offer.m_Limiter.SetParameters(offerParameters.m_IntervalDuration, offerParameters.m_MaxOffersCount);
            }
         }
      }
   }

   public override void OnInstanceStart()
   {
      base.OnInstanceStart();

      // Subscribing here relies on Init having already created m_Proxy.
      m_Proxy.RequestOffersCallback += RequestOffersCallback;
      m_Proxy.StartOffersCallback += StartOffersCallback;
   }

   public void Tick( float deltaTime )
   {
      m_AutoRefreshTimer += Time.deltaTime; 
      if (m_AutoRefreshTimer > AUTO_REFRESH_INTERVAL)
      {
         m_AutoRefreshTimer = 0.0f;
         // Offers are re-requested only while none can be started, so an offer that is already
         // ready is not requested again; the timer resets either way.
         if (!CanStartOffers())
         {
            RequestOffers();
         }
      }
   }

   public void RequestOffers()
   {
      Debug.Log("FyberManager::RequestOffers");
      m_Proxy.RequestOffers();
   }

   /// <summary>
   /// Checks only the global switch and proxy readiness; per-offer limits are checked by the
   /// overload taking an id.
   /// </summary>
   public bool CanStartOffers ()
   {
      return OffersEnabled && m_Proxy.CanStartOffers();
   }

   public bool StartOffers(Action<FyberStartOffersResult> callback)
   {
      Debug.Log("FyberManager::StartOffers");
      if (m_Proxy.CanStartOffers())
      {
         // Overwritten by every start attempt that passes the readiness check, so only the latest
         // caller's callback is kept.
         m_OfferCallback = callback;
         bool result = m_Proxy.StartOffers();

         if (result)
         {
            Debug.Log("FyberManager::StartOffersCallback BackKeyHandleLock.Lock");
            // Back-key handling stays locked while the offer plays; StartOffersCallback releases
            // it.
            GUIManager.Instance.BackKeyHandleLock.Activate();

            if (OfferStarted != null)
            {
               OfferStarted();
            }
         }

         return result;
      }

      return false;
   }

   private void StartOffersCallback(FyberStartOffersResult result)
   {
      Debug.Log("FyberManager::StartOffersCallback result="+result);

      Debug.Log("FyberManager::StartOffersCallback BackKeyHandleLock.Unlock");
      GUIManager.Instance.BackKeyHandleLock.Deactivate();

      // Sets the timer to 25 of 30 seconds, so roughly 5 seconds of ticks after an offer ends,
      // offers are requested again if none is ready.
      m_AutoRefreshTimer = Mathf.Max(0, AUTO_REFRESH_INTERVAL - 5);
      
      if (m_OfferCallback != null)
      {
         // Clearing the field before the call lets a callback that starts another offer keep its
         // new callback instead of having it erased.
         Action<FyberStartOffersResult> callback = m_OfferCallback;
         m_OfferCallback = null;
         callback(result);
      }

      if (OfferFinished != null)
      {
         OfferFinished(result);
      }
   }

   private void RequestOffersCallback(FyberRequestOffersResult result)
   {
      Debug.Log("FyberManager::RequestOffersCallback result="+result);

      if (RequestOffersComplete != null)
      {
         RequestOffersComplete(result);
      }
   }

   /// <summary>
   /// Linear search returning the first offer with a matching id, or null.
   /// </summary>
   public FyberOffer FindOffer(int offerId)
   {
      for (int i = 0; i < m_Offers.Count; i++)
      {
         if (m_Offers[i].m_Id == offerId)
         {
            return m_Offers[i];
         }
      }

      return null;
   }

   /// <summary>
   /// False if offers are globally off, the proxy is not ready, the id is unknown, or the offer's
   /// own CanStart refuses.
   /// </summary>
   public bool CanStartOffers(int offerId)
   {
      if (CanStartOffers())
      {
         FyberOffer offer = FindOffer(offerId);
         if (offer != null)
         {
            return offer.CanStart();
         }
      }

      return false;
   }
   
   public bool StartOffers(int offerId, Action<FyberStartOffersResult> callback)
   {
      FyberOffer offer = FindOffer(offerId);
      if (offer != null && CanStartOffers(offerId))
      {
         // Wraps the caller's callback: only an OK result counts against the offer's limiter, and
         // this happens before the caller sees the result; statistics are reported for every
         // result, after the caller's callback.
         Action<FyberStartOffersResult> internalCallback = delegate(FyberStartOffersResult result)
         {
            if (result == FyberStartOffersResult.OK)
            {
               offer.m_Limiter.IncrementCount();
            }
            if (callback != null)
            {
               callback(result);
            }

            StatisticsManager.Instance.ReportVideoOffer(offerId, result);
         };

         return StartOffers(internalCallback);
      }

      return false;
   }
}
