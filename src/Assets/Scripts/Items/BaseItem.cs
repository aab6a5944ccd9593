/*
 * Serializable definition data shared by every item kind: prices, delivery costs, inventory and
 * shop flags, time, quest and location availability, and unlock requirements held in
 * m_LockParametersEx. Subclasses specialize it through the virtual Type, Shared,
 * InventoryAmountClamp and GetFastDeliveryPrice. The availability and unlock checks read live game
 * state from singleton managers for quests, locations, inventory, transport, cities, research and
 * the player profile. Unlock checks report the first unmet requirement through an optional out
 * GameError, and CompareTo orders items by sort index, then id.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class BaseItem : System.IComparable<BaseItem>
{
	/// <summary>
	/// Kind tag returned by Type; Unknown is 0 and is what Type returns unless a subclass overrides
	/// it.
	/// </summary>
	public enum ItemType
	{
		Unknown = 0,
		BuildingZone,
		City,
		Contract,
		Mine,
		Quarter,
		Resource,
		Thing,
		Transport,
		Wagon,
		Crate,
		Area,
        Bridge,
        MapEvent,
        Administrator,
        MapBuilding,
        MapQuarter
	}

	public string m_itemNameKey;
	public string m_itemDev2DevKey;
	public int m_instanceId;
	public int m_sortIndex;
	public int m_itemId;
    public int m_SocNetId;
	public string m_itemDescriptionKey;
	public int m_kindId;
	public int m_itemLevel;
	public int m_priceGame;
	public int m_priceReal;
	public int m_reqFriend;
	public string m_imageName;
	public int m_needExport;
	public int m_deliveryTime;
    public int m_fastDeliveryPriceGame;
    public int m_fastDeliveryPriceReal;
	public int m_upgradeItemId;
	public int m_weight;
	public bool m_InventoryHide;
	public bool m_ShopHide;
    /// <summary>
    /// Upper bound on inventory amount; unbounded here, and overridden by subclasses such as
    /// CrateItem.
    /// </summary>
    public virtual int InventoryAmountClamp { get { return int.MaxValue; } }
    public int m_InventoryAmountLimit;
    
    /// <summary>
    /// Unlock requirements; when null, every CheckUnlock method passes and PlayerLevel reads 0.
    /// </summary>
    public ItemLockParameterContainer m_LockParametersEx;
    #region New Shop Properties
    public ItemPrice[] m_priceItems = new ItemPrice[]{};
    public ItemInventoryCategory m_InventoryCategory;
    public ItemInventoryBack m_InventoryBack;
    public int m_MinishopItemId;
    public bool m_AccelerateAlwaysByMoney;
    public int m_PurchaseCooldownInSeconds;
    #endregion

    /// <summary>
    /// Quest ids of which at least one must be active for IsAvailable to pass; null or empty means
    /// no quest condition.
    /// </summary>
    public int[] m_AvailabilityQuests;
	/// <summary>
	/// Unix time in seconds after which the item is unavailable; 0 or negative disables this bound.
	/// </summary>
	public int m_AvailabilityEndTimestamp;
	/// <summary>
	/// Unix time in seconds before which the item is unavailable; 0 or negative disables this
	/// bound.
	/// </summary>
	public int m_AvailabilityBeginTimestamp;
    /// <summary>
    /// Per-location caps; IsAvailable passes this condition if any listed location is usable and
    /// still under its cap for this item.
    /// </summary>
    public AvailabilityLocationLimitParameters[] m_AvailabilityLocationLimit;

    public ItemPrice[] m_StorageContent;
    public int[] m_FixedStorageItemids;

    /// <summary>
    /// Required user level taken from the lock parameters, or 0 when there are none.
    /// </summary>
    public int PlayerLevel { get { return (m_LockParametersEx != null ? m_LockParametersEx.m_UserLevel : 0); } }
    
    /// <summary>
    /// Bundles game money, real money and item costs into one Pay value.
    /// </summary>
    public Drameren.Pay GetPrice()
    {
        Drameren.Pay ret = new Drameren.Pay();
		ret.m_GameMoney = m_priceGame;
		ret.m_RealMoney = m_priceReal;
        ret.m_Items = m_priceItems;
        return ret;
	}

    /// <summary>
    /// Fast delivery costs only money here; the item list is set empty, though subclasses may
    /// override this.
    /// </summary>
    public virtual Drameren.Pay GetFastDeliveryPrice()
    {
        Drameren.Pay ret = new Drameren.Pay();
        ret.m_GameMoney = m_fastDeliveryPriceGame;
        ret.m_RealMoney = m_fastDeliveryPriceReal;
        ret.m_Items = new ItemPrice[] { };
        return ret;
    }

    /// <summary>
    /// True as soon as any cost is set: positive game money, positive real money, or an item cost
    /// with positive id and amount. Example: both prices 0 and m_priceItems holding only {id 4,
    /// amount 0} gives false.
    /// </summary>
    public bool IsPurchasable()
    {
        if (m_priceGame > 0)
        {
            return true;
        }

        if (m_priceReal > 0)
        {
            return true;
        }

        if (m_priceItems != null)
        {
            for (int i = 0; i < m_priceItems.Length; i++)
            {
                if (m_priceItems[i].m_ItemId > 0 && m_priceItems[i].m_Amount > 0)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Applies the time window, then the quest condition, then the location caps, returning false
    /// at the first that fails; an item with no bounds, quests or caps is available. A missing
    /// QuestManager or LocationManager makes an item with those conditions unavailable.
    /// </summary>
    public bool IsAvailable()
    {
        // Comparisons are strict, so at exactly the begin or end second the item still counts as
        // available.
        if (m_AvailabilityBeginTimestamp > 0 &&
           Drameren.Tools.GetUnixTimeInSeconds() < m_AvailabilityBeginTimestamp)
        {
            return false;
        }

        if (m_AvailabilityEndTimestamp > 0 &&
            Drameren.Tools.GetUnixTimeInSeconds() > m_AvailabilityEndTimestamp)
        {
            return false;
        }

        if (m_AvailabilityQuests != null &&
            m_AvailabilityQuests.Length > 0)
        {
            QuestManager questManager = QuestManager.Instance;

            if(questManager == null)
            {
                return false;
            }

			// Only one listed quest needs to be active; the others may be in any state, and ids
			// the manager cannot find are skipped.
			bool foundActive = false;

            for(int nQuest = 0 ; nQuest < m_AvailabilityQuests.Length ; ++nQuest)
            {
                Quest quest = questManager.GetQuest(m_AvailabilityQuests[nQuest]);

                if(quest != null && quest.State == QuestState.Active)
                {
					foundActive = true;
					break;
				}
            }

            if(!foundActive)
            {
				return false;
			}
        }

		if(m_AvailabilityLocationLimit != null &&
		   m_AvailabilityLocationLimit.Length > 0)
		{
			LocationManager locationManager = LocationManager.Instance;
			if(locationManager == null)
			{
				return false;
			}

			bool foundLocation = false;

			for(int i = 0 ; i < m_AvailabilityLocationLimit.Length ; ++i)
			{
				Location loc = locationManager.FindLocation(m_AvailabilityLocationLimit[i].m_LocationItemId);
				if(loc != null)
				{
					// A location qualifies if it is not idle, or if the manager accepts it as a
					// start location.
					if(   loc.State != LocationState.Idle
					    || locationManager.CheckStartLocation(loc) == true)
					{
						int eventItemCounter = loc.EventItemsCounter.GetCounter(m_itemId);
						
						// The count of this item already recorded at the location must stay below
						// the cap; for example cap 3 with counter 3 fails, counter 2 passes.
						if(eventItemCounter < m_AvailabilityLocationLimit[i].m_CountLimit)
						{
							foundLocation = true;
							break;
						}
					}
				}
			}

			if(!foundLocation)
			{
				return false;
			}
		}

        return true;
    }
    
    /// <summary>
    /// Identifier for statistics: the dev key followed by the id in parentheses, e.g. key coal and
    /// id 12 gives coal(12); without a key it is just (12).
    /// </summary>
    public string StatisticsName
	{
		get 
        {
			return string.IsNullOrEmpty(m_itemDev2DevKey) ? "(" + m_itemId.ToString() + ")" : m_itemDev2DevKey + "(" + m_itemId.ToString() + ")"; 
		}
	}

	public virtual ItemType Type { get { return ItemType.Unknown; } }
	public virtual bool Shared { get { return false; } }

    public bool m_cantBuy = true;
    public bool m_UseInternalStorage = true;

    /// <summary>
    /// Runs every requirement check in a fixed order and stops at the first failure, so error holds
    /// only that first unmet requirement.
    /// </summary>
    public bool CheckUnlock(OptionalOut<GameError> error = null)
    {
        return CheckUnlockUserLevel(error) && CheckUnlockClosedQuests(error) && CheckUnlockItems(error) && CheckUnlockTransport(error) && CheckUnlockLocation(error) && CheckUnlockCityLevel(error) && CheckUnlockResearches(error) && CheckUnlockQuartalInCity(error);
    }
    /// <summary>
    /// Passes when the required quarter, or a quarter upgraded from it, is working or upgrading in
    /// an available city, limited to the city m_BuiltQuarterCityId when that id is positive.
    /// </summary>
    public bool CheckUnlockQuartalInCity(OptionalOut<GameError> error = null)
    {
        if(m_LockParametersEx == null || m_LockParametersEx.ContainsQuarter == false)
        {
            return true;
        }
        List<CityScreenLogic> cityLogics = new List<CityScreenLogic>();
        if(m_LockParametersEx.m_BuiltQuarterCityId>0)
        {
            cityLogics = CityScreenManager.Instance.m_cities.Where(x => x.CityLogic.IsAvailable && x.CityItemId == m_LockParametersEx.m_BuiltQuarterCityId).ToList();
        }
        else
        {
            cityLogics = CityScreenManager.Instance.m_cities.Where(x => x.CityLogic.IsAvailable).ToList();
        }
        // Ids already examined, shared across all cities so each quarter or upgrade predecessor is
        // tested only once.
        List<int> checkedQuartersId = new List<int>();
        foreach (var cityLogic in cityLogics)
        {
            foreach (var quarter in cityLogic.Quarters.Where(x => (x.State == QuarterState.Working || x.State == QuarterState.Upgrading) && !checkedQuartersId.Contains(x.m_item.m_itemId)))
            {
                checkedQuartersId.Add(quarter.m_item.m_itemId);
                if (quarter.m_item.m_itemId == m_LockParametersEx.m_BuiltQuarterId)
                {
                    return true;
                }
                // Walks the earlier steps of this quarter's upgrade chain, so a built higher level
                // also satisfies a requirement for a lower one.
                var upgradeSequenceUnchecked = PrefabData<ItemManager>.Instance.GetUpgradeSequencePrevious(quarter.m_item);
                foreach (var item in upgradeSequenceUnchecked.Where(x => !checkedQuartersId.Contains(x.m_itemId)))
                {
                    checkedQuartersId.Add(item.m_itemId);
                    if (item.m_itemId == m_LockParametersEx.m_BuiltQuarterId)
                    {
                        return true;
                    }
                }
            }
        }
        
        if (error != null)
        {
            error.Value = new RequireBuidQuarterInCityError(this);
        }
        return false;
    }

    /// <summary>
    /// Passes only if the current GameManager.LocationItemId is one of the listed locations.
    /// </summary>
    public bool CheckUnlockLocation(OptionalOut<GameError> error = null)
    {
        if (m_LockParametersEx != null && m_LockParametersEx.ContainsLocations)
        {
            for (int i = 0; i < m_LockParametersEx.m_Locations.Length; ++i )
            {
                if (m_LockParametersEx.m_Locations[i] == GameManager.LocationItemId)
                {
                    return true;
                }
            }
			
            if (error != null)
            {
                error.Value = new RequireActiveLocationError(this);
            }
			
            return false;
        }
        return true;
    }

    public bool CheckUnlockUserLevel(OptionalOut<GameError> error = null)
    {
        if (m_LockParametersEx != null && m_LockParametersEx.ContainsUserLevel)
        {
            // The player must reach at least the required level; an equal level passes.
            if (PlayerProfileManager.Instance.PlayerLevel < m_LockParametersEx.m_UserLevel)
            {
                if (error != null)
                {
                    error.Value = new RequireUserLevelError(this, m_LockParametersEx.m_UserLevel);
                }
                return false;
            }
        }
        return true;
    }

    public bool CheckUnlockClosedQuests(OptionalOut<GameError> error = null)
    {
        if(m_LockParametersEx != null && m_LockParametersEx.ContainsClosedQuests)
        {
			QuestManager questManager = QuestManager.Instance;
			
			for(int index = 0; index < m_LockParametersEx.m_ClosedQuests.Length; index++)
            {
				Quest quest = questManager.GetQuest(m_LockParametersEx.m_ClosedQuests[index]);
				
				// Quests the manager cannot find are ignored; only a found quest that is not
				// closed fails the check.
				if(quest != null && quest.State != QuestState.Closed)
                {
					if(error != null)
                    {
						error.Value = new RequireClosedQuestError(this, m_LockParametersEx.m_ClosedQuests[index]);
					}
					
					return false;
				}
			}
		}
        return true;
    }

    public bool CheckUnlockItems(OptionalOut<GameError> error = null)
    {
        if(m_LockParametersEx != null && m_LockParametersEx.ContainsItems)
        {
            for(int index = 0; index < m_LockParametersEx.m_Items.Length; index++)
            {
                // Each requirement is met either by enough of the item in inventory or by owning
                // enough engines with that item id; the error names the first requirement neither
                // meets. Example: requirement {id 7, value 2} with 1 in inventory but two engines
                // of item 7 passes.
                if(!CheckUnlockItemInInventory(m_LockParametersEx.m_Items[index].m_Id, m_LockParametersEx.m_Items[index].m_Value) && !CheckUnlockEngine(m_LockParametersEx.m_Items[index].m_Id, m_LockParametersEx.m_Items[index].m_Value))
                {
                    if(error != null)
                    {
                        error.Value = new RequireItemsError(this, m_LockParametersEx.m_Items[index].m_Id, m_LockParametersEx.m_Items[index].m_Value);
                    }

                    return false;
                }
            }
        }
        return true;
    }

    bool CheckUnlockItemInInventory(int itemId, int amount)
    {
        InventoryManager inventoryManager = InventoryManager.Instance;

        InventorySlot itemSlot = inventoryManager.GetSlot(itemId);

        // A missing slot fails; otherwise the slot amount must be at least the requested amount.
        return itemSlot != null && !(itemSlot.Amount < amount);
    }

    bool CheckUnlockEngine(int itemId, int amount)
    {
        TransportManager transportManager = TransportManager.Instance;
        // Counts engines whose item id matches; a requested amount of 0 or less always passes.
        return transportManager.Engines.Count(e => e.ItemData.m_itemId == itemId) >= amount;
    }

    public bool CheckUnlockTransport(OptionalOut<GameError> error = null)
    {
        if(m_LockParametersEx != null && m_LockParametersEx.ContainsTransport)
        {
            for (int i = 0; i < m_LockParametersEx.m_Transport.Length; ++i )
            {
                // Here the requirement id is compared with the engine's Type cast to int, not with
                // its item id, and the count must reach m_Value.
                int engineCount = TransportManager.Instance.Engines.Count(arg => (int)arg.Type == m_LockParametersEx.m_Transport[i].m_Id);
                if (engineCount < m_LockParametersEx.m_Transport[i].m_Value)
                {
                    if(error != null)
                    {
                        error.Value = new RequireEnginesError(this, m_LockParametersEx.m_Transport[i].m_Id, m_LockParametersEx.m_Transport[i].m_Value);
                    }
                    return false;
                }
            }
        }
        return true;
    }

    public bool CheckUnlockCityLevel(OptionalOut<GameError> error = null)
    {
        if(m_LockParametersEx != null && m_LockParametersEx.ContainsCityLevel)
        {
            CityScreenManager cityScreenManager = CityScreenManager.Instance;

            for(int index = 0; index < m_LockParametersEx.m_CityLevel.Length; index++)
            {
                CityScreenLogic city = cityScreenManager.GetCity(m_LockParametersEx.m_CityLevel[index].m_Id);

                // m_level is compared after adding 1, so m_level 2 meets a requirement of 3 but
                // not 4; a city that GetCity cannot find does not block.
                if(city != null && city.m_level + 1 < m_LockParametersEx.m_CityLevel[index].m_Value)
                {
                    if(error != null)
                    {
                        error.Value = new RequireCityLevelError(this, m_LockParametersEx.m_CityLevel[index].m_Id, m_LockParametersEx.m_CityLevel[index].m_Value);
                    }

                    return false;
                }
            }
        }

        return true;
    }

    public bool CheckUnlockResearches(OptionalOut<GameError> error = null)
    {
        if(m_LockParametersEx != null && m_LockParametersEx.m_Researches.Length > 0)
        {
            ResearchManager rm = ResearchManager.Instance;

            for(int i = 0, iend = m_LockParametersEx.m_Researches.Length; i < iend; ++i)
            {
                Research research = rm.FindResearch(m_LockParametersEx.m_Researches[i]);
                // Research ids the manager cannot find are ignored; a found research that is not
                // Researched blocks.
                if(research != null  &&  research.State != ResearchState.Researched)
                {
                    if(error != null)
                    {
                        error.Value = new RequireResearchError(this, m_LockParametersEx.m_Researches[i]);
                    }

                    return false;
                }
            }
        }

        return true;
    }

    public override string ToString() {
        return string.Format("[BaseItem: Type={0}, ItemId={1}]", 
                             Type, m_itemId);
    }

    /// <summary>
    /// Converts real money to game money, applies the sell factor to both parts, and floors the sum
    /// into a Pay holding only game money. Example: game 1000, real 10, sell factor 0.5, rate 100
    /// gives floor(500 + 500) = 1000.
    /// </summary>
    public Drameren.Pay GetSellPrice()
    {
        float sellFactor = GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.TransportSellFactor);
        float realPriceFactor = GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.RealToGameMoneyRate);
        int sellPriceGame = Mathf.FloorToInt(m_priceGame * sellFactor + m_priceReal * realPriceFactor * sellFactor);
        return new Drameren.Pay { m_GameMoney = sellPriceGame };
    }

    /// <summary>
    /// A null other sorts before this item; otherwise the lower sort index comes first, ties go to
    /// the lower item id, and 0 results only when both match.
    /// </summary>
    public int CompareTo(BaseItem other)
    {
        if (other == null)
        {
            return 1;
        }

        if (m_sortIndex != other.m_sortIndex)
        {
            return m_sortIndex > other.m_sortIndex ? 1 : -1;
        }

        if (m_itemId != other.m_itemId)
        {
            return m_itemId > other.m_itemId ? 1 : -1;
        }

        return 0;
    }

    /// <summary>
    /// IsAvailable with error reporting; the error is the generic ItemNotAvailable code and does
    /// not say which condition failed.
    /// </summary>
    public bool CheckAvailability(OptionalOut<GameError> error = null)
    {
        if(!IsAvailable())
        {
            if(error != null)
            {
                error.Value = new GameError(GameErrorCode.ItemNotAvailable);
            }

            return false;
        }

        return true;
    }
}
