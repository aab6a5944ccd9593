/*
 * Represents one owned locomotive: a prototype TransportItem plus per-instance state such as the
 * Idle/Broken/Repairing state, repair countdown, modification level, damage and autoheal flags. It
 * exposes that state through the inventory, repair and rapid-finish interfaces. Tick counts the
 * repair time down and finishes the repair at zero. TryBreak moves an Idle engine to Broken when
 * damage is critical, StartRepairing charges and starts the countdown, and RapidFinishRepairing
 * charges and ends it at once. Damage lives in a TransportDamageController whose events are
 * re-raised with this engine as sender. Store and Restore persist everything to a dictionary, and
 * Restore re-derives the prototype, modification level and max damage after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

// Класс для представления паровоза.
// Хранит информацию о паровозе, его состоянии и таймерах восстановления.
// Использует TransportEngineState для определения состояния паровоза и TransportItem для базовых данных паровоза.

/// <summary>
/// Состояния паровоза
/// Keys: TransportEngineState
/// </summary>
public enum TransportEngineState
{
	/// <summary>
	/// Store writes these values as ints and Restore checks them with Enum.IsDefined, so reordering
	/// or removing members changes how saved games load.
	/// </summary>
	Idle, // Свободен
	Broken, // Сломан
	Repairing, // Ремонтируется
	/// <summary>
	/// Only Restore handles this value: HandleLegacyUpgradingState turns it into Idle and swaps in
	/// the upgrade prototype.
	/// </summary>
	OBSOLETE_Upgrading, // Устарело. Улучшается
	Washed,
}

/// <summary>
/// Паровоз
/// Serializable fields: 
/// 	id: Id экземпляра (Stored as int)
/// 	item_id: Id прототипа (Stored as int)
/// 	remaining_time: Оставшееся время до конца состояния (ремонт, улудшение)
/// 	state: Текущее состояние (TransportEngineState)
/// 	exploit: в использовании (cmb)
/// 	modification_level: Уровень модификации
/// 	upgrade_reward_mod_level: Модификация на которой была получена награда за всё улучшение
/// 	damage: Урон
/// 	autoheal_installed: Установлен модуль автолечения
/// 	autoheal_enabled: Включен модуль автолечения
/// Keys: TrainEngine
/// </summary>
public class TransportEngine : IRapidObject, IRepairableItem, IInventoryItem, IStorable, ITickable, IDamageableTransport
{
	/// <summary>
	/// Dictionary keys shared by Store and Restore; every key read by Restore has a default, so
	/// keys that Store skips for default values still load correctly.
	/// </summary>
	private const string KEY_ID = "id";
	private const string KEY_ITEM_ID = "item_id";
	private const string KEY_REMAINING_TIME = "remaining_time";
	private const string KEY_STATE = "state";
	private const string KEY_EXPLOIT = "exploit";
	private const string KEY_MODIFICATION_LEVEL = "modification_level";
	private const string KEY_RECEIVE_MAX_UPGRADE_REWARD_MODIFICATION_LEVEL = "upgrade_reward_mod_level";
	private const string KEY_DAMAGE = "damage";
	private const string KEY_AUTOHEAL_INSTALLED = "autoheal_installed";
	private const string KEY_AUTOHEAL_ENABLED = "autoheal_enabled";
	private TransportItem m_ItemData;
	/// <summary>
	/// Starting value only; RefreshSpeed overwrites it whenever ItemData changes, including the
	/// assignment in the constructor.
	/// </summary>
	private float m_Speed = 100;
	/// <summary>
	/// Persisted under KEY_EXPLOIT as 1 when true and omitted when false.
	/// </summary>
	private bool m_Exploitable;
	private TransportDamageController m_DamageController;
	private bool m_AutohealInstalled;
	private bool m_AutohealEnabled;

	/// <param name="id">Уникальный идентификатор</param>
	/// <param name="item">Прототип</param>
	public TransportEngine(int id, TransportItem item)
	{
		State = TransportEngineState.Idle;
		Id = id;
		// Assigning through the property runs OnItemDataChanged, so speed is computed here; with a
		// null item it falls back to the global default speed.
		ItemData = item;
		RemainingTime = 0;
		Transport = null;
		Contract = null;
		// Created after ItemData is set so the modification starts from this prototype; Restore
		// later reassigns EngineItem and Level.
		Modification = new EngineModification(ItemData);
		// TransportManager.Instance must already exist when an engine is constructed.
		m_DamageController = new TransportDamageController(TransportManager.Instance.TransportDurabilityRandom);
		// With a null prototype the max damage stays unset here; Restore sets it from the
		// modification parameters.
		if (ItemData != null)
			m_DamageController.SetMaxDamage(ItemData.m_Durability);

		// Upgrades recompute max damage, and each damage controller event is forwarded to this
		// engine's public damage events.
		Modification.UpgradeEvent += Modification_UpgradeEvent;
		m_DamageController.CurrentDamageChangeEvent += DamageController_CurrentDamageChangeEvent;
		m_DamageController.DamageableChangeEvent += DamageController_DamageableChangeEvent;
		m_DamageController.MaxDamageChangeEvent += DamageController_MaxDamageChangeEvent;
	}

	/// <summary>
	/// Поломался
	/// </summary>
	public event Action<TransportEngine> Braked;

	/// <summary>
	/// Ремонт начался
	/// </summary>
	public event Action<TransportEngine> RepairStarted;

	/// <summary>
	/// Ремонт закончился
	/// </summary>
	public event Action<TransportEngine> RepairFinished;

	/// <summary>
	/// Ремонт ускорен и закончился
	/// </summary>
	public event Action<TransportEngine> RepairRapidFinished;

	/// <summary>
	/// Изменилось значение Exploitable
	/// </summary>
	public event Action<TransportEngine> ExploitableChange;

	/// <summary>
	/// Произошло улучшение - изменился размер слота
	/// </summary>
	public event Action<TransportEngine> SlotSizeChange;

	/// <summary>
	/// Изменилось наличие модуля автолечения
	/// </summary>
	public event Action<TransportEngine> AutohealInstalledChangeEvent;

	/// <summary>
	/// Изменилось состояние модуля автолечения
	/// </summary>
	public event Action<TransportEngine> AutohealEnabledChangeEvent;

	/// <summary>
	/// Изменился текущий урон
	/// </summary>
	public event TransportDamageEventHandler CurrentDamageChangeEvent;

	/// <summary>
	/// Изменился максимальный урон
	/// </summary>
	public event TransportDamageEventHandler MaxDamageChangeEvent;

	/// <summary>
	/// Изменилась возможность получать урон
	/// </summary>
	public event TransportDamageableEventHandler DamageableChangeEvent;

	/// <summary>
	/// Explicit interface event backed by a private event, so inventory listeners subscribe only
	/// through IInventoryItem; it is raised on break, repair start and finish, and upgrade.
	/// </summary>
	event Action<IInventoryItem> IInventoryItem.OnRefresh {
		add {
			m_InventoryItemChanged += value;
		}
		remove {
			m_InventoryItemChanged -= value;
		}
	}

	private event Action<IInventoryItem> m_InventoryItemChanged;

	/// <summary>
	/// Raised together with the inventory refresh whenever the engine breaks, starts repairing or
	/// finishes repairing, with the state already updated.
	/// </summary>
	event Action<IRepairableItem, RepairState> IRepairableItem.OnRepairStateChange {
		add {
			m_OnRepairStateChange += value;
		}
		remove {
			m_OnRepairStateChange -= value;
		}
	}

	private event Action<IRepairableItem, RepairState> m_OnRepairStateChange;

	BaseItem IInventoryItem.Item {
		get {
			return ItemData;
		}
	}

	string IInventoryItem.Name {
		get {
			return LocMan.GetStr(ItemData.m_itemNameKey);
		}
	}

	/// <summary>
	/// Each engine is a single inventory unit.
	/// </summary>
	int IInventoryItem.Amount {
		get {
			return 1;
		}
	}

	bool IInventoryItem.Usable {
		get {
			return false;
		}
	}

	bool IInventoryItem.Occupied {
		get {
			return Occupied;
		}
	}

	/// <summary>
	/// Engines are not usable from the inventory, so Use has nothing to return.
	/// </summary>
	ItemPrice IInventoryItem.Use() {
		return null;
	}

	BaseItem IRepairableItem.Item {
		get {
			return ItemData;
		}
	}

	/// <summary>
	/// Broken maps to WaitingForRepair and Repairing maps to Repairing; every other state, Washed
	/// included, counts as Working.
	/// </summary>
	RepairState IRepairableItem.RepairState {
		get {
			if (State == TransportEngineState.Broken)
				return RepairState.WaitingForRepair;
			if (State == TransportEngineState.Repairing)
				return RepairState.Repairing;
			return RepairState.Working;
		}
	}

	float IRepairableItem.RepairDuration {
		get {
			return GetRepairingDuration();
		}
	}

	Pay IRepairableItem.RepairPrice {
		get {
			return GetStartRepairingPrice();
		}
	}

	Pay IRepairableItem.RapidRepairPrice {
		get {
			return GetRapidFinishRepairingPrice();
		}
	}

	float IRepairableItem.RemainingTime {
		get {
			return RemainingTime;
		}
	}
	bool IRepairableItem.CanStartRepairing() {
		return CanStartRepairing();
	}

	bool IRepairableItem.CheckStartRepairing(Action continueAction) {
		return CheckStartRepairing(continueAction);
	}

	void IRepairableItem.StartRepairing() {
		StartRepairing();
	}

	bool IRepairableItem.CanRapidFinishRepairing() {
		return CanRapidFinishRepairing();
	}

	bool IRepairableItem.CheckRapidFinishRepairing() {
		return CheckRapidFinishRepairing();
	}

	void IRepairableItem.RapidFinishRepairing() {
		RapidFinishRepairing();
	}

	/// <summary>
	/// Tick raises this on every call with the current RemainingTime, whether or not a repair is
	/// running.
	/// </summary>
	event Action<float> IRapidObject.OnUpdateTime {
		add {
			m_OnUpdateTime += value;
		}
		remove {
			m_OnUpdateTime -= value;
		}
	}

	private event Action<float> m_OnUpdateTime;

	/// <summary>
	/// Raised when a repair ends normally and at the end of every RapidFinishRepairing call.
	/// </summary>
	event Action IRapidObject.OnCloseRapidWindow {
		add {
			m_OnCloseRapidWindow += value;
		}
		remove {
			m_OnCloseRapidWindow -= value;
		}
	}

	private event Action m_OnCloseRapidWindow;

	float IRapidObject.Timer {
		get {
			return RemainingTime;
		}
	}

	/// <summary>
	/// The rapid window labels exist only during a repair; in any other state they are empty
	/// strings.
	/// </summary>
	string IRapidObject.TitleLabel {
		get {
			if (State == TransportEngineState.Repairing)
				return LocMan.GetStr("fast_repair_window_caption");
			else
				return String.Empty;
		}
	}

	string IRapidObject.TimerLabel {
		get {
			if (State == TransportEngineState.Repairing)
				return LocMan.GetStr("fast_complete_route_building_time_label");
			else
				return String.Empty;
		}
	}

	string IRapidObject.PriceLabel {
		get {
			if (State == TransportEngineState.Repairing)
				return LocMan.GetStr("fast_repair_window_text");
			else
				return String.Empty;
		}
	}

	/// <summary>
	/// Outside a repair there is nothing to accelerate, so the price is Pay.Empty.
	/// </summary>
	Pay IRapidObject.RapidPrice {
		get {
			if (State == TransportEngineState.Repairing)
				return GetRapidFinishRepairingPrice();
			else
				return Pay.Empty;
		}
	}

	/// <summary>
	/// The lambda is handed to CheckWithdraw as a continuation; when the check already passes now,
	/// the repair is finished immediately and true is returned.
	/// </summary>
	bool IRapidObject.Rapid() {
		if (State == TransportEngineState.Repairing) {
			if (CheckRapidFinishRepairing(() => { RapidFinishRepairing(); })) {
				RapidFinishRepairing();
				return true;
			} else
				return false;
		} else
			return false;
	}

	#region IDented implementation
	/// <summary>
	/// Id прототипа
	/// </summary>
	public int ID {
		// Prototype id, distinct from Id, which identifies this instance.
		get { return ItemData.m_itemId; }
	}
	#endregion

	/// <summary>
	/// Состояние
	/// </summary>
	public TransportEngineState State {
		get;
		private set;
	}

	/// <summary>
	/// Уникальный Id экземпляра
	/// </summary>
	public int Id {
		get;
		private set;
	}

	/// <summary>
	/// Прототип
	/// </summary>
	public TransportItem ItemData {
		get {
			return m_ItemData;
		}
		// Only a real change triggers OnItemDataChanged, so re-assigning the same prototype does
		// not recompute speed.
		private set {
			if (m_ItemData != value) {
				m_ItemData = value;
				OnItemDataChanged();
			}
		}
	}

	/// <summary>
	/// Оставшееся время ремонта/апгрейда
	/// </summary>
	public float RemainingTime {
		get;
		private set;
	}

	/// <summary>
	/// Транспорт, к которому подключен
	/// </summary>
	public System.Object Transport {
		// Any non-null value marks the engine as Occupied.
		get;
		set;
	}

	/// <summary>
	/// Контракт, выполняемый в данный момент этим паровозом
	/// </summary>
	public Contract Contract {
		get;
		set;
	}

	/// <summary>
	/// Модификация
	/// </summary>
	public EngineModification Modification {
		get;
		private set;
	}

	/// <summary>
	/// Модификация, на которой была получена награда
	/// </summary>
	public int ReceiveMaxUpgradeRewardModificationLevel {
		get;
		set;
	}

	/// <summary>
	/// Тип транспорта
	/// </summary>
	public TransportType Type {
		// With no prototype this reports OBSOLETE_Locomotive.
		get { return ItemData == null ? TransportType.OBSOLETE_Locomotive : ItemData.m_transportType; }
	}

	/// <summary>
	/// Скорость
	/// </summary>
	public float Speed {
		get { return m_Speed; }
	}

	/// <summary>
	/// Ускорение поезда (оно же и торможение)
	/// </summary>
	public float AccelerationSpeed {
		// Acceleration is speed divided by 2.5, e.g. speed 100 gives 40.
		get { return Speed / 2.5f; }
	}

	/// <summary>
	/// Размер (количество слотов, которые может заполнить)
	/// </summary>
	public int Size {
		get { return ItemData == null ? 0 : ItemData.m_Size; }
	}

	/// <summary>
	/// Тендер
	/// </summary>
	public WagonItem TenderWagonItemData {
		// First compatible wagon flagged as a tender, or null if none is.
		get {
			return PrefabData<ItemManager>.Instance
				.GetItems<WagonItem>(CompatibelWagonIds)
				.FirstOrDefault(item => item.m_isTender);
		}
	}

	/// <summary>
	/// Лимит вагонов в составе
	/// </summary>
	public int WagonCountLimit {
		get { return Modification.Parameters.m_WagonsCountLimit; }
	}

	/// <summary>
	/// Поддерживаемые тип вагонов
	/// </summary>
	public int[] CompatibelWagonIds {
		// With no prototype this returns a fresh empty array, so callers can iterate without a
		// null check.
		get { return ItemData == null ? new int[0] : ItemData.m_wagonIds; }
	}

	/// <summary>
	/// Коэффициент вместимости
	/// </summary>
	public float CapacityFactor {
		get { return Modification.Parameters.m_CapacityFactor; }
	}

	/// <summary>
	/// Коэффициент стартовой оплаты контракта
	/// </summary>
	public float StartResourcesFactor {
		get { return Modification.Parameters.m_ContractStartPayFactor; }
	}

	/// <summary>
	/// Занят (подключен к транспорту или выполняет контракт)
	/// </summary>
	public bool Occupied {
		// Occupied if the engine is either attached to a transport or running a contract.
		get { return Transport != null || Contract != null; }
	}

	/// <summary>
	/// Паровоз полностью сломан
	/// </summary>
	public bool Broken {
		// True during the repair as well, so CreateRandomDismantlePay applies the broken
		// multiplier to an engine that is still being repaired.
		get { return State == TransportEngineState.Broken || State == TransportEngineState.Repairing; }
	}

	/// <summary>
	/// Размер слота (UI - количетво подсвечиваемых слотов)
	/// </summary>
	public int SlotSize {
		get { return Modification.Parameters.m_SlotSize; }
	}

	public bool Exploitable {
		get {
			return m_Exploitable;
		}
		set {
			// ExploitableChange fires only on an actual change; Restore writes m_Exploitable
			// directly, so loading raises no event.
			if (m_Exploitable != value) {
				m_Exploitable = value;
				if (ExploitableChange != null)
					ExploitableChange(this);
			}
		}
	}

	public float ContractRandomRewardFactor {
		get { return Modification.Parameters.m_ContractRandomRewardFactor; }
	}

	public float ContractDurationFactor {
		// Modification factor multiplied by the location factor, e.g. 0.8 × 1.25 gives 1.0; with
		// no location entry the factor is 1.
		get { return Modification.Parameters.m_ContractDurationFactor * GetContractTimeLocationFactor(); }
	}

	public RewardContainer DismantleRandomReward {
		get { return Modification.Parameters.m_DismantleRandomReward; }
	}

	/// <summary>
	/// Установлен модуль автолечения
	/// </summary>
	public bool AutohealInstalled {
		get {
			return m_AutohealInstalled;
		}
		// The event fires only on change; Restore sets the backing field directly and stays
		// silent.
		set {
			if (m_AutohealInstalled != value) {
				m_AutohealInstalled = value;
				if (AutohealInstalledChangeEvent != null)
					AutohealInstalledChangeEvent(this);
			}
		}
	}

	/// <summary>
	/// Включен модуль автолечения
	/// </summary>
	public bool AutohealEnabled {
		get {
			return m_AutohealEnabled;
		}
		set {
			if (m_AutohealEnabled != value) {
				m_AutohealEnabled = value;
				if (AutohealEnabledChangeEvent != null)
					AutohealEnabledChangeEvent(this);
			}
		}
	}

	/// <summary>
	/// Saving/Loading. Вызывается при сохранении.
	/// </summary>
	public void Store(Dictionary<string, object> gameData) {
		// A null dictionary is ignored. Id, item id, state and damage are always written, and the
		// remaining keys only when non-default, which matches the defaults Restore reads. ItemData
		// must be set.
		if (gameData == null)
			return;
		gameData[KEY_ID] = Id;
		gameData[KEY_ITEM_ID] = ItemData.m_itemId;
		gameData[KEY_STATE] = (int)State;
		gameData[KEY_DAMAGE] = m_DamageController.Serialize();

		if (Modification.Level > 0)
			gameData[KEY_MODIFICATION_LEVEL] = Modification.Level;
		if (RemainingTime > 0)
			gameData[KEY_REMAINING_TIME] = RemainingTime;
		if (m_Exploitable)
			gameData[KEY_EXPLOIT] = 1;
		if (m_AutohealInstalled)
			gameData[KEY_AUTOHEAL_INSTALLED] = 1;
		if (m_AutohealEnabled)
			gameData[KEY_AUTOHEAL_ENABLED] = 1;
		if (ReceiveMaxUpgradeRewardModificationLevel > 0)
			gameData[KEY_RECEIVE_MAX_UPGRADE_REWARD_MODIFICATION_LEVEL] = ReceiveMaxUpgradeRewardModificationLevel;
	}

	/// <summary>
	/// Saving/Loading. Вызывается после загрузки.
	/// </summary>
	public bool Restore(Dictionary<string, object> gameData) {
		if (gameData == null)
			return false;

		// A missing or negative id is replaced by a freshly generated unique id.
		Id = gameData.GetInt(KEY_ID, int.MinValue);
		if (Id < 0) {
			Id = TransportManager.Instance.GenerateUniqueId();
		}

		int itemId = gameData.GetInt(KEY_ITEM_ID, int.MinValue);
		// An unknown prototype id makes Restore return false after Id has already been assigned.
		ItemData = PrefabData<ItemManager>.Instance.GetItem(itemId) as TransportItem;
		if (ItemData == null)
			return false;
		RemainingTime = gameData.GetFloat(KEY_REMAINING_TIME, 0f);

		// A missing or out-of-range state value restores as Idle.
		int stateInt = gameData.GetInt(KEY_STATE, -1);
		if (Enum.IsDefined(typeof(TransportEngineState), stateInt))
			State = (TransportEngineState)stateInt;
		else
			State = TransportEngineState.Idle;

		// Runs before Modification.EngineItem is assigned, so the modification picks up the
		// upgrade prototype when the legacy state swapped it.
		if (State == TransportEngineState.OBSOLETE_Upgrading) {
			HandleLegacyUpgradingState();
		}

		m_Exploitable = gameData.GetInt(KEY_EXPLOIT, 0) != 0;
		// The prototype is reattached first and the level applied after, so the parameters read
		// below come from this prototype at the loaded level.
		Modification.EngineItem = ItemData;
		Modification.Level = gameData.GetInt(KEY_MODIFICATION_LEVEL, 0);

		// A missing damage key passes null to Deserialize.
		m_DamageController.Deserialize(gameData.GetData(KEY_DAMAGE, null));

		m_AutohealInstalled = gameData.GetInt(KEY_AUTOHEAL_INSTALLED, 0) != 0;
		m_AutohealEnabled = gameData.GetInt(KEY_AUTOHEAL_ENABLED, 0) != 0;
		ReceiveMaxUpgradeRewardModificationLevel = gameData.GetInt(KEY_RECEIVE_MAX_UPGRADE_REWARD_MODIFICATION_LEVEL, 0);

		// Set last so max damage reflects the loaded modification level rather than the bare
		// prototype durability used in the constructor.
		m_DamageController.SetMaxDamage(Modification.Parameters.m_Durability);
		return true;
	}

	/// <summary>
	/// ITickable implementation; вызывается из паровозного менеджера
	/// </summary>
	public void Tick(float deltaTime) {
		// Only Repairing counts down. FinishRepairing does nothing until RemainingTime reaches 0:
		// remaining 0.5 with delta 0.7 gives -0.2 and finishes. The negative value is kept after
		// the engine returns to Idle.
		switch (State) {
		case TransportEngineState.Repairing:
			RemainingTime -= deltaTime;
			FinishRepairing();
			break;
		}
		if (m_OnUpdateTime != null)
			m_OnUpdateTime(RemainingTime);
	}

	public float GetRepairingDuration() {
		return ItemData.m_RepairDuration;
	}

	/// <returns>Стоимость ремонта за деньги</returns>
	public Pay GetStartRepairingPrice() {
		return ItemData.GetRepairPrice();
	}

	/// <returns>Стоимость ускорения ремонта за ПК</returns>
	public Pay GetRapidFinishRepairingPrice() {
		// Tools.EvaluateRapidPrice scales the prototype rapid price by remaining time against the
		// full duration, so the price drops as the repair proceeds.
		return Tools.EvaluateRapidPrice(ItemData.GetRapidRepairPrice(), RemainingTime, GetRepairingDuration(), ItemData.m_AccelerateAlwaysByMoney);
	}

	/// <summary>
	/// Можно ли отремонтировать паровоз
	/// </summary>
	/// <param name="ignorePayFlag">true для проверки - без учета возможности оплаты стоимости ремонта</param>
	public bool CanStartRepairing(bool ignorePayFlag = false) {
		// Requires Broken; ignorePayFlag skips only the affordability check, not the state check.
		return (State == TransportEngineState.Broken) &&
			(ignorePayFlag || Tools.CanWithdraw(GetStartRepairingPrice()));
	}

	/// <summary>
	/// Unlike CanStartRepairing, this goes through Tools.CheckWithdraw with the repair purpose key,
	/// the item name and the optional continuation.
	/// </summary>
	public bool CheckStartRepairing(Action continueAction = null) {
		return (State == TransportEngineState.Broken) &&
			Tools.CheckWithdraw(GetStartRepairingPrice(), "shop_purpose_repair", ItemData.m_itemNameKey, continueAction, null, null);
	}

	/// <summary>
	/// Начать ремонтировать
	/// </summary>
	/// <param name="ignorePayFlag">false - вычесть стоимость ремонта за деньги</param>
	public void StartRepairing(bool ignorePayFlag = false) {
		// The guard includes the affordability check unless ignorePayFlag is set, so Withdraw
		// below runs only after that check.
		if (!CanStartRepairing(ignorePayFlag))
			return;

		if (!ignorePayFlag) {
			// Withdraw money
			var price = GetStartRepairingPrice();
			// Purchased money is sampled before and after the withdrawal, and the absolute
			// difference is reported as the real-money part of the price.
			var moneyBeforeWithdraw = PlayerProfileManager.Instance.PurchasedMoneyReal;
			Tools.Withdraw(price, GameTransactionContextType.transport, ItemData.m_itemId);

			// statistics
			StatisticsManager.Instance.ReportRepairStart(ItemData.m_itemId, price
				, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBeforeWithdraw));
		}

		// The countdown starts at the prototype's full repair duration, which Tick then decreases.
		RemainingTime = GetRepairingDuration();
		State = TransportEngineState.Repairing;
		// Listeners see RepairStarted, then the inventory refresh, then the repair state change,
		// with State already Repairing.
		if (RepairStarted != null)
			RepairStarted(this);
		if (m_InventoryItemChanged != null)
			m_InventoryItemChanged(this);
		if (m_OnRepairStateChange != null)
			m_OnRepairStateChange(this, ((IRepairableItem)this).RepairState);

		SoundManager.Instance.PlaySound("sfx_011");
	}

	/// <summary>
	/// Может ли закончится ремонт
	/// </summary>
	public bool CanFinishRepairing() {
		return State == TransportEngineState.Repairing && RemainingTime <= 0;
	}

	/// <summary>
	/// Закончить ремонт
	/// </summary>
	public void FinishRepairing() {
		// Safe to call every tick; it only acts once the countdown has run out during a repair.
		if (!CanFinishRepairing())
			return;

		State = TransportEngineState.Idle;

		// A completed repair clears accumulated damage, so TryBreak will not break the engine
		// again until damage becomes critical once more.
		m_DamageController.Reset();

		if (RepairFinished != null)
			RepairFinished(this);
		if (m_InventoryItemChanged != null)
			m_InventoryItemChanged(this);
		if (m_OnRepairStateChange != null)
			m_OnRepairStateChange(this, ((IRepairableItem)this).RepairState);

		// Closes any open rapid window before queuing the repaired push message.
		if (m_OnCloseRapidWindow != null)
			m_OnCloseRapidWindow();

		MessageManager.Instance.EnqueueMessage(new PushMessageTransport(this, PushMessageTransport.PushMessageTransportType.repaired));
	}

	/// <summary>
	/// Можно ли ускорить ремонт
	/// </summary>
	/// <param name="ignorePayFlag">true для проверки - без учета возможности оплаты стоимости ускорения ремонта</param>
	public bool CanRapidFinishRepairing(bool ignorePayFlag = false) {
		return (State == TransportEngineState.Repairing) &&
			(ignorePayFlag || Tools.CanWithdraw(GetRapidFinishRepairingPrice()));
	}

	public bool CheckRapidFinishRepairing(Action continueAction = null) {
		return
			(State == TransportEngineState.Repairing) &&
			Tools.CheckWithdraw(
				GetRapidFinishRepairingPrice(),
				"shop_purpose_rapid_repair", ItemData.m_itemNameKey,
				continueAction, null, null);
	}

	/// <summary>
	/// Ускорить ремонт
	/// </summary>
	/// <param name="ignorePayFlag">false - вычесть стоимость ускорения ремонта за деньги и ПК</param>
	public void RapidFinishRepairing(bool ignorePayFlag = false) {
		// When the guard fails, nothing is charged or changed, but the rapid window is still
		// closed below.
		if (CanRapidFinishRepairing(ignorePayFlag)) {
			if (!ignorePayFlag) {
				// Withdraw money
				var price = GetRapidFinishRepairingPrice();
				var moneyBeforeWithdraw = PlayerProfileManager.Instance.PurchasedMoneyReal;
				Tools.Withdraw(price, GameTransactionContextType.transport, ItemData.m_itemId);

				// statistics
				StatisticsManager.Instance.ReportRepairAccelerate(ItemData.m_itemId, price
					, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBeforeWithdraw));
			}

			// RemainingTime is zeroed, unlike a normal finish; no repaired push message is queued
			// here.
			RemainingTime = 0;
			State = TransportEngineState.Idle;

			m_DamageController.Reset();

			// RepairRapidFinished fires first, then RepairFinished, so listeners of the normal
			// finish also hear about rapid finishes.
			if (RepairRapidFinished != null)
				RepairRapidFinished(this);
			if (RepairFinished != null)
				RepairFinished(this);
			if (m_InventoryItemChanged != null)
				m_InventoryItemChanged(this);
			if (m_OnRepairStateChange != null)
				m_OnRepairStateChange(this, ((IRepairableItem)this).RepairState);
		}
		if (m_OnCloseRapidWindow != null)
			m_OnCloseRapidWindow();
	}

	/// <summary>
	/// Проверка на возможность поломке паровоза
	/// </summary>
	public void TryBreak() {
		// Guards in order: only Idle engines, breakage globally enabled, not leased, player level
		// at or above the configured threshold, and not the last working engine.
		if (State != TransportEngineState.Idle)
			return;

		if (!TransportManager.Instance.BreakageEnabled)
			return;

		if (ItemData.m_Leasehold)
			return;

		if (PlayerProfileManager.Instance.PlayerLevel < GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.NonBreakTransportPlayerLevel))
			return;

		//Незыблемое правило: у игрока в собственности должен остаться как минимум один рабочий локомотив
		if (TransportManager.Instance.CheckLastNonbrokenTrainEngineConstraint(this))
			return;

		// Only when the damage controller reports a critical state does the engine actually break.
		if (m_DamageController.IsCurrentStateCritical()) {
			Break();
		}
	}

	/// <summary>
	/// Поломка паровоза
	/// </summary>
	public void Break() {
		// Sets Broken unconditionally; the checks live in TryBreak.
		State = TransportEngineState.Broken;
		if (Braked != null)
			Braked(this);
		if (m_InventoryItemChanged != null)
			m_InventoryItemChanged(this);
		if (m_OnRepairStateChange != null)
			m_OnRepairStateChange(this, ((IRepairableItem)this).RepairState);

		MessageManager.Instance.EnqueueMessage(new PushMessageTransport(this, PushMessageTransport.PushMessageTransportType.broke));
	}

	#region IOccupied implementation

	public int Amount { get { return 1; } }

	#endregion

	/// <summary>
	/// Virtual hook run by the ItemData setter on every real change.
	/// </summary>
	protected virtual void OnItemDataChanged() {
		RefreshSpeed();
	}

	/// <summary>
	/// Speed is prototype speed times the location factor, e.g. 80 × 1.25 gives 100; without a
	/// prototype it comes from the global default, or 100.
	/// </summary>
	private void RefreshSpeed() {
		if (ItemData != null)
			m_Speed = ItemData.m_speed * GetSpeedLocationFactor();
		else
			m_Speed = GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.DefaultTransportSpeed, 100f);
	}

	/// <summary>
	/// Resets to Idle and switches to the prototype's m_upgradeItemId; if that id does not resolve,
	/// the old prototype is kept.
	/// </summary>
	private void HandleLegacyUpgradingState() {
		if (State == TransportEngineState.OBSOLETE_Upgrading) {
			State = TransportEngineState.Idle;
			var newItem = PrefabData<ItemManager>.Instance.GetItem(ItemData.m_upgradeItemId) as TransportItem;
			if (newItem != null)
				ItemData = newItem;
		}
	}

	/// <summary>
	/// Returns 1 when the location item is missing or has no entry for this prototype; a positive
	/// m_BuffDebuff picks the buff coefficient, zero or negative the debuff one.
	/// </summary>
	public float GetSpeedLocationFactor() {
		float result = 1;
		var locationItem = PrefabData<ItemManager>.Instance.GetItem(GameManager.LocationItemId) as LocationItem;
		if (locationItem == null) {
			Debug.LogError("Location Item is null");
			return result;
		}
		var transportBuffDebuff = locationItem.m_TranportBuffDebuffs.FirstOrDefault(i => i.m_ItemId == ItemData.m_itemId);
		if (transportBuffDebuff == null)
			return result;
		return transportBuffDebuff.m_BuffDebuff > 0 ? locationItem.m_BuffTransportSpeedCoeff : locationItem.m_DebuffTransportSpeedCoeff;
	}

	/// <summary>
	/// Same lookup as GetSpeedLocationFactor, but it picks the location's contract coefficients
	/// instead of the speed coefficients.
	/// </summary>
	public float GetContractTimeLocationFactor() {
		float result = 1;
		var locationItem = PrefabData<ItemManager>.Instance.GetItem(GameManager.LocationItemId) as LocationItem;
		if (locationItem == null) {
			Debug.LogError("Location Item is null");
			return result;
		}
		var transportBuffDebuff = locationItem.m_TranportBuffDebuffs.FirstOrDefault(i => i.m_ItemId == ItemData.m_itemId);
		if (transportBuffDebuff == null)
			return result;
		return transportBuffDebuff.m_BuffDebuff > 0 ? locationItem.m_BuffContractCoeff : locationItem.m_DebuffContractCoeff;
	}

	/// <summary>
	/// After an upgrade, max damage is recomputed from the new parameters, then slot size and
	/// inventory listeners are notified.
	/// </summary>
	private void Modification_UpgradeEvent(EngineModification sender) {
		m_DamageController.SetMaxDamage(Modification.Parameters.m_Durability);

		if (SlotSizeChange != null)
			SlotSizeChange(this);
		if (m_InventoryItemChanged != null)
			m_InventoryItemChanged(this);
	}

	/// <summary>
	/// Случайная награда за разборку (для сломанного паровоза - с множителем).
	/// </summary>
	public Pay CreateRandomDismantlePay() {
		// Broken or repairing engines use BrokenTechnicsDismantleFactor as the reward multiplier,
		// defaulting to 1; working engines use 1.
		float multiplier = (Broken) ? GameManager.Instance.m_globalParameters.GetFloat(GlobalParameters.Type.BrokenTechnicsDismantleFactor, 1f) : 1f;
		return new Pay {
			m_Items = DismantleRandomReward.CreateRandomRewardPay(multiplier, true)
		};
	}

	/// <summary>
	/// Linear scan of the prototype's wagon ids; it reads m_ItemData directly, without the null
	/// fallback of CompatibelWagonIds.
	/// </summary>
	public bool CheckWagonCompatibility(int wagonItemId) {
		for (int i = 0; i < m_ItemData.m_wagonIds.Length; i++) {
			if (m_ItemData.m_wagonIds[i] == wagonItemId)
				return true;
		}
		return false;
	}

	#region IDamageableTransport implementation

	public int CurrentDamage {
		get {
			return m_DamageController.CurrentDamage;
		}
	}

	public int MaxDamage {
		get {
			return m_DamageController.MaxDamage;
		}
	}

	public int CriticalDamage {
		get {
			return m_DamageController.CriticalDamage;
		}
	}

	public bool Damageable {
		get {
			return m_DamageController.Damageable;
		}
	}

	/// <summary>
	/// Delegated to the controller; any resulting change comes back through the forwarding handlers
	/// below.
	/// </summary>
	public void InflictDamage(int amount) {
		m_DamageController.InflictDamage(amount);
	}

	public void Heal(int amount) {
		m_DamageController.Heal(amount);
	}

	/// <summary>
	/// Re-raised with this engine as sender instead of the controller, so subscribers get the
	/// engine itself.
	/// </summary>
	private void DamageController_MaxDamageChangeEvent(object sender, int damage) {
		if (MaxDamageChangeEvent != null)
			MaxDamageChangeEvent(this, damage);
	}

	private void DamageController_DamageableChangeEvent(object sender, bool damageable) {
		if (DamageableChangeEvent != null)
			DamageableChangeEvent(this, damageable);
	}

	private void DamageController_CurrentDamageChangeEvent(object sender, int damage) {
		if (CurrentDamageChangeEvent != null)
			CurrentDamageChangeEvent(this, damage);
	}

	#endregion

	public Pay GetEnableAutohealPrice() {
		return ItemData.GetEnableAutohealPrice();
	}

	public Pay GetMaxUpgradeRewardPay() {
		return ItemData.GetMaxUpgradeRewardPay();
	}

	/// <summary>
	/// A reward exists only when the engine has upgrade levels and the prototype reward pay is not
	/// empty.
	/// </summary>
	public bool IsMaxUpgradeRewardExists() {
		return Modification.MaxLevel > 0 && !GetMaxUpgradeRewardPay().IsEmpty();
	}

	/// <summary>
	/// Received once the stored level reaches the max, e.g. max 5 and stored 5 gives true; with max
	/// 0 and stored 0 it is also true.
	/// </summary>
	public bool IsMaxUpgradeRewardReceived() {
		return ReceiveMaxUpgradeRewardModificationLevel >= Modification.MaxLevel;
	}

	public override string ToString()
	{
		return String.Format("[TransportEngine: Id={0} ItemId={1}]", Id, ItemData.m_itemId);
	}

	/// <summary>
	/// Compares engines for the default sorting.
	/// </summary>
	/// <returns>The comparison result.</returns>
	/// <param name="x">The first engine.</param>
	/// <param name="y">The second engine.</param>
	public static int CompareDefaut(TransportEngine x, TransportEngine y) {
		// Nulls sort first, then ascending prototype sort index, then ascending item id, then
		// higher modification level first; e.g. same item at levels 3 and 1 puts level 3 before
		// level 1.
		if (x == null)
			return y != null ? -1 : 0;
		else if (y == null)
			return x != null ? 1 : 0;

		if (x.ItemData.m_sortIndex != y.ItemData.m_sortIndex)
			return x.ItemData.m_sortIndex > y.ItemData.m_sortIndex ? 1 : -1;

		if (x.ItemData.m_itemId != y.ItemData.m_itemId)
			return x.ItemData.m_itemId > y.ItemData.m_itemId ? 1 : -1;

		if (x.Modification.Level != y.Modification.Level)
			return x.Modification.Level > y.Modification.Level ? -1 : 1;

		return 0;
	}
}
