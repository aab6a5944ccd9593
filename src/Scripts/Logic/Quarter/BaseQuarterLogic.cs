/*
 * Tracks one city quarter through waiting, building, working and upgrading states, driven by Tick
 * calls that advance elapsed and remaining time and finish a phase once the item's delivery time
 * is reached. Every state change goes through the State setter, which raises OnStateChanged. Each
 * start or finish also resets the timers and raises progress or finish events. Paid actions
 * (starting an upgrade, instant finish via SpeedUpBuilding or Rapid) withdraw a Pay price and
 * report it to statistics, then call the same finish methods the timer uses with rapid set to
 * true, which suppresses the push message. Store and Restore round-trip the state, current item,
 * timers and linked route ids through a string-keyed dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using Drameren;

/// <summary>
/// Sorting goes through CompareTo, which orders quarters by their current QuarterItem. The
/// IRapidObject members further down expose the instant-finish price and labels.
/// </summary>
public class BaseQuarterLogic : IComparable<BaseQuarterLogic>, IRapidObject, IStorable
{
    /// <summary>
    /// Raised by the State setter with the old and new state, even when both are equal, since the
    /// setter does no equality check.
    /// </summary>
    public event Action<BaseQuarterLogic, QuarterState, QuarterState> OnStateChanged;
    /// <summary>
    /// Carries the remaining seconds; Tick sends it on every call while building or upgrading.
    /// </summary>
    public event System.Action<float> OnUpdateTime;
    public event System.Action OnCloseRapidWindow;
    public event System.Action<BaseQuarterLogic> OnFinishBuilding;
    public event System.Action OnUpdateBuildingProgress;
    public event System.Action OnStartUpgrading;
    public event System.Action<BaseQuarterLogic> OnFinishUpgrading;
    public event System.Action OnUpdateUpgradingProgress;

    public QuarterProfile Profile { get; private set; }

    /// <summary>
    /// These virtual defaults are overridden by subclasses; BonusQuarterLogic, for example, makes
    /// Destroyable depend on state.
    /// </summary>
    public virtual int ResourceId => 0;

    public virtual int ResourceTextureId => ResourceId;

    public virtual bool NeedRoad => false;

    public virtual bool Destroyable => false;

    public virtual Contract ActiveContract => null;

    public virtual bool InstantFinishContractEnabled => true;

    public virtual bool ContractTimerDisplayEnabled => true;

    public QuarterState State
    {
        get
        {
            return m_state;
        }
        private set
        {
            // Captures the previous state so listeners can tell which transition happened.
            var old = m_state;
            m_state = value;
            if (OnStateChanged != null)
            {
                OnStateChanged(this, old, m_state);
            }
        }
    }
    private QuarterItem _item;
    private QuarterItem _itemNextUpgrade;
    private List<RouteLogic> m_LinkedRoutes = new List<RouteLogic>();   // Пути, приходящие и уходящие из квартала
    /// <summary>
    /// _elapsedTime counts up from zero and decides when a phase finishes, while m_remainTime
    /// counts down from the delivery time and feeds OnUpdateTime, Timer and the rapid price.
    /// </summary>
    private float _elapsedTime = 0F;
    private float m_remainTime;

    private QuarterState m_currentState;
    private QuarterState m_state;

    public CityScreenLogic CityScreenLogic
    {
        get;
        private set;
    }

    /// <summary>
    /// A profile with building zone item id 0 starts Working at once; any other id waits for its
    /// zone to be built. No handlers can be attached yet, so this first State change notifies
    /// nobody.
    /// </summary>
    public BaseQuarterLogic(CityScreenLogic cityScreelLogic, QuarterProfile profile)
    {
        Profile = profile;
        CityScreenLogic = cityScreelLogic;
        if (Profile.m_BuildingZoneItemId == 0)
        {
            State = QuarterState.Working;
        }
        else
        {
            State = QuarterState.WaitForBuilding;
        }
    }

    public int ID => Profile.m_Id;

    public int m_id => Profile.m_Id;

    /// <summary>
    /// Reads and writes the profile object directly, so a change is visible to anything else
    /// holding the same profile.
    /// </summary>
    public int m_zoneBuildingId
    {
        get
        {
            return Profile.m_BuildingZoneItemId;
        }
        set
        {
            Profile.m_BuildingZoneItemId = value;
        }
    }

    public Vector3 m_position
    {
        get
        {
            return Profile.m_Position;
        }
        set
        {
            Profile.m_Position = value;
        }
    }

    public float m_elapsedTime => _elapsedTime;

    /// <summary>
    /// Lazily resolves the item from the profile's item id and caches it. FinishUpgrading, Destroy
    /// and Restore replace this cache directly without touching Profile.m_QuarterItemId.
    /// </summary>
    public QuarterItem m_item
    {
        get
        {
            if (_item == null)
            {
                _item = PrefabData<ItemManager>.Instance.GetItem(Profile.m_QuarterItemId) as QuarterItem;
            }
            return _item;
        }
    }
    /// <summary>
    /// Returns null when there is no upgrade; otherwise caches the looked-up item, so every place
    /// that changes _item must also clear this cache, as FinishUpgrading, Destroy and Restore do.
    /// </summary>
    public QuarterItem m_itemNextUpgrade
    {
        get
        {
            if (!HasUpgrade)
            {
                return null;
            }
            if (_itemNextUpgrade == null)
            {
                _itemNextUpgrade = PrefabData<ItemManager>.Instance.GetItem(m_item.m_upgradeItemId) as QuarterItem;
            }
            return _itemNextUpgrade;
        }
    }

    /// <summary>
    /// An upgrade id of 0 marks the current item as the last in its chain.
    /// </summary>
    public bool HasUpgrade => m_item.m_upgradeItemId != 0;

    /// <summary>
    /// Each helper null-checks its event, so raising it with no subscribers does nothing.
    /// </summary>
    private void InvokeOnFinishBuilding()
    {
        if (OnFinishBuilding != null)
        {
            OnFinishBuilding(this);
        }
    }

    private void InvokeOnUpdateBuildingProgress()
    {
        if (OnUpdateBuildingProgress != null)
        {
            OnUpdateBuildingProgress();
        }
    }

    private void InvokeOnStartUpgrading()
    {
        if (OnStartUpgrading != null)
        {
            OnStartUpgrading();
        }
    }

    private void InvokeOnFinishUpgrading()
    {
        if (OnFinishUpgrading != null)
        {
            OnFinishUpgrading(this);
        }
    }

    private void InvokeOnUpdateUpgradingProgress()
    {
        if (OnUpdateUpgradingProgress != null)
        {
            OnUpdateUpgradingProgress();
        }
    }

    public virtual void OnInstanceStart()
	{
	}
    /// <summary>
    /// Requires a player profile, an existing next upgrade, a passing unlock check and an
    /// affordable price, in that order.
    /// </summary>
    public virtual bool IsCanUpgrade()
    {
        if (PlayerProfileManager.Instance == null || m_itemNextUpgrade == null)
        {
            return false;
        }
        
        if (!m_itemNextUpgrade.CheckUnlock(null))
        {
            return false;
        }
        if (!m_itemNextUpgrade.GetPrice().CanWithdraw())
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Only building or upgrading can be sped up, since RapidPrice yields a default Pay in every
    /// other state.
    /// </summary>
    public virtual bool IsCanSpeedUp()
    {
        if (State == QuarterState.Building || State == QuarterState.Upgrading)
        {
            return RapidPrice.CanWithdraw();
        }
        return false;
    }

    public virtual bool CheckSpeedUp()
    {
        if (State == QuarterState.Building || State == QuarterState.Upgrading)
        {
            return RapidPrice.CheckWithdraw("shop_purpose_rapid_contract");
        }
        return false;
    }

	/// <summary>
	/// Resets both timers; the countdown starts at the current item's delivery time, which Tick
	/// also uses as the finish threshold.
	/// </summary>
	public virtual void StartBuilding()
	{
        SoundManager.Instance.PlaySound("sfx_025");

        State = QuarterState.Building;
        _elapsedTime = 0;
        m_remainTime = m_item.m_deliveryTime;

	}

	/// <summary>
	/// Only a working quarter with an upgrade can start one. The real-money balance is sampled
	/// before and after the withdrawal so statistics get the absolute amount spent; for example 120
	/// before and 100 after reports 20.
	/// </summary>
	public virtual void StartUpgrading()
	{
		if (State == QuarterState.Working && HasUpgrade)
		{
            Pay price = m_itemNextUpgrade.GetPrice();
            int oldMoney = PlayerProfileManager.Instance.PurchasedMoneyReal;
            Tools.Withdraw(price, GameTransactionContextType.quarter, m_item.m_itemId);
            StatisticsManager.Instance.ReportQuarterBuildUpgradeStart(CityScreenLogic.m_item.m_itemId, m_itemNextUpgrade.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - oldMoney));
            ForcingStartUpgrading();
		}
	}
    /// <summary>
    /// Skips the state check and the payment; callers must ensure HasUpgrade, because the
    /// delivery-time read dereferences m_itemNextUpgrade.
    /// </summary>
    public void ForcingStartUpgrading()
    {
        State = QuarterState.Upgrading;
        _elapsedTime = 0;
        m_remainTime = m_itemNextUpgrade.m_deliveryTime;
        InvokeOnStartUpgrading();
        SoundManager.Instance.PlaySound("sfx_025");
    }

	/// <summary>
	/// rapid is true for paid instant finishes and suppresses the push message; the timer path in
	/// Tick passes false.
	/// </summary>
	public virtual void FinishBuilding(bool rapid)
	{
        State = QuarterState.Working;
        _elapsedTime = 0;
        m_remainTime = 0;
        InvokeOnFinishBuilding();
        SoundManager.Instance.PlaySound("sfx_012");
        if (!rapid)
        {
            MessageManager.Instance.EnqueueMessage(new PushMessageQuarter(this, PushMessageQuarter.PushMessageQuarterType.Building));
        }
	}

	public virtual void FinishUpgrading(bool rapid)
	{
        _elapsedTime = 0;
        m_remainTime = 0;
        // Swaps in the upgraded item before clearing the next-upgrade cache, so m_itemNextUpgrade
        // then resolves the following level. State is set afterwards, so OnStateChanged listeners
        // already see the new item.
        _item = PrefabData<ItemManager>.Instance.GetItem(m_itemNextUpgrade.m_itemId) as QuarterItem;
        _itemNextUpgrade = null;
        State = QuarterState.Working;
        InvokeOnFinishUpgrading();
        SoundManager.Instance.PlaySound("sfx_012");
        if (!rapid)
        {
            MessageManager.Instance.EnqueueMessage(new PushMessageQuarter(this, PushMessageQuarter.PushMessageQuarterType.Upgrading));
        }
	}

    public virtual void Destroy()
    {
        // Falls back to the lowest-level item from GetUpgradeSequenceFull, so a level-3 quarter in
        // a 1-2-3 chain returns to level 1 and waits to be rebuilt; timers and linked routes are
        // left as they are.
        _item = PrefabData<ItemManager>.Instance.GetUpgradeSequenceFull(m_item).OrderBy(x => x.m_itemLevel).FirstOrDefault() as QuarterItem;
        _itemNextUpgrade = null;
        State = QuarterState.WaitForBuilding;
    }

	/// <summary>
	/// Turns NeedClick back into Working; a click in any other state does nothing.
	/// </summary>
	protected virtual void Click()
	{
        if (State == QuarterState.NeedClick)
        {
            State = QuarterState.Working;
        }
	}

	/// <summary>
	/// Only a working quarter can be flagged, so building or upgrading quarters are never switched
	/// to NeedClick.
	/// </summary>
	protected virtual void RequireClick()
	{
        if (State == QuarterState.Working)
        {
            State = QuarterState.NeedClick;
        }
    }

	/// <summary>
	/// Time advances only while LogicTimeManager enables quarter timers, but the progress events
	/// and the finish check run on every call. For example, with a delivery time of 60 s, elapsed
	/// 59.5 and delta 1, elapsed becomes 60.5, which is at least 60, so FinishBuilding(false) runs
	/// in the same tick.
	/// </summary>
	public virtual void Tick(float deltaTime)
	{
		if (State == QuarterState.Building)
		{
            if (LogicTimeManager.Instance.QuarterTimerEnabled)
            {
                _elapsedTime += deltaTime;
                m_remainTime -= deltaTime;
            }
            InvokeOnUpdateBuildingProgress();
			// Tests elapsed time against the full delivery time, not m_remainTime, so the finish
			// never depends on the countdown.
			if (_elapsedTime >= m_item.m_deliveryTime)
			{
				FinishBuilding(false);
			}
            // Still runs on the tick that finished the phase, so listeners then receive the reset
            // remaining time of 0.
            if (OnUpdateTime != null)
            {
                OnUpdateTime(m_remainTime);
            }
		} else if (State == QuarterState.Upgrading)
		{
            if (LogicTimeManager.Instance.QuarterTimerEnabled)
            {
                _elapsedTime += deltaTime;
                m_remainTime -= deltaTime;
            }
            InvokeOnUpdateUpgradingProgress();
			if (_elapsedTime >= m_itemNextUpgrade.m_deliveryTime)
			{
				FinishUpgrading(false);
			}
            if (OnUpdateTime != null)
            {
                OnUpdateTime(m_remainTime);
            }
		}
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate key, so each quarter needs a fresh dictionary. The
	/// current item id is saved so an upgraded item survives a reload.
	/// </summary>
	public virtual void Store(Dictionary<string, object> gameData)
	{
        List<int> routeIds = new List<int>();
        foreach (RouteLogic route in LinkedRoutes)
        {
            routeIds.Add(route.Id);
        }

		gameData.Add("quarterId", m_id);
		gameData.Add("itemId", m_item.m_itemId);
		gameData.Add("state", (int)State);
		gameData.Add("buildElapsedTime", m_elapsedTime);
        gameData.Add("remainTime", m_remainTime);
        gameData["linked_routes"] = routeIds;
	}

	/// <summary>
	/// Rejects data saved under another quarter id. Route ids are parsed from their string form, so
	/// boxed ints and numeric strings both work; ids that fail to parse or match no route are
	/// skipped.
	/// </summary>
	public virtual bool Restore(Dictionary<string, object> gameData)
	{
        int quarterId = gameData.GetInt("quarterId");
        if (quarterId != m_id)
        {
            Debug.LogError(string.Format("Wrong data for quarterId({0}), gameData({1}", m_id, quarterId));
            return false;
        }
        State = (QuarterState)gameData.GetInt("state");
        // The current item's id is passed as the GetInt default for a missing itemId entry.
        int itemId = gameData.GetInt("itemId", m_item.m_itemId);
        _item = PrefabData<ItemManager>.Instance.GetItem(itemId) as QuarterItem;
        // Clears the next-upgrade cache so it is resolved again from the restored item.
        _itemNextUpgrade = null;
        _elapsedTime = gameData.GetFloat("buildElapsedTime");
        m_remainTime = gameData.GetFloat("remainTime");

        // Восстанавливаем сохранённые связи
        RouteManager routeManager = RouteManager.Instance;
        List<object> routeIds = gameData.GetList("linked_routes");
        foreach (object routeIdObject in routeIds)
        {
            int routeId;
            if (int.TryParse(routeIdObject.ToString(), out routeId))
            {
                RouteLogic routeLogic = routeManager.GetRoute(routeId);
                if (routeLogic != null)
                {
                    // Added without the duplicate check LinkRoute uses, and the route is asked to
                    // relink this quarter within the city logic.
                    LinkedRoutes.Add(routeLogic);
                    routeLogic.RestoreNodeLink(CityScreenLogic.CityLogic, this);
                }
            }
        }

		return true;
	}

	/// <summary>
	/// First gates on CheckSpeedUp. In each branch the price is withdrawn and reported when
	/// CheckWithdraw passes, and the matching finish runs with rapid set, so no push message is
	/// queued; the method passes itself as CheckWithdraw's callback.
	/// </summary>
	public virtual void SpeedUpBuilding()
	{
        if (!CheckSpeedUp())
        {
            return;
        }

        if (State == QuarterState.Building)
        {
            Pay fastPrice = RapidPrice;
            if (fastPrice.CheckWithdraw("shop_purpose_rapid_build", m_item.m_itemNameKey, () => { SpeedUpBuilding(); }))
            {
                int oldMoney = PlayerProfileManager.Instance.PurchasedMoneyReal;
                Tools.Withdraw(fastPrice, GameTransactionContextType.quarter, m_item.m_itemId);
                StatisticsManager.Instance.ReportQuarterBuildUpgradeAccelerate(CityScreenLogic.m_item.m_itemId, m_item.m_itemId, fastPrice, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - oldMoney));
            }
            FinishBuilding(true);
        }
        else if (State == QuarterState.Upgrading)
        {
            Pay fastPrice = RapidPrice;
            if (fastPrice.CheckWithdraw("shop_purpose_rapid_upgrade", m_item.m_itemNameKey, () => { SpeedUpBuilding(); }))
            {
                int oldMoney = PlayerProfileManager.Instance.PurchasedMoneyReal;
                Tools.Withdraw(fastPrice, GameTransactionContextType.quarter, m_item.m_itemId);
                // Statistics get the upgrade's target item id, while the withdrawal is tagged with
                // the current item's id.
                StatisticsManager.Instance.ReportQuarterBuildUpgradeAccelerate(CityScreenLogic.m_item.m_itemId, m_itemNextUpgrade.m_itemId, fastPrice, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - oldMoney));
            }
            FinishUpgrading(true);
        }

	}

    public List<RouteLogic> LinkedRoutes => m_LinkedRoutes;

    public virtual string CannotLinkRouteMessage => LocMan.GetStr("quarter_not_builded");

    public virtual string BuildQuarterLabel => LocMan.GetStr("build_quarter");

    public virtual string RapidBuildQuarterLabel => LocMan.GetStr("rapid_build_quarter");

    /// <summary>
    /// Any state except WaitForBuilding and Building allows linking. A waiting quarter offers the
    /// build guide as a fix only when its zone is missing, unbuilt or level-locked, and gets no fix
    /// in any other zone state. A building quarter offers the rapid-build guide. Both fixes close
    /// all windows inside a delayed action.
    /// </summary>
    public virtual CheckResult CanLinkRoute(RouteLogic route)
    {
		if (State != QuarterState.WaitForBuilding && State != QuarterState.Building) 
		{
            return new CheckResult() { m_Success = true };
        }
        CheckResult result = new CheckResult()
        {
			m_Success 	= false,
			m_Message	= CannotLinkRouteMessage
		};
		if (State == QuarterState.WaitForBuilding)
		{
            // Matches the zone by the profile's building zone item id.
            BuildingZoneLogic buildingZone = CityScreenLogic.BuildingZones.FirstOrDefault(z => z.m_itemId == m_zoneBuildingId);
			if (buildingZone == null || buildingZone.State == BuildingZoneState.WaitForBuild || buildingZone.State == BuildingZoneState.LevelRequiered)
			{
				result.m_FixActionMessage = BuildQuarterLabel;
				result.m_FixAction	= () => 
				{
                    DelayedActionController.Instance.SetDelayedAction(() =>
                    {
                        WindowsManager.Instance.CloseAllWindows();
                        Guide.BuildQuarter(this);
                    });
				};
			}
		}
        else
        {
            result.m_FixActionMessage = BuildQuarterLabel;
            result.m_FixAction = () =>
            {
                DelayedActionController.Instance.SetDelayedAction(() =>
                {
                    WindowsManager.Instance.CloseAllWindows();
                    Guide.RapidBuildQuarter(this);
                });
            };
        }
        return result;
	}

	/// <summary>
	/// The if relies on CheckResult converting to bool, and an already linked route is not added
	/// twice.
	/// </summary>
	public void LinkRoute(RouteLogic route)
	{
		if (CanLinkRoute(route))
		{
            Debug.Log("Route " + route.Id.ToString() + " connected to quarter " + m_id.ToString());
            if (!LinkedRoutes.Contains(route)) 
			{
				LinkedRoutes.Add(route);
			}
		}
		else 
		{
            Debug.Log("Cannot connect route " + route.Id.ToString() + " to quarter " + m_id.ToString());
        }
	}

    /// <summary>
    /// Pay.Empty when there is no further upgrade.
    /// </summary>
    public Pay UpgradePrice
    {
        get
        {
            if (m_itemNextUpgrade != null)
            {
                return m_itemNextUpgrade.GetPrice();
            }
            return Pay.Empty;
        }
    }

    /// <summary>
    /// Picks the building or upgrading price by state and returns default Pay in any other state.
    /// </summary>
    public Pay RapidPrice
    {
        get
        {
            if (State == QuarterState.Building)
            {
                return RapidBuildingPrice;
            }
            else if (State == QuarterState.Upgrading)
            {
                return RapidUpgradingPrice;
            }
            return default(Pay);
        }
    }
    /// <summary>
    /// Re-evaluated from the current m_remainTime on every read, together with the item's
    /// fast-delivery price and full delivery time.
    /// </summary>
    private Pay RapidBuildingPrice
    {
        get
        {
            return Tools.EvaluateRapidPrice(m_item.GetFastDeliveryPrice(), m_remainTime, m_item.m_deliveryTime, m_item.m_AccelerateAlwaysByMoney);
        }
    }
    private Pay RapidUpgradingPrice
    {
        get
        {
            return Tools.EvaluateRapidPrice(m_itemNextUpgrade.GetFastDeliveryPrice(), m_remainTime, m_itemNextUpgrade.m_deliveryTime, m_itemNextUpgrade.m_AccelerateAlwaysByMoney);
        }
    }

    #region IRapidObject implementation

    /// <summary>
    /// Finishes only when CheckWithdraw passes, and returns whether it did; any other state or a
    /// failed check returns false.
    /// </summary>
    public bool Rapid()
    {
        if (State == QuarterState.Building)
        {
            if (RapidPrice.CheckWithdraw("shop_purpose_rapid_build", m_item.m_itemNameKey, () => { Rapid(); }))
            {
                Pay fastPrice = RapidPrice;
                int oldMoney = PlayerProfileManager.Instance.PurchasedMoneyReal;
                Tools.Withdraw(fastPrice, GameTransactionContextType.quarter, m_item.m_itemId);
                StatisticsManager.Instance.ReportQuarterBuildUpgradeAccelerate(CityScreenLogic.m_item.m_itemId, m_item.m_itemId, fastPrice, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - oldMoney));
                FinishBuilding(true);
                return true;
            }
        }
        else if (State == QuarterState.Upgrading)
        {
            if (RapidPrice.CheckWithdraw("shop_purpose_rapid_upgrade", m_item.m_itemNameKey, () => { Rapid(); }))
            {
                Pay fastPrice = RapidPrice;
                int oldMoney = PlayerProfileManager.Instance.PurchasedMoneyReal;
                Tools.Withdraw(fastPrice, GameTransactionContextType.quarter, m_item.m_itemId);
                StatisticsManager.Instance.ReportQuarterBuildUpgradeAccelerate(CityScreenLogic.m_item.m_itemId, m_itemNextUpgrade.m_itemId, fastPrice, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - oldMoney));
                FinishUpgrading(true);
				return true;
            }
        }
        return false;
    }

    public float Timer
    {
        get { return m_remainTime; }
    }

    /// <summary>
    /// Empty outside building or upgrading, as with TimerLabel and TitleLabel below.
    /// </summary>
    public string PriceLabel
    {
        get
        {
            if (State == QuarterState.Building)
            {
                return LocMan.GetStr("fast_building_price_label");
            }
            else if (State == QuarterState.Upgrading)
            {
                return LocMan.GetStr("fast_upgrading_price_label");
            }
            return string.Empty;
        }
    }

    public string TimerLabel
    {
        get
        {
            if (State == QuarterState.Building)
            {
                return LocMan.GetStr("building_label");
            }
            else if (State == QuarterState.Upgrading)
            {
                return LocMan.GetStr("upgrading_time_label");
            }
            return string.Empty;
        }
    }

    public string TitleLabel
    {
        get
        {
            if (State == QuarterState.Building)
            {
                return LocMan.GetStr("fast_building_window_caption");
            }
            else if (State == QuarterState.Upgrading)
            {
                return LocMan.GetStr("fast_upgrading_window_caption");
            }
            return string.Empty;
        }
    }

    #endregion

    /// <summary>
    /// Returns the level of the last item GetUpgradeSequenceNext gives for the current item. It
    /// falls back to the current level when the manager is missing, the sequence is empty or its
    /// last entry is null.
    /// </summary>
    public int GetMaxLevel()
    {
        var itemManager = PrefabData<ItemManager>.Instance;
        if (itemManager != null)
        {
            var path = itemManager.GetUpgradeSequenceNext(m_item);
            if (path.Count > 0)
            {
                var lastItem = path[path.Count - 1];
                if (lastItem != null)
                {
                    return lastItem.m_itemLevel;
                }
            }
        }
        return m_item.m_itemLevel;
    }

    #region IComparable implementation

    /// <summary>
    /// Any quarter sorts after null. A quarter whose item is null sorts before one with an item and
    /// equal to another without one; otherwise QuarterItem.CompareTo decides.
    /// </summary>
    public int CompareTo(BaseQuarterLogic other)
    {
        if (other == null)
        {
            return 1;
        }
        else
        {
            if (m_item != null)
            {
                return _item.CompareTo(other.m_item);
            }
            else
            {
                if (other.m_item != null)
                {
                    return -1;
                }
                return 0;
            }
        }
    }

    #endregion
}
