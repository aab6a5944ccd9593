/*
 * Holds one server offer: its in-game or in-app price, reward items, extra purchase options,
 * limits by time and count, and the location and icon it belongs to. Parse builds an instance from
 * a decoded JSON dictionary. SimilarTo decides whether two instances are the same offer, and
 * UpdateInfo copies a newer instance's values onto an existing one, so references held elsewhere
 * stay valid. RemainTime is a countdown in seconds that other code decrements, and Close raises
 * OnOfferClose for subscribers.
 */
using System;
using System.Collections.Generic;
using Drameren;
using UnityEngine;

public class NewOffer
{
	public static int CHRISTMAS_OFFER_ID = 7;

	/// <summary>
	/// Raised by Close; nothing happens when no handler is attached.
	/// </summary>
	public event Action OnOfferClose;

	public int Id { get; set; }

	public int OriginalAmount { get; set; }

	public int RemainingAmount { get; set; }

	public long ExpireTime { get; set; }

	/// <summary>
	/// Seconds left, kept as a float so per-frame deltas can be subtracted; Parse seeds it from the
	/// server's left_time.
	/// </summary>
	public float RemainTime { get; set; }

	public bool Disposable { get; set; }

	public int CharacterItemid { get; set; }

	public string NameKey { get; set; }

	public string DescKey { get; set; }

	public string TagText { get; set; }

	public int BankServiceId { get; set; }

	public string InAppPriceProductId { get; set; }
	
	public string InAppPriceProductIdParent { get; set; }

	public int InGamePriceSilver { get; set; }

	public int InGamePriceGold { get; set; }

	public List<ItemPrice> RewardItems { get; set; }

	public List<NewOfferExtraProductData> ExtraProducts { get; set; }

	public int ShieldIconItemId { get; set; }

	public int LocationItemId { get; set; }

	public bool IsLaboratoryPromoOffer { get; set; }

	/// <summary>
	/// Identity check that ignores counts, times, texts and rewards. Two offers with the same Id
	/// but a different gold price count as different, so a price change replaces the offer instead
	/// of updating it. other must not be null.
	/// </summary>
	public bool SimilarTo(NewOffer other)
	{
		return Id == other.Id
			&& Disposable == other.Disposable
			&& InAppPriceProductId == other.InAppPriceProductId
			&& InAppPriceProductIdParent == other.InAppPriceProductIdParent
			&& InGamePriceGold == other.InGamePriceGold
			&& InGamePriceSilver == other.InGamePriceSilver
			&& IsLaboratoryPromoOffer == other.IsLaboratoryPromoOffer;
	}

	public long GetRemainingTime()
	{
		// The cast truncates toward zero, so 44.9 seconds reports 44.
		return (long) RemainTime;
	}

	public void UpdateInfo(NewOffer offer)
	{
		// A null source leaves every property unchanged.
		if (offer == null)
		{
			return;
		}

		Id = offer.Id;
		OriginalAmount = offer.OriginalAmount;
		RemainingAmount = offer.RemainingAmount;
		ExpireTime = offer.ExpireTime;
		RemainTime = offer.RemainTime;
		Disposable = offer.Disposable;
		CharacterItemid = offer.CharacterItemid;
		NameKey = offer.NameKey;
		DescKey = offer.DescKey;
		TagText = offer.TagText;
		BankServiceId = offer.BankServiceId;
		InAppPriceProductId = offer.InAppPriceProductId;
		InAppPriceProductIdParent = offer.InAppPriceProductIdParent;
		InGamePriceSilver = offer.InGamePriceSilver;
		InGamePriceGold = offer.InGamePriceGold;
		// Copies into a new list, so later edits to either offer's reward list don't affect the
		// other; offer.RewardItems must be non-null here.
		RewardItems = new List<ItemPrice>(offer.RewardItems);
		LocationItemId = offer.LocationItemId;
		ShieldIconItemId = offer.ShieldIconItemId;
		IsLaboratoryPromoOffer = offer.IsLaboratoryPromoOffer;
	}

	public static NewOffer Parse(Dictionary<string, object> jsonObject)
	{
		// Keys read with the indexer (id, money_game, money_real, service_market_name) are
		// required, and a missing one throws KeyNotFoundException. The other keys go through
		// helpers that take a fallback value.
		var offer = new NewOffer
		{
			Id = Convert.ToInt32(jsonObject["id"]),
			InGamePriceSilver = Convert.ToInt32(jsonObject["money_game"]),
			InGamePriceGold = Convert.ToInt32(jsonObject["money_real"]),
			InAppPriceProductId = Tools.ResolveProductName(Convert.ToString(jsonObject["service_market_name"])),
			InAppPriceProductIdParent = Tools.ResolveProductName(jsonObject.GetString("parent_service_market_name")),
			BankServiceId = jsonObject.GetInt("bank_service_id", 0),
			OriginalAmount = jsonObject.GetInt("count", 0),
			RemainingAmount = jsonObject.GetInt("left_count", 0),
			ExpireTime = jsonObject.GetLong("end_time", 0L),
			RemainTime = jsonObject.GetLong("left_time", 0L),
			Disposable = jsonObject.GetInt("close_on_execute", 0) != 0,
			CharacterItemid = jsonObject.GetInt("person_item_id", 0),
			NameKey = jsonObject.GetString("name_key"),
			DescKey = jsonObject.GetString("desc_key"),
			TagText = jsonObject.GetString("event_tag"),
			LocationItemId = jsonObject.GetInt("item_map_instance_item_id", 0),
			ShieldIconItemId = jsonObject.GetInt("icon_item_id", 0),
			IsLaboratoryPromoOffer = jsonObject.GetInt("promo_laboratory", 0) != 0,
			RewardItems = new List<ItemPrice>()
		};

		object items;

		if (jsonObject.TryGetValue("items", out items))
		{
			// items is expected as a map from item id string to amount, e.g. {"13": 5} becomes
			// item 13 with amount 5; any other shape leaves RewardItems empty.
			var itemsAsDictionary = items as Dictionary<string, object>;

			if (itemsAsDictionary != null)
			{
				foreach (var item in itemsAsDictionary)
				{
					// A bad entry, such as a non-numeric key, is logged and skipped so the
					// remaining rewards still load.
					try
					{
						var price = new ItemPrice
						{
							m_ItemId = int.Parse(item.Key),
							m_Amount = Convert.ToInt32(item.Value)
						};

						offer.RewardItems.Add(price);
					}
					catch (Exception ex)
					{
						Debug.LogException(ex);
					}
				}
			}
		}

		// Assigned even when the JSON has no list, so callers can iterate without a null check.
		offer.ExtraProducts = new List<NewOfferExtraProductData>();
		List<object> productsList = jsonObject.GetList("price_bank_service_list", null);
		
		if (productsList != null)
		{
			foreach (object item in productsList)
			{
				Dictionary<string, object> product = item as Dictionary<string, object>;
				NewOfferExtraProductData extraProduct;

				// Entries that are not dictionaries, or that fail to parse, are dropped; TryParse
				// logs the failure.
				if (product != null && NewOfferExtraProductData.TryParse(product, out extraProduct))
				{
					offer.ExtraProducts.Add(extraProduct);
				}
			}
		}

		return offer;
	}

	public void Close()
	{
		if (OnOfferClose != null)
		{
			OnOfferClose();
		}
	}
}
