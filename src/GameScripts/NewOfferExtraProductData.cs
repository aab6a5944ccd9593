/*
 * An alternative in-app product attached to an offer: its store product id, bank service id and
 * reward items. Parse reads the required fields and throws on anything missing or mistyped.
 * TryParse wraps Parse, so one bad entry is logged and reported as false instead of aborting the
 * caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewOfferExtraProductData
{
	public string InAppPriceProductId { get; set; }

	public int BankServiceId { get; set; }

	public List<ItemPrice> Rewards { get; set; }

	public static bool TryParse(Dictionary<string, object> jsonObject, out NewOfferExtraProductData result)
	{
		try
		{
			result = Parse(jsonObject);
			return true;
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
		}

		result = null;
		return false;
	}

	public static NewOfferExtraProductData Parse(Dictionary<string, object> jsonObject)
	{
		var result = new NewOfferExtraProductData();
		result.InAppPriceProductId = Convert.ToString(jsonObject["service_market_name"]);
		result.BankServiceId = Convert.ToInt32(jsonObject["service_id"]);
		// Direct cast: a missing key or a non-dictionary value throws, and TryParse turns that
		// into a false result.
		Dictionary<string, object> items = (Dictionary<string, object>) jsonObject["items"];
		result.Rewards = new List<ItemPrice>(items.Count);

		foreach (KeyValuePair<string, object> item in items)
		{
			ItemPrice rewardItem = new ItemPrice();
			// One non-numeric key rejects the whole product, not just that reward.
			rewardItem.m_ItemId = Convert.ToInt32(item.Key);
			rewardItem.m_Amount = Convert.ToInt32(item.Value);
			result.Rewards.Add(rewardItem);
		}

		return result;
	}

	public override string ToString()
	{
		return string.Format("[NewOfferExtraProductData: InAppPriceProductId={0}, BankServiceId={1}, Rewards={2}]", InAppPriceProductId, BankServiceId, Rewards);
	}
}
