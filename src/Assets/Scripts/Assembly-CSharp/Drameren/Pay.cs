/*
 * Represents a bundle of value (two currencies, experience, item amounts and per-city reputation)
 * and provides arithmetic over it: scaling, merging, clamped subtraction and copying. Each of
 * these builds a new Pay with fresh lists. Store and Restore map a Pay to and from a string-keyed
 * dictionary, and write items and reputations through their own Store and Restore methods.
 * GetFirstItemPrice resolves item ids through the shared ItemManager to find an entry of a given
 * item class.
 */
using System.Collections.Generic;
using System.Linq;
using Utility;
using UnityEngine;

namespace Drameren
{
	/// <summary>
	/// Copying a Pay copies only the two collection references, so the copies share item and
	/// reputation objects until Clone or an arithmetic method builds new ones.
	/// </summary>
	public struct Pay
	{
		/// <summary>
		/// Stored under the key "silver"; m_RealMoney uses "gold" and m_Experience uses "exp" in
		/// Store and Restore.
		/// </summary>
		public int m_GameMoney;

		public int m_RealMoney;

		public IEnumerable<global::ItemPrice> m_Items;

		public int m_Experience;

		public IEnumerable<CityReputation> m_CityReputations;

		public bool IsEmpty()
		{
			// City reputations are not checked, so a Pay carrying only reputation counts as empty;
			// items with zero or negative amounts are ignored, and null items count as none.
			return this.m_GameMoney <= 0 && this.m_RealMoney <= 0 && this.m_Experience <= 0 && (this.m_Items == null || !this.m_Items.Any((ItemPrice arg) => arg.m_Amount > 0));
		}

		public static Pay Multiply(Pay p, float multiplyerReward, float multipyerReputation = 1f)
		{
			Pay result = default(Pay);
			// Each value is rounded up after scaling, so 10 with a multiplier of 1.25 gives 12.5
			// and becomes 13. Items use the reward multiplier; reputations use their own, which
			// defaults to 1 and leaves them unchanged.
			result.m_GameMoney = Mathf.CeilToInt((float)p.m_GameMoney * multiplyerReward);
			result.m_RealMoney = Mathf.CeilToInt((float)p.m_RealMoney * multiplyerReward);
			result.m_Experience = Mathf.CeilToInt((float)p.m_Experience * multiplyerReward);
			if (p.m_Items != null)
			{
				List<ItemPrice> list = new List<ItemPrice>();
				foreach (ItemPrice itemPrice in p.m_Items)
				{
					list.Add(new ItemPrice(itemPrice.m_ItemId, Mathf.CeilToInt((float)itemPrice.m_Amount * multiplyerReward)));
				}
				result.m_Items = list;
			}
			else
			{
				result.m_Items = null;
			}
			// A null reputation list stays null in the result rather than becoming empty.
			if (p.m_CityReputations != null)
			{
				List<CityReputation> list2 = new List<CityReputation>();
				foreach (CityReputation cityReputation in p.m_CityReputations)
				{
					list2.Add(new CityReputation(cityReputation.CityItemId, cityReputation.ResourceId, Mathf.CeilToInt((float)cityReputation.Amount * multipyerReputation)));
				}
				result.m_CityReputations = list2.ToArray();
			}
			return result;
		}

		public static Pay Add(Pay p1, Pay p2)
		{
			Pay result = default(Pay);
			result.m_GameMoney = p1.m_GameMoney + p2.m_GameMoney;
			result.m_RealMoney = p1.m_RealMoney + p2.m_RealMoney;
			result.m_Experience = p1.m_Experience + p2.m_Experience;
			// Items are merged by item id, so A:2 in p1 and A:3 in p2 give one new entry A:5. Only
			// the copies held in this list are summed into, so the inputs' objects are never
			// changed, and the result always holds a list, empty when neither input has items.
			List<ItemPrice> list = new List<ItemPrice>();
			if (p1.m_Items != null)
			{
				foreach (global::ItemPrice itemPrice in p1.m_Items)
				{
					ItemPrice itemPrice2 = itemPrice;
					ItemPrice itemPrice3 = list.FirstOrDefault((ItemPrice arg) => arg.m_ItemId == itemPrice2.m_ItemId);
					if (itemPrice3 != null)
					{
						itemPrice3.m_Amount += itemPrice2.m_Amount;
					}
					else
					{
						list.Add(new ItemPrice(itemPrice2.m_ItemId, itemPrice2.m_Amount));
					}
				}
			}
			if (p2.m_Items != null)
			{
				foreach (global::ItemPrice itemPrice4 in p2.m_Items)
				{
					ItemPrice itemPrice5 = itemPrice4;
					ItemPrice itemPrice6 = list.FirstOrDefault((ItemPrice arg) => arg.m_ItemId == itemPrice5.m_ItemId);
					if (itemPrice6 != null)
					{
						itemPrice6.m_Amount += itemPrice5.m_Amount;
					}
					else
					{
						list.Add(new ItemPrice(itemPrice5.m_ItemId, itemPrice5.m_Amount));
					}
				}
			}
			result.m_Items = list;
			// Reputations merge on CityItemId alone; when two entries share a city, the ResourceId
			// of the first one seen is kept and the amounts are summed.
			List<CityReputation> list2 = new List<CityReputation>();
			if (p1.m_CityReputations != null)
			{
				foreach (CityReputation cityReputation in p1.m_CityReputations)
				{
					CityReputation cityReputone = cityReputation;
					CityReputation cityReputation2 = list2.FirstOrDefault((CityReputation arg) => arg.CityItemId == cityReputone.CityItemId);
					if (cityReputation2 != null)
					{
						cityReputation2.Amount += cityReputone.Amount;
					}
					else
					{
						list2.Add(new CityReputation(cityReputone.CityItemId, cityReputone.ResourceId, cityReputone.Amount));
					}
				}
			}
			if (p2.m_CityReputations != null)
			{
				foreach (CityReputation cityReputation3 in p2.m_CityReputations)
				{
					CityReputation cityReptwo = cityReputation3;
					CityReputation cityReputation4 = list2.FirstOrDefault((CityReputation arg) => arg.CityItemId == cityReptwo.CityItemId);
					if (cityReputation4 != null)
					{
						cityReputation4.Amount += cityReptwo.Amount;
					}
					else
					{
						list2.Add(new CityReputation(cityReptwo.CityItemId, cityReptwo.ResourceId, cityReptwo.Amount));
					}
				}
			}
			result.m_CityReputations = list2.ToArray();
			return result;
		}

		public static Pay Substract(Pay p1, Pay p2)
		{
			Pay result = default(Pay);
			// Currencies and experience are clamped at zero, so 5 minus 8 gives 0, not -3.
			result.m_GameMoney = Mathf.Max(0, p1.m_GameMoney - p2.m_GameMoney);
			result.m_RealMoney = Mathf.Max(0, p1.m_RealMoney - p2.m_RealMoney);
			result.m_Experience = Mathf.Max(0, p1.m_Experience - p2.m_Experience);
			List<ItemPrice> list = new List<ItemPrice>();
			if (p1.m_Items != null)
			{
				if (p2.m_Items != null && p2.m_Items.Any<ItemPrice>())
				{
					foreach (global::ItemPrice itemPrice in p1.m_Items)
					{
						ItemPrice item1 = itemPrice;
						if (item1.m_Amount > 0)
						{
							// Only p1 items with a positive amount survive, and p2 items with no
							// p1 match are ignored. Only the first p2 entry with the same id is
							// subtracted: p1 A:5 minus p2 A:3 leaves A:2, while minus A:7 clamps
							// to 0 and the entry is dropped.
							ItemPrice itemPrice2 = p2.m_Items.FirstOrDefault((ItemPrice arg) => arg.m_ItemId == item1.m_ItemId);
							if (itemPrice2 != null && itemPrice2.m_Amount > 0)
							{
								int num = Mathf.Max(0, item1.m_Amount - itemPrice2.m_Amount);
								if (num > 0)
								{
									list.Add(new ItemPrice(item1.m_ItemId, num));
								}
							}
							else if (item1.m_Amount > 0)
							{
								list.Add(new ItemPrice(item1.m_ItemId, item1.m_Amount));
							}
						}
					}
				}
				else
				{
					foreach (global::ItemPrice itemPrice3 in p1.m_Items)
					{
						ItemPrice itemPrice4 = itemPrice3;
						if (itemPrice4.m_Amount > 0)
						{
							list.Add(new ItemPrice(itemPrice4.m_ItemId, itemPrice4.m_Amount));
						}
					}
				}
			}
			// The result's city reputations stay null; only items are carried over.
			result.m_Items = list;
			return result;
		}

		public Pay Clone()
		{
			Pay result = default(Pay);
			result.m_GameMoney = this.m_GameMoney;
			result.m_RealMoney = this.m_RealMoney;
			result.m_Experience = this.m_Experience;
			if (this.m_Items != null)
			{
				List<ItemPrice> list = new List<ItemPrice>();
				foreach (ItemPrice itemPrice in this.m_Items)
				{
					// Entries with zero or negative amounts are dropped from the copy, and each
					// kept entry is duplicated through its own Clone, so edits to the copy do not
					// reach this Pay.
					if (itemPrice.m_Amount > 0)
					{
						list.Add(itemPrice.Clone());
					}
				}
				result.m_Items = list;
			}
			else
			{
				result.m_Items = null;
			}
			if (this.m_CityReputations != null)
			{
				List<CityReputation> list2 = new List<CityReputation>();
				foreach (CityReputation cityReputation in this.m_CityReputations)
				{
					list2.Add(new CityReputation(cityReputation.CityItemId, cityReputation.ResourceId, cityReputation.Amount));
				}
				result.m_CityReputations = list2.ToArray();
			}
			return result;
		}

		public static Pay Empty
		{
			get
			{
				Pay result = default(Pay);
				result.m_GameMoney = 0;
				result.m_RealMoney = 0;
				result.m_Experience = 0;
				// Items are an empty array rather than null, while reputations stay null.
				result.m_Items = new ItemPrice[0];
				return result;
			}
		}

		public Dictionary<string, object> Store()
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["silver"] = this.m_GameMoney;
			dictionary["gold"] = this.m_RealMoney;
			dictionary["exp"] = this.m_Experience;
			// The "items" and "city_reputations" keys are written only when there is at least one
			// entry, and null entries are skipped.
			if (this.m_Items != null && this.m_Items.Any<ItemPrice>())
			{
				List<Dictionary<string, object>> list = new List<Dictionary<string, object>>();
				foreach (ItemPrice itemPrice in from arg in this.m_Items
				where arg != null
				select arg)
				{
					Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
					itemPrice.Store(dictionary2);
					list.Add(dictionary2);
				}
				dictionary["items"] = list;
			}
			if (this.m_CityReputations != null && this.m_CityReputations.Any<CityReputation>())
			{
				List<Dictionary<string, object>> list2 = new List<Dictionary<string, object>>();
				foreach (CityReputation cityReputation in from arg in this.m_CityReputations
				where arg != null
				select arg)
				{
					Dictionary<string, object> dictionary3 = new Dictionary<string, object>();
					cityReputation.Store(dictionary3);
					list2.Add(dictionary3);
				}
				dictionary["city_reputations"] = list2;
			}
			return dictionary;
		}

		/// <summary>
		/// Mutates this struct, so it must be called on a variable; calling it on a copy returned
		/// by a property or method discards the loaded values.
		/// </summary>
		public bool Restore(Dictionary<string, object> gameData)
		{
			// Missing keys read as 0 through the GetInt default.
			this.m_GameMoney = gameData.GetInt("silver", 0);
			this.m_RealMoney = gameData.GetInt("gold", 0);
			this.m_Experience = gameData.GetInt("exp", 0);
			List<ItemPrice> list = new List<ItemPrice>();
			foreach (object obj in gameData.GetList("items"))
			{
				// Entries that are not dictionaries, or whose own Restore returns false, are
				// skipped rather than failing the whole load.
				Dictionary<string, object> dictionary = obj as Dictionary<string, object>;
				if (dictionary != null)
				{
					ItemPrice itemPrice = new global::ItemPrice();
					if (itemPrice.Restore(dictionary))
					{
						list.Add(itemPrice);
					}
				}
			}
			this.m_Items = list.ToArray();
			List<CityReputation> list2 = new List<CityReputation>();
			foreach (object obj2 in gameData.GetList("city_reputations"))
			{
				Dictionary<string, object> dictionary2 = obj2 as Dictionary<string, object>;
				if (dictionary2 != null)
				{
					CityReputation cityReputation = new CityReputation();
					if (cityReputation.Restore(dictionary2))
					{
						list2.Add(cityReputation);
					}
				}
			}
			this.m_CityReputations = list2.ToArray();
			// Returns true however many entries were skipped.
			return true;
		}

		public ItemPrice GetFirstItemPrice<T>() where T : BaseItem
		{
			if (this.m_Items != null)
			{
				// Item ids are resolved through the ItemManager held by PrefabData. The first
				// entry with a positive amount whose item is of type T is returned as a clone, so
				// the caller can change it without touching this Pay; null is returned when none
				// matches.
				ItemManager instance = PrefabData<ItemManager>.Instance;
				foreach (ItemPrice itemPrice in this.m_Items)
				{
					if (itemPrice.m_Amount > 0 && instance.GetItem(itemPrice.m_ItemId) is T)
					{
						return itemPrice.Clone();
					}
				}
			}
			return null;
		}

		public override string ToString()
		{
			string text = string.Empty;
			if (this.m_Items != null)
			{
				foreach (ItemPrice itemPrice in this.m_Items)
				{
					// Item strings are joined with no separator, and city reputations are not
					// included.
					text += itemPrice.ToString();
				}
			}
			return string.Format("[Pay: m_GameMoney={0} m_RealMoney={1} m_Experience={2} m_Items={3}]", new object[]
			{
				this.m_GameMoney,
				this.m_RealMoney,
				this.m_Experience,
				text
			});
		}
	}
}
