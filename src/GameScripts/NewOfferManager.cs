/*
 * Keeps the player's list of offers in step with the server and drives the HUD shields and offer
 * windows for them. Tick counts each offer's timer down and prunes expired offers once a second.
 * Every 300 seconds, or right after a resume or a location start or close, it enqueues an
 * UpdateOffersCommand. The command's completion feeds ProcessServerOffers, which filters the
 * server list, diffs it against the held list with SimilarTo and updates the shields; the first
 * processed batch opens windows. ApplyOffer buys an offer through billing or in-game currency and
 * drops disposable offers after a successful purchase.
 */
using System.Collections.Generic;
using Drameren;
using UnityEngine;
using System.Linq;

public class NewOfferManager : BaseManager, ITickable
{
	private const int CHRISMAS_OFFER = 7;

	private const int AIR_TRANSPORT_OFFER = 21;

	private const float UPDATE_INTERVAL = 1f;

	private const float REFRESH_OFFERS_INTERVAL = 300f;

	private const float TIMER_OFFER_THRESHOLD = 45f;

	private const int COUNT_OFFER_THRESHOLD = 10;

	/// <summary>
	/// Reward item ids that make OpenOfferWindow pick the gold train window.
	/// </summary>
	private static readonly int[] GOLD_TRANSPORT_IDS = new[] { 13, 746, 1713, 2294, 2845, 2846, 2847, 3094, 3095, 3180, 3503 };

	private float m_NextUpdateTime;

	/// <summary>
	/// Static, so it is shared by every manager instance and stays true once set; the first-batch
	/// windows open only while it is false.
	/// </summary>
	public static bool m_AnyServerOffersDataProcessed;

	/// <summary>
	/// Starts at zero, so the first Tick that is allowed to load from the server requests offers
	/// immediately.
	/// </summary>
	private float m_RefreshOffersCountdown;

	/// <summary>
	/// Blocks a second request while one is pending; cleared on completion whether or not the
	/// command succeeded.
	/// </summary>
	private bool m_RefreshOffersInProgressFlag;

	public static NewOfferManager Instance
	{
		get
		{
			return GameManager.Instance != null ? GameManager.Instance.GetManager<NewOfferManager>() : null;
		}
	}

	public List<NewOffer> Offers
	{
		get
		{
			return m_Offers;
		}
	}

	public bool LockOfferWindow { get; set; }

	/// <summary>
	/// When true, Tick keeps counting down but never requests offers.
	/// </summary>
	public bool DoNotLoadOffersFormServer { get; set; }

	private List<NewOffer> m_Offers = new List<NewOffer>();

	/// <summary>
	/// Completed purchases remove disposable in-app offers; a location start or close forces a
	/// refresh on the next Tick.
	/// </summary>
	public override void OnInstanceStart()
	{
		base.OnInstanceStart();
		BillingManager.Instance.PurchaseCompleted += OnInAppPurchaseSucceeded;
		LocationManager.Instance.LocationStart += OnLocationChanged;
		LocationManager.Instance.LocationClose += OnLocationChanged;
	}

	public override void OnPause(bool paused)
	{
		base.OnPause(paused);

		if (!paused)
		{
			// Zeroing the countdown makes the next Tick refresh after a resume.
			m_RefreshOffersCountdown = 0f;
		}
		else
		{
			// Shields are hidden while paused, but the offers stay in the list; the next server
			// update recreates shields for offers that are still valid.
			foreach (NewOffer offer in Offers)
			{
				GUIManager.Instance.LeftHud.ShieldPanel.RemoveShield(offer);
			}
		}
	}

	private void OnLocationChanged(Location obj)
	{
		m_RefreshOffersCountdown = 0f;
	}

	private void RefreshOffers()
	{
		if (m_RefreshOffersInProgressFlag)
		{
			return;
		}
		
		m_RefreshOffersInProgressFlag = true;
		UpdateOffersCommand cmd = new UpdateOffersCommand();
		cmd.Completed += OnUpdateOffersCommandCompleted;
		ServerCommandTransport.Instance.EnqueueCommand(cmd);
	}

	private void OnUpdateOffersCommandCompleted(ServerCommand sender)
	{
		UpdateOffersCommand cmd = sender as UpdateOffersCommand;

		// On failure the held offers stay as they are, and only the in-progress flag is cleared.
		if (cmd.Succeeded)
		{
			List<NewOffer> offers = cmd.NewOffers;
			ProcessServerOffers(offers);
		}

		m_RefreshOffersInProgressFlag = false;
	}

	public void ProcessServerOffers(List<NewOffer> offers)
	{
		List<NewOffer> validOffers = new List<NewOffer>();

		// Timed offers with under 45 seconds left are skipped (e.g. RemainTime 30). Untimed offers
		// with 1 to 9 units left are skipped (e.g. RemainingAmount 5), while 0, or 10 and above,
		// pass.
		foreach (NewOffer offer in offers)
		{
			if (offer.RemainTime > 0)
			{
				if (offer.RemainTime < TIMER_OFFER_THRESHOLD)
				{
					continue;
				}
			}
			else
			{
				if (offer.RemainingAmount > 0 && offer.RemainingAmount < COUNT_OFFER_THRESHOLD)
				{
					continue;
				}
			}

			// Location id 0 and the default location id count as global. An offer tied to another
			// location passes only if that location exists and is Working.
			if (offer.LocationItemId == 0 || offer.LocationItemId == Location.DEFAULT_ITEM_ID)
			{
				validOffers.Add(offer);
			}
			else
			{
				Location location = LocationManager.Instance.FindLocation(offer.LocationItemId);

				if (location != null && location.State == LocationState.Working)
				{
					validOffers.Add(offer);
				}
			}
		}

		// All three lists are built before any change, so offers added below are not also treated
		// as updates. Updated offers keep their object identity for the shields and windows that
		// reference them.
		List<NewOffer> offersToRemove = Offers.Where(x => !validOffers.Any(y => y.SimilarTo(x))).ToList();
		List<NewOffer> offersToUpdate = Offers.Where(x => validOffers.Any(y => y.SimilarTo(x))).ToList();
		List<NewOffer> offersToAdd = validOffers.Where(x => !Offers.Any(y => y.SimilarTo(x))).ToList();

		foreach (NewOffer offer in offersToRemove)
		{
			Offers.Remove(offer);
		}

		foreach (NewOffer offer in offersToAdd)
		{
			Offers.Add(offer);
		}

		foreach (NewOffer offer in offersToUpdate)
		{
			// Never null here, because offersToUpdate only holds offers that have a similar server
			// entry.
			offer.UpdateInfo(validOffers.FirstOrDefault(y => y.SimilarTo(offer)));
		}

		UIHUDShieldPanel shieldPanel = GUIManager.Instance.LeftHud.ShieldPanel;

		foreach (NewOffer offer in offersToRemove)
		{
			shieldPanel.RemoveShield(offer);
		}

		// Shields appear only for global offers (location id 0 or below) or offers for the
		// location the game is in.
		foreach (NewOffer offer in offersToAdd)
		{
			if (offer.LocationItemId <= 0 || offer.LocationItemId == GameManager.LocationItemId)
			{
				shieldPanel.CreateShield(offer);
			}
		}

		foreach (NewOffer offer in offersToUpdate)
		{
			if (offer.LocationItemId <= 0 || offer.LocationItemId == GameManager.LocationItemId)
			{
				// Runs for every kept offer, which also restores shields removed on pause; kept
				// offers tied to another location lose their shield.
				shieldPanel.CreateShield(offer);
			}
			else
			{
				shieldPanel.RemoveShield(offer);
			}
		}

		// Runs only for the first batch, while the static flag is still false.
		if (!m_AnyServerOffersDataProcessed)
		{
			m_AnyServerOffersDataProcessed = true;
			OnFirstServerOffersDataProcessed();
		}
	}

	private void OnFirstServerOffersDataProcessed()
	{
		// LockOfferWindow suppresses these windows, and laboratory promo offers are never shown
		// here. The windows are enqueued, not opened at once.
		if (!LockOfferWindow)
		{
			foreach (NewOffer offer in m_Offers)
			{
				if (!offer.IsLaboratoryPromoOffer)
				{
					OpenOfferWindow(offer, true);
				}
			}
		}
	}

	public void Tick(float deltaTime)
	{
		foreach (NewOffer offer in m_Offers)
		{
			// Clamped at zero, so RemainTime never goes negative and GetRemainingTime never
			// reports a negative value.
			offer.RemainTime -= deltaTime;

			if (offer.RemainTime < 0.0f)
			{
				offer.RemainTime = 0.0f;
			}
		}

		// Compares against Time.time rather than summing deltaTime, so pruning runs at most once
		// per second whatever the frame rate.
		if (Time.time >= m_NextUpdateTime)
		{
			m_NextUpdateTime = Time.time + UPDATE_INTERVAL;
			RemoveExpiredOffers();
		}

		m_RefreshOffersCountdown -= deltaTime;

		if (m_RefreshOffersCountdown <= 0.0f && !DoNotLoadOffersFormServer)
		{
			// The countdown is reset before the request, so after a slow or failed request the
			// next try waits a full 300 seconds.
			m_RefreshOffersCountdown = REFRESH_OFFERS_INTERVAL;
			RefreshOffers();
		}
	}

	private void RemoveExpiredOffers()
	{
		// Both the timer and the count must be used up. An offer with RemainTime 0 and
		// RemainingAmount 0 is dropped at the next check, while one with units left stays even
		// after its timer ends.
		List<NewOffer> offersToRemove = Offers.Where(arg => arg.RemainTime <= 0.0f && arg.RemainingAmount == 0).ToList();

		foreach (NewOffer offer in offersToRemove)
		{
			GUIManager.Instance.LeftHud.ShieldPanel.RemoveShield(offer);
			m_Offers.Remove(offer);
		}
	}

	public bool ApplyOffer(int id)
	{
		NewOffer offer = Offers.FirstOrDefault(arg => arg.Id == id);

		if (offer != null)
		{
			// An in-app product id takes precedence: an offer with both a product id and a gold
			// price goes to billing. Returns false when no offer has that id or the offer has no
			// price.
			if (!string.IsNullOrEmpty(offer.InAppPriceProductId))
			{
				return ApplyInAppOffer(offer);
			}
			
			if (offer.InGamePriceSilver > 0 || offer.InGamePriceGold > 0)
			{
				return ApplyInGameOffer(offer);
			}
		}

		return false;
	}

	private bool ApplyInAppOffer(NewOffer offer)
	{
		// Returns true once payment is requested; the offer is removed later, in
		// OnInAppPurchaseSucceeded, if it is disposable.
		BillingManager.Instance.AddPayment(offer.InAppPriceProductId);
		return true;
	}

	private void OnInAppPurchaseSucceeded(BillingTransaction transaction)
	{
		// Matches by product id and takes only the first match; non-disposable offers stay
		// available after purchase.
		NewOffer offer = Offers.FirstOrDefault(arg => arg.InAppPriceProductId == transaction.ProductId);

		if (offer != null && offer.Disposable)
		{
			GUIManager.Instance.LeftHud.ShieldPanel.RemoveShield(offer);
			Offers.Remove(offer);
		}
	}

	private bool ApplyInGameOffer(NewOffer offer)
	{
		Pay pay = new Pay();
		pay.m_GameMoney = offer.InGamePriceSilver;
		pay.m_RealMoney = offer.InGamePriceGold;

		// CheckWithdraw is given a delegate that re-runs this method. A false result means nothing
		// was withdrawn or deposited here.
		if (Tools.CheckWithdraw(pay, "shop_purpose_buy_item", offer.NameKey,
			delegate
			{
				ApplyInGameOffer(offer);
			}, null, null))
		{
			// Sampled before Withdraw, so the later difference is the change in
			// PurchasedMoneyReal, reported as a positive number: 120 before and 70 after gives 50.
			int purchasedMoneyRealBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
			Tools.Withdraw(pay, GameTransactionContextType.offer, offer.Id);

			int itemId;
			// The first reward's item id stands for the purchase in statistics, or 0 when there
			// are no rewards.
			if (offer.RewardItems != null && offer.RewardItems.Count > 0 && offer.RewardItems[0] != null)
			{
				itemId = offer.RewardItems[0].m_ItemId;
			}
			else
			{
				itemId = 0;
			}

			StatisticsManager.Instance.ReportShopPurchase(itemId.ToString(), "OFFER_" + offer.Id, "offer", 1, pay,
				Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedMoneyRealBefore));

			StatisticsManager.Instance.ReportApplyOffer(offer.Id, offer.BankServiceId, pay,
				Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedMoneyRealBefore), itemId);

			OnInGameOfferApplySucceeded(offer);

			return true;
		}

		return false;
	}

	private void OnInGameOfferApplySucceeded(NewOffer offer)
	{
		Pay pay = new Pay();
		pay.m_Items = offer.RewardItems;

		// Rewards are deposited locally and the game is stored before the server is told through
		// ApplyOfferCommand.
		Tools.Deposit(pay, GameTransactionContextType.offer, offer.Id, true, offer.LocationItemId);
		GameManager.Instance.Store();

		if (offer.Disposable)
		{
			GUIManager.Instance.LeftHud.ShieldPanel.RemoveShield(offer);
			Offers.Remove(offer);
		}

		ApplyOfferCommand cmd = new ApplyOfferCommand(offer.Id);
		ServerCommandTransport.Instance.EnqueueCommand(cmd);

		if (!pay.IsEmpty())
		{
			UiUtility.ShowPurchaseSuccessWindow(pay);
		}
	}

	public void OpenOfferWindow(NewOffer offer, bool enqueue)
	{
		// A gold transport reward outranks the offer id, so such an offer gets the gold train
		// window even if its id is one of the special ones.
		if (offer.RewardItems != null && offer.RewardItems.Count > 0 && offer.RewardItems[0] != null)
		{
			if (GOLD_TRANSPORT_IDS.Intersect(offer.RewardItems.Select(ri => ri.m_ItemId)).Any())
			{
				// With enqueue the window waits in the window queue; otherwise it opens
				// immediately.
				if (enqueue)
				{
					WindowsManager.Instance.EnqueueWindow("UIBuyGoldTrainWindow", offer);
				}
				else
				{
					WindowsManager.Instance.OpenWindow("UIBuyGoldTrainWindow", offer, true, false);
				}
				return;
			}
		}

		// Both ids share the special layout; every other offer gets the standard window.
		if (offer.Id == CHRISMAS_OFFER || offer.Id == AIR_TRANSPORT_OFFER)
		{
			if (enqueue)
			{
				WindowsManager.Instance.EnqueueWindow("UIOfferWindowSpecial", offer);
			}
			else
			{
				WindowsManager.Instance.OpenWindow("UIOfferWindowSpecial", offer, true, false);
			}
		}
		else
		{
			if (enqueue)
			{
				WindowsManager.Instance.EnqueueWindow("UIOfferWindow", offer);
			}
			else
			{
				WindowsManager.Instance.OpenWindow("UIOfferWindow", offer, true, false);
			}
		}
	}
}
