using System;
using System.Collections.Generic;
using Drameren;
using UnityEngine;

/// <summary>
/// Вагон: экземпляр WagonItem. Изнашивается в рейсах, ломается, ремонтируется за время.
/// Serializable fields: id, item_id, state (RepairState), remaining_time, damage
/// </summary>
public class TransportWagon : IRapidObject, IRepairableItem, IInventoryItem, IStorable, ITickable, IDamageableTransport
{
	private const string KEY_ID = "id";
	private const string KEY_ITEM_ID = "item_id";
	private const string KEY_STATE = "state";
	private const string KEY_REMAINING_TIME = "remaining_time";
	private const string KEY_DAMAGE = "damage";

	private readonly TransportDamageController m_DamageController;

	public TransportWagon(int id, WagonItem item)
	{
		Id = id;
		ItemData = item;
		RepairState = RepairState.Working;
		m_DamageController = new TransportDamageController(TransportManager.Instance != null ? TransportManager.Instance.TransportDurabilityRandom : null);
		if (item != null)
			m_DamageController.SetMaxDamage(item.m_Durability);
		m_DamageController.CurrentDamageChangeEvent += (s, d) => { if (CurrentDamageChangeEvent != null) CurrentDamageChangeEvent(this, d); };
		m_DamageController.MaxDamageChangeEvent += (s, d) => { if (MaxDamageChangeEvent != null) MaxDamageChangeEvent(this, d); };
		m_DamageController.DamageableChangeEvent += (s, d) => { if (DamageableChangeEvent != null) DamageableChangeEvent(this, d); };
	}

	public event Action<TransportWagon> Braked;
	public event Action<TransportWagon> RepairFinished;
	public event Action<IRepairableItem, RepairState> OnRepairStateChange;
	public event Action<IInventoryItem> OnRefresh;
	public event Action<float> OnUpdateTime;
	public event Action OnCloseRapidWindow;
	public event TransportDamageEventHandler CurrentDamageChangeEvent;
	public event TransportDamageEventHandler MaxDamageChangeEvent;
	public event TransportDamageableEventHandler DamageableChangeEvent;

	public int Id { get; private set; }

	public WagonItem ItemData { get; private set; }

	public RepairState RepairState { get; private set; }

	public float RemainingTime { get; private set; }

	/// <summary>Транспорт (TransportLogic или TransportDummy), к которому прицеплен</summary>
	public object Transport { get; set; }

	public bool Occupied { get { return Transport != null; } }

	public bool Broken { get { return RepairState != RepairState.Working; } }

	public RewardContainer DismantleRandomReward { get { return ItemData.m_DismantleRandomReward; } }

	#region IInventoryItem / IRepairableItem
	public BaseItem Item { get { return ItemData; } }
	public string Name { get { return LocMan.GetStr(ItemData.m_itemNameKey); } }
	public int Amount { get { return 1; } }
	public bool Usable { get { return false; } }
	public bool Exploitable { get { return true; } }
	public ItemPrice Use() { return null; }
	public float RepairDuration { get { return ItemData.m_RepairDuration; } }
	public Pay RepairPrice { get { return ItemData.GetRepairPrice(); } }
	public Pay RapidRepairPrice { get { return Tools.EvaluateRapidPrice(ItemData.GetRapidRepairPrice(), RemainingTime, RepairDuration, ItemData.m_AccelerateAlwaysByMoney); } }
	#endregion

	#region IRapidObject
	public int ID { get { return ItemData.m_itemId; } }
	public float Timer { get { return RemainingTime; } }
	public string TitleLabel { get { return LocMan.GetStr("fast_repair_window_caption"); } }
	public string TimerLabel { get { return LocMan.GetStr("fast_complete_route_building_time_label"); } }
	public string PriceLabel { get { return LocMan.GetStr("fast_repair_window_text"); } }
	public Pay RapidPrice { get { return RepairState == RepairState.Repairing ? RapidRepairPrice : Pay.Empty; } }

	public bool Rapid()
	{
		if (!CheckRapidFinishRepairing(() => RapidFinishRepairing()))
			return false;
		RapidFinishRepairing();
		return true;
	}
	#endregion

	#region IDamageableTransport
	public int CurrentDamage { get { return m_DamageController.CurrentDamage; } }
	public int MaxDamage { get { return m_DamageController.MaxDamage; } }
	public int CriticalDamage { get { return m_DamageController.CriticalDamage; } }
	public bool Damageable { get { return m_DamageController.Damageable; } }
	public void InflictDamage(int amount) { m_DamageController.InflictDamage(amount); }
	public void Heal(int amount) { m_DamageController.Heal(amount); }
	#endregion

	public bool CanStartRepairing() { return CanStartRepairing(false); }

	public bool CanStartRepairing(bool ignorePayFlag)
	{
		return RepairState == RepairState.WaitingForRepair && (ignorePayFlag || Tools.CanWithdraw(RepairPrice));
	}

	public bool CheckStartRepairing(Action continueAction)
	{
		return RepairState == RepairState.WaitingForRepair
			&& Tools.CheckWithdraw(RepairPrice, "shop_purpose_repair", ItemData.m_itemNameKey, continueAction, null, null);
	}

	public void StartRepairing() { StartRepairing(false); }

	public void StartRepairing(bool ignorePayFlag)
	{
		if (!CanStartRepairing(ignorePayFlag))
			return;
		if (!ignorePayFlag)
		{
			var price = RepairPrice;
			int moneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
			Tools.Withdraw(price, GameTransactionContextType.transport, ItemData.m_itemId);
			StatisticsManager.Instance.ReportRepairStart(ItemData.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBefore));
		}
		RemainingTime = RepairDuration;
		SetRepairState(RepairState.Repairing, RepairState.Repairing);
		if (RemainingTime <= 0)
			FinishRepairing();
	}

	public bool CanRapidFinishRepairing() { return CanRapidFinishRepairing(false); }

	public bool CanRapidFinishRepairing(bool ignorePayFlag)
	{
		return RepairState == RepairState.Repairing && (ignorePayFlag || Tools.CanWithdraw(RapidRepairPrice));
	}

	public bool CheckRapidFinishRepairing() { return CheckRapidFinishRepairing(null); }

	public bool CheckRapidFinishRepairing(Action continueAction)
	{
		return RepairState == RepairState.Repairing
			&& Tools.CheckWithdraw(RapidRepairPrice, "shop_purpose_rapid_repair", ItemData.m_itemNameKey, continueAction, null, null);
	}

	public void RapidFinishRepairing() { RapidFinishRepairing(false); }

	public void RapidFinishRepairing(bool ignorePayFlag)
	{
		if (CanRapidFinishRepairing(ignorePayFlag))
		{
			if (!ignorePayFlag)
			{
				var price = RapidRepairPrice;
				int moneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
				Tools.Withdraw(price, GameTransactionContextType.transport, ItemData.m_itemId);
				StatisticsManager.Instance.ReportRepairAccelerate(ItemData.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBefore));
			}
			RemainingTime = 0;
			FinishRepairing();
		}
		if (OnCloseRapidWindow != null)
			OnCloseRapidWindow();
	}

	private void FinishRepairing()
	{
		RemainingTime = 0;
		m_DamageController.Reset();
		SetRepairState(RepairState.Working, RepairState.Complete);
		if (RepairFinished != null)
			RepairFinished(this);
		if (OnCloseRapidWindow != null)
			OnCloseRapidWindow();
	}

	/// <summary>Поломка при критическом износе (арендованные вагоны не ломаются)</summary>
	public void TryBreak()
	{
		var manager = TransportManager.Instance;
		if (Broken || ItemData.m_Leasehold || manager == null || !manager.BreakageEnabled)
			return;
		if (PlayerProfileManager.Instance.PlayerLevel < GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.NonBreakTransportPlayerLevel))
			return;
		if (manager.CheckLastNonbrokenCoalWagonConstraint(this) || !m_DamageController.IsCurrentStateCritical())
			return;
		SetRepairState(RepairState.WaitingForRepair, RepairState.WaitingForRepair);
		if (Braked != null)
			Braked(this);
	}

	public void Tick(float deltaTime)
	{
		if (RepairState != RepairState.Repairing)
			return;
		RemainingTime -= deltaTime;
		if (OnUpdateTime != null)
			OnUpdateTime(RemainingTime);
		if (RemainingTime <= 0)
			FinishRepairing();
	}

	public Pay CreateRandomDismantlePay()
	{
		float multiplier = Broken ? GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.BrokenTechnicsDismantleFactor, 1f) : 1f;
		return new Pay { m_Items = DismantleRandomReward != null ? DismantleRandomReward.CreateRandomRewardPay(multiplier, true) : new List<ItemPrice>() };
	}

	private void SetRepairState(RepairState state, RepairState reported)
	{
		RepairState = state;
		if (OnRefresh != null)
			OnRefresh(this);
		if (OnRepairStateChange != null)
			OnRepairStateChange(this, reported);
	}

	public void Store(Dictionary<string, object> gameData)
	{
		gameData[KEY_ID] = Id;
		gameData[KEY_ITEM_ID] = ItemData.m_itemId;
		gameData[KEY_STATE] = (int)RepairState;
		gameData[KEY_DAMAGE] = m_DamageController.Serialize();
		if (RemainingTime > 0)
			gameData[KEY_REMAINING_TIME] = RemainingTime;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		if (gameData == null)
			return false;
		Id = gameData.GetInt(KEY_ID, int.MinValue);
		if (Id < 0)
			Id = TransportManager.Instance.GenerateUniqueId();
		ItemData = PrefabData<ItemManager>.Instance.GetItem(gameData.GetInt(KEY_ITEM_ID, int.MinValue)) as WagonItem;
		if (ItemData == null)
			return false;
		int state = gameData.GetInt(KEY_STATE, 0);
		RepairState = Enum.IsDefined(typeof(RepairState), state) && state != (int)RepairState.Complete ? (RepairState)state : RepairState.Working;
		RemainingTime = gameData.GetFloat(KEY_REMAINING_TIME, 0f);
		m_DamageController.SetMaxDamage(ItemData.m_Durability);
		m_DamageController.Deserialize(gameData.GetData(KEY_DAMAGE, null));
		return true;
	}

	public override string ToString()
	{
		return string.Format("[TransportWagon: Id={0} ItemId={1}]", Id, ItemData != null ? ItemData.m_itemId : 0);
	}
}
