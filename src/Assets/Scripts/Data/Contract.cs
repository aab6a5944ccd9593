/*
 * Represents one contract and runs its lifecycle: Idle, then Executing, WaitingForComplete,
 * WaitingForClose and Closed, or from Idle through Restarting straight to WaitingForClose and
 * Closed. Prices and rewards come from the contract item's base values scaled by Factors, which
 * ContractFactorsCalculator derives from ContractData and the chosen transport. Tick counts down
 * RemainingTime, and the Rapid methods let the player pay to skip the rest of a timer. Events tell
 * listeners about each transition, and Store/Restore persist the object under a versioned "format"
 * key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Contract : IRapidObject, IStorable
{
	/// <summary>
	/// Saved data with no "format" key is read as this legacy version, while Store always writes
	/// version 1.
	/// </summary>
	private const int STORE_VERSION_LEGACY = 0;
	private const int STORE_VERSION_1 = 1;
	/// <summary>
	/// Set from GetFixedReward when execution completes, reduced by SubstractAssuredRewardPart, and
	/// saved under "assured_reward".
	/// </summary>
	private Drameren.Pay m_RemainingAssuredReward;

	/// <summary>
	/// Leaves ItemData null and State at its default, so Restore must succeed before Duration or
	/// any pricing member is used, because they all read ItemData.
	/// </summary>
	public Contract()
	{
		ContractData = new ContractData();
		Factors = new ContractFactors();
	}

	public Contract(ContractData data)
	{
		ContractData = data;
		Factors = ContractFactorsCalculator.Calculate(ContractData);
		State = ContractState.Idle;
		Id = ContractData.m_Id;
		// The cast gives null when the id resolves to an item that is not a ContractItem.
		ItemData = PrefabData<ItemManager>.Instance.GetItem(ContractData.m_ContractItemId) as ContractItem;
		RemainingTime = 0;
		RefreshFactors();
	}

	public ContractFactors Factors { get; protected set; }
	public ContractData ContractData { get; protected set; }
	public ContractState State { get; protected set; }
	public int Id { get; set; }
	public ContractItem ItemData { get; protected set; }
	public float RemainingTime { get; protected set; }
	/// <summary>
	/// Scaled by the current factors, e.g. m_duration 100 with a duration factor of 0.8 gives 80.
	/// </summary>
	public float Duration { get { return ItemData.m_duration * Factors.GetResultDurationFactor(); } }
	public int TransportDamage { get { return ItemData.m_TransportDamage; } }
	public bool InstantCompletedFlag { get; private set; }

	public event Action<Contract> OnRapidRestartingComplete;
	public event Action<Contract> OnRapidExecutionComplete;
	public event Action<Contract> OnExecuted;
	public event Action<Contract> OnExecutionComplete;
	public event Action<Contract> OnComplete;
	public event Action<Contract> OnClose;
	public event Action OnCloseRapidWindow;
	public event Action<float> OnUpdateTime;

// Public
	public void ApplyTransport( TransportProfile transportProfile )
	{
		// A null profile clears both the engine and the wagons.
		if( transportProfile != null )
			ApplyTransport( transportProfile.m_engine, transportProfile.m_wagons );
		else
			ApplyTransport( null, null );
	}

	public void ApplyTransport( TransportEngine engine, IEnumerable<TransportWagon> wagons )
	{
		if( engine != null )
		{
			ContractData.m_EngineId = engine.Id;
			ContractData.m_ImageId = engine.ItemData.m_itemId;
		}
		else
		{
			// Zero ids mark that no engine is assigned.
			ContractData.m_EngineId = 0;
			ContractData.m_ImageId = 0;
		}

		if( wagons != null )
			ContractData.m_WagonsIds = wagons.Where( arg => arg != null ).Select( arg => arg.Id ).ToList();
		else
			ContractData.m_WagonsIds = new List<int>(0);

		// Only takes effect while Idle, so changing the transport after the contract starts leaves
		// its factors unchanged.
		RefreshFactors();
	}

	public void RefreshFactors()
	{
		// Factors freeze once the contract leaves Idle, which keeps the duration and rewards of a
		// running contract fixed.
		if( State == ContractState.Idle )
		{
			Factors = ContractFactorsCalculator.Calculate( ContractData );
		}
	}

	/// <summary>
	/// Resource items that are transfer items scale by the fixed-reward factor, other resources by
	/// the start-pay factor, and non-resource items keep their amount. Entries that round to zero
	/// or less are dropped. For example, 10 units with factor 1.26 gives RoundToInt(12.6) = 13.
	/// </summary>
	public Drameren.Pay GetStartPrice()
	{
		Drameren.Pay basePrice = GetBaseStartPrice();
		float contractFactor = Factors.GetResultStartPayFactor();
		float resourceFactor = Factors.GetResultFixedRewardFactor();
		var pm = PrefabData<ItemManager>.Instance;

		List<ItemPrice> itemPrices;
		if( basePrice.m_Items != null )
		{
			itemPrices = new List<ItemPrice>(2);
			foreach( var itemPrice in basePrice.m_Items )
			{
				int rewardAmount;
				bool isResource = pm.GetItem(itemPrice.m_ItemId) as ResourceItem != null;
				if( isResource )
				{
					bool isTransferItem = ItemData.m_TransferItemsIds.Contains(itemPrice.m_ItemId);
					if( isTransferItem )
						rewardAmount = Mathf.RoundToInt( itemPrice.m_Amount * resourceFactor );
					else
						rewardAmount = Mathf.RoundToInt( itemPrice.m_Amount * contractFactor );
				}
				else
				{
					rewardAmount = itemPrice.m_Amount;
				}

				if( rewardAmount > 0 )
					itemPrices.Add( new ItemPrice( itemPrice.m_ItemId, rewardAmount ) );
			}
		}
		else
		{
			itemPrices = new List<ItemPrice>(0);
		}

		// Money scales by the start-pay factor, while experience is copied unscaled.
		return new Drameren.Pay()
		{
			m_GameMoney = Mathf.RoundToInt( basePrice.m_GameMoney * contractFactor ),
			m_RealMoney = Mathf.RoundToInt( basePrice.m_RealMoney * contractFactor ),
			m_Experience = basePrice.m_Experience,
			m_Items = itemPrices
		};
	}

	/// <summary>
	/// Subclasses can override this to supply a different base start price.
	/// </summary>
	protected virtual Drameren.Pay GetBaseStartPrice()
	{
		return ItemData.GetStartPrice();
	}

	/// <summary>
	/// Unlike GetStartPrice, every resource item here scales by the fixed-reward factor;
	/// non-resource items and experience stay unscaled.
	/// </summary>
	public virtual Drameren.Pay GetFixedReward()
	{
		Drameren.Pay basePrice = ItemData.GetAssuredReward();
		float factor = Factors.GetResultFixedRewardFactor();
		var pm = PrefabData<ItemManager>.Instance;

		List<ItemPrice> itemPrices;
		if( basePrice.m_Items != null )
		{
			itemPrices = new List<ItemPrice>(2);
			foreach( var itemPrice in basePrice.m_Items )
			{
				int rewardAmount;
				bool isResource = pm.GetItem(itemPrice.m_ItemId) as ResourceItem != null;
				if( isResource )
					rewardAmount = Mathf.RoundToInt( itemPrice.m_Amount * factor );
				else
					rewardAmount = itemPrice.m_Amount;

				if( rewardAmount > 0 )
					itemPrices.Add( new ItemPrice( itemPrice.m_ItemId, rewardAmount ) );
			}
		}
		else
		{
			itemPrices = new List<ItemPrice>(0);
		}

		return new Drameren.Pay()
		{
			m_GameMoney = Mathf.RoundToInt( basePrice.m_GameMoney * factor ),
			m_RealMoney = Mathf.RoundToInt( basePrice.m_RealMoney * factor ),
			m_Experience = basePrice.m_Experience,
			m_Items = itemPrices
		};
	}

	public Drameren.Pay GetRapidCompletePrice()
	{
		// The fast-complete price is multiplied by its factor before EvaluateRapidPrice weighs it
		// against the remaining time and the full Duration.
		return Drameren.Tools.EvaluateRapidPrice(
			Drameren.Pay.Multiply( ItemData.GetFastCompletePrice(), Factors.GetFastCompletePriceFactor(), 1.0f ),
			RemainingTime,
			Duration,
			ItemData.m_AccelerateAlwaysByMoney );
	}

	public Drameren.Pay GetRapidRestartingPrice()
	{
		// Not scaled by factors or by the remaining time.
		return ItemData.GetFastDeliveryPrice();
	}

	public virtual void Execute()
	{
		if( State == ContractState.Idle )
		{
			State = ContractState.Executing;
			// The timer starts at Duration under the factors as they are at this moment.
			RemainingTime = Duration;
			if( OnExecuted != null )
				OnExecuted( this );
		}
	}

	/// <summary>
	/// Moves Idle to Restarting with the delivery time as the timer; unlike Execute, it raises no
	/// event.
	/// </summary>
	public void RestartContract()
	{
		if( State == ContractState.Idle )
		{
			State = ContractState.Restarting;
			RemainingTime = ItemData.m_deliveryTime;
		}
	}

	public void CompleteExecution()
	{
		if( State == ContractState.Executing )
		{
			RemainingTime = 0f;
			State = ContractState.WaitingForComplete;
			// The assured reward is captured here, before the event fires, so listeners already
			// see the full remaining reward.
			GenerateRemainingAssuredReward();
			if( OnExecutionComplete != null )
				OnExecutionComplete( this );
		}
	}

	/// <summary>
	/// Has no state guard. It sets WaitingForClose itself so that the guard in Close passes.
	/// </summary>
	public void CompleteRestarting()
	{
		MessageManager.Instance.EnqueueMessage( new PushMessageContract( this, PushMessageContract.PushMessageContractType.Restart ) );
		State = ContractState.WaitingForClose;
		Close();
	}

	public bool RapidCompleteExecution( bool withdrawPrice = true )
	{
		if( State == ContractState.Executing )
		{
			var price = GetRapidCompletePrice();

			// With withdrawPrice false only this check is skipped; the price is still withdrawn
			// below. Rapid is passed to CheckWithdraw as a callback.
			bool canComplete = !withdrawPrice || Drameren.Tools.CheckWithdraw(
				price,
				"shop_purpose_rapid_contract",
				ItemData.m_itemNameKey,
				() => Rapid() );
			if( canComplete )
			{
				// The change in PurchasedMoneyReal across the withdrawal is reported as an
				// absolute amount.
				var oldPurchasedMoneyReal = PlayerProfileManager.Instance.PurchasedMoneyReal;
				Drameren.Tools.Withdraw(
					price,
					GameTransactionContextType.contract,
					ItemData.m_itemId );
				StatisticsManager.Instance.ReportContractAccelerate(
					ItemData.m_itemId,
					price,
					Mathf.Abs( PlayerProfileManager.Instance.PurchasedMoneyReal - oldPurchasedMoneyReal ) );
				// Must be set before the contract reaches Complete, which reads it to skip the
				// completion push message.
				InstantCompletedFlag = true;
				if( OnRapidExecutionComplete != null )
					OnRapidExecutionComplete( this );
				// Listeners get OnRapidExecutionComplete first, then OnExecutionComplete from
				// inside this call, and finally OnCloseRapidWindow.
				CompleteExecution();
				InvokeOnCloseRapidWindow();
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Always charges the player. On success it goes directly to WaitingForClose and Close,
	/// bypassing CompleteRestarting, so no Restart push message is queued.
	/// </summary>
	public bool RapidRestarting()
	{
		if( State == ContractState.Restarting )
		{
			var price = GetRapidRestartingPrice();

			if( Drameren.Tools.CheckWithdraw( price,
				"shop_purpose_rapid_contract",
				ItemData.m_itemNameKey,
				() => Rapid() ) )
			{
				var poldPurchasedMoneyReal = PlayerProfileManager.Instance.PurchasedMoneyReal;
				Drameren.Tools.Withdraw( price, GameTransactionContextType.contract, ItemData.m_itemId );
				StatisticsManager.Instance.ReportAirContractRefresh( 
					price,
					Mathf.Abs( PlayerProfileManager.Instance.PurchasedMoneyReal - poldPurchasedMoneyReal ) );
				InvokeOnRapidRestartingComplete();
				State = ContractState.WaitingForClose;
				Close();
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}

	public void Complete()
	{
		// Leaves the contract in WaitingForClose; a separate Close call is needed to reach Closed.
		if( State == ContractState.WaitingForComplete )
		{
			if( !InstantCompletedFlag )
				MessageManager.Instance.EnqueueMessage( new PushMessageContract( this, PushMessageContract.PushMessageContractType.Complete ) );
			State = ContractState.WaitingForClose;
			if( OnComplete != null )
				OnComplete( this );
		}
	}

	public void Close()
	{
		if( State == ContractState.WaitingForClose )
		{
			// Pending messages are discarded by the contract Id.
			MessageManager.Instance.DiscardMessage( Id );
			State = ContractState.Closed;
			if( OnClose != null )
				OnClose( this );
		}
	}

	/// <summary>
	/// Has no state guard, so OnClose fires again even if the contract is already Closed.
	/// </summary>
	public void ForcedClose()
	{
		MessageManager.Instance.DiscardMessage( Id );
		State = ContractState.Closed;
		if( OnClose != null )
			OnClose(this);
	}

	public virtual void Tick( float deltaTime )
	{
		switch( State )
		{
			case ContractState.Executing:
				// While contract timers are disabled the time does not decrease, but the zero
				// check below still runs. A timer already at zero therefore still completes.
				if( LogicTimeManager.Instance.ContractTimerEnabled )
					RemainingTime -= deltaTime;
				if( RemainingTime <= 0f )
					CompleteExecution();
				if( OnUpdateTime != null )
					OnUpdateTime( RemainingTime );
				break;
			case ContractState.Restarting:
				if( LogicTimeManager.Instance.ContractTimerEnabled )
					RemainingTime -= deltaTime;
				// CompleteRestarting does not reset RemainingTime, so OnUpdateTime can receive a
				// negative value, e.g. 0.5 remaining with a delta of 1 reports -0.5. Other states
				// are ignored by Tick.
				if( RemainingTime <= 0f )
					CompleteRestarting();
				if( OnUpdateTime != null )
					OnUpdateTime( RemainingTime );
				break;
		}
	}

	public Drameren.Pay GetRemainingAssuredReward()
	{
		return m_RemainingAssuredReward;
	}

	private void GenerateRemainingAssuredReward()
	{
		m_RemainingAssuredReward = GetFixedReward();
	}

	public void SubstractAssuredRewardPart( Drameren.Pay reward )
	{
		// The remainder is whatever Drameren.Pay.Substract returns for the two values.
		m_RemainingAssuredReward = Drameren.Pay.Substract( m_RemainingAssuredReward, reward );
	}

	public List<Reward> GenerateRandomReward()
	{
		// Every generated part is reported to statistics before the list is returned.
		var res = ItemData.m_completeRewards.CreateRandomReward( Factors.GetResultRandomRewardFactor(), false );
		foreach( var pricePart in res )
			StatisticsManager.Instance.ReportDropRandomPart( pricePart.m_ItemId, pricePart.m_Amount );
		return res;
	}

	public CityReputation GetReputationReward()
	{
		// A city id of 0 means no city, so no reputation is given.
		if( ContractData.m_CityItemId != 0 )
		{
			// Uses a freshly computed fixed reward, not the remaining assured reward.
			Drameren.Pay reward = GetFixedReward();
			if( reward.m_Items != null )
			{
				int reputation = Drameren.Tools.GetReputationAmount(
					ContractData.m_CityItemId, reward.m_Items, Factors.GetResultReputationFactor() );
				if( reputation > 0 )
				{
					return new CityReputation()
					{
						CityItemId = ContractData.m_CityItemId,
						Amount = reputation
					};
				}
			}
		}

		// Also returned when the reward has no items or the computed reputation is not positive.
		return null;
	}

// IRapidObject
	public int ID { get { return ItemData.m_itemId; } }
	public bool Rapid()
	{
		switch( State )
		{
			// Calls RapidCompleteExecution with its default, so the price check applies.
			case ContractState.Executing: return RapidCompleteExecution();
			case ContractState.Restarting: return RapidRestarting();
			default: return false;
		}
	}

	public float Timer { get { return RemainingTime; } }
	public Drameren.Pay RapidPrice
	{
		get
		{
			switch( State )
			{
				case ContractState.Executing: return GetRapidCompletePrice();
				case ContractState.Restarting: return GetRapidRestartingPrice();
				// States other than Executing and Restarting fall back to the complete price.
				default: return GetRapidCompletePrice();
			}
		}
	}

	public string TitleLabel
	{
		get
		{
			if( State == ContractState.Restarting )
				return LocMan.GetStr("fast_restart_contract_window_caption");
			return LocMan.GetStr("fast_complete_contract_window_caption");
		}
	}

	public string TimerLabel { get { return LocMan.GetStr("fast_complete_contract_time_label"); } }
	public string PriceLabel { get { return LocMan.GetStr("fast_complete_contract_price_label"); } }
	protected void InvokeOnCloseRapidWindow()
	{
		if( OnCloseRapidWindow != null )
			OnCloseRapidWindow();
	}

	protected void InvokeOnRapidRestartingComplete()
	{
		if( OnRapidRestartingComplete != null )
			OnRapidRestartingComplete(this);
	}

// IStorable

	public virtual void Store( Dictionary<string, object> gameData )
	{
		// Copies Id into ContractData first so the saved profile carries the current Id.
		ContractData.m_Id = Id;
		gameData["format"] = STORE_VERSION_1;
		gameData["type"] = "Contract";
		gameData["id"] = Id;
		gameData["item_id"] = ItemData.m_itemId;
		gameData["remaining_time"] = RemainingTime;
		gameData["state"] = (int)State;
		gameData["assured_reward"] = m_RemainingAssuredReward.Store();
		gameData["factors"] = Factors.Store();
		gameData["profile"] = ContractData.Store();
	}

	public virtual bool Restore( Dictionary<string, object> gameData )
	{
		int version = gameData.GetInt( "format", STORE_VERSION_LEGACY );
		switch( version )
		{
			case STORE_VERSION_1: return RestoreVersion1( gameData );
			case STORE_VERSION_LEGACY: return RestoreLegacy( gameData );
			// An unknown format version makes the restore fail.
			default: return false;
		}
	}

	private bool RestoreLegacy( Dictionary<string, object> gameData )
	{
		// A missing or negative id makes the restore fail.
		Id = gameData.GetInt( "id", int.MinValue );
		if( Id < 0 )
			return false;

		ItemData = PrefabData<ItemManager>.Instance.GetItem( gameData.GetInt( "item_id", int.MinValue ) ) as ContractItem;
		if( ItemData == null )
			return false;

		var state = gameData.GetInt( "state", -1 );
		if( System.Enum.IsDefined( typeof( ContractState ), state ) )
			State = (ContractState)state;
		else
			return false;

		ContractData = new ContractData();
		ContractData.Restore( gameData.GetData( "contract_data" ) );
		ContractData.m_CityItemId = gameData.GetInt( "cityItemId", 0 );

		float rewardFactor = gameData.GetFloat( "reward_factor", 1f );
		float startFactor = gameData.GetFloat( "start_factor", 1f );
		float durationFactor = gameData.GetFloat( "duration_factor", 1f );
		float durationFactorEngine = gameData.GetFloat( "duration_factor_engine", 1f );
		float durationFactorQuarter = gameData.GetFloat( "duration_factor_quarter", 1f );
		float repFactorQuarter = gameData.GetFloat( "rep_factor_quarter", 1f );
		float randomRewardFactor = gameData.GetFloat( "random_reward_factor", 1f );

		// Missing keys default each factor to 1, and two of the constructor slots are fixed at 1.
		Factors = new ContractFactors(
			startFactor,
			rewardFactor,
			randomRewardFactor,
			durationFactorEngine,
			1.0f,
			durationFactorQuarter,
			repFactorQuarter,
			durationFactor,
			1f );

		m_RemainingAssuredReward = new Drameren.Pay();
		if( !m_RemainingAssuredReward.Restore( gameData.GetData( "assured_reward" ) ) )
			return false;

		float remainingTime = gameData.GetFloat( "remaining_time", 0f );
		float restartRemainingTime = gameData.GetFloat( "restart_remain_time", 0f );

		// A positive restart timer wins, e.g. restart_remain_time 30 with remaining_time 90
		// restores 30.
		if( restartRemainingTime > 0f )
			RemainingTime = restartRemainingTime;
		else
			RemainingTime = remainingTime;

		return true;
	}

	/// <summary>
	/// Unlike the legacy path it does not check the id. Fields set before a failing step keep their
	/// new values when it returns false.
	/// </summary>
	private bool RestoreVersion1( Dictionary<string, object> data )
	{
		Id = data.GetInt( "id", int.MinValue );
		ItemData = PrefabData<ItemManager>.Instance.GetItem( data.GetInt( "item_id", int.MinValue ) ) as ContractItem;
		if( ItemData == null )
			return false;

		RemainingTime = data.GetFloat( "remaining_time", 0f );

		int state = data.GetInt( "state", -1 );
		if( System.Enum.IsDefined( typeof( ContractState ), state ) )
			State = (ContractState)state;
		else
			return false;

		m_RemainingAssuredReward = new Drameren.Pay();
		if( !m_RemainingAssuredReward.Restore( data.GetData( "assured_reward" ) ) )
			return false;

		Factors = new ContractFactors();
		if( !Factors.Restore( data.GetData( "factors" ) ) )
			return false;

		ContractData = new ContractData();

		if( !ContractData.Restore( data.GetData( "profile" ) ) )
			return false;

		// The top-level id overrides whatever id the restored profile held.
		ContractData.m_Id = Id;
		return true;
	}

	public ItemPrice GetResourcesForSell()
	{
		var remainingPrice = GetRemainingAssuredReward();
		// The first resource entry of the remaining assured reward, or null if there is none.
		return remainingPrice.GetFirstItemPrice<ResourceItem>();
	}

	public int GetSellRewardSilver()
	{
		ItemPrice pay = GetResourcesForSell();
		if( pay != null )
		{
			ResourceItem resourceItem = PrefabData<ItemManager>.Instance.GetItem( pay.m_ItemId ) as ResourceItem;
			if( resourceItem != null )
				return pay.m_Amount * resourceItem.m_SellPriceMoneyGame;
		}

		return 0;
	}

	/// <summary>
	/// Only the transport types 1, 2 and 3 count as transport contracts.
	/// </summary>
	public bool IsTransportContract()
	{
		int transportType = ItemData.m_transportType;
		return transportType == 1 ||
			transportType == 2 ||
			transportType == 3;
	}
}
