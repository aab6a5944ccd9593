/*
 * Keeps one contract running at all times, choosing its contract item by mode. Startup mode
 * follows the end of construction for a set duration, Premium is bought for a set duration, and
 * Regular applies otherwise. Tick counts down the mode timer while the quarter works and, every
 * five seconds, starts a contract if none exists. The contract unregister event also restarts the
 * contract immediately. Building, upgrading and destruction close the current contract, and Store
 * and Restore persist the mode and its remaining time.
 */
using System;
using System.Collections.Generic;

using Drameren;

using UnityEngine;

public class LabQuarterLogic : BaseQuarterLogic
{
    public LabQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile quarterProfile) 
        : base(cityScreenLogic, quarterProfile)
    {
        // A next refresh time of zero lets the first working Tick start a contract at once.
        m_NextRefreshTime = 0.0f;

		CurrentMode = LabQuarterLogicMode.Regular;
        CurrentModeRemainingTime = 0.0f;
    }

    public LabQuarterLogicMode CurrentMode { get; private set; }
    public float CurrentModeRemainingTime { get; private set; }

    /// <summary>
    /// The first contract id in the profile is the regular contract. An empty list yields 0, and
    /// StartActiveContract then starts nothing unless the lookup returns a ContractItem.
    /// </summary>
    public int RegularContractItemId
    {
        get
        {
            if(m_item.m_contracts.Length > 0)
            {
                return m_item.m_contracts[0];
            }
            return 0;
        }
    }

    public int StartupContractItemId
    {
        get { return m_item.m_StartupContractItemId; }
    }

    public int PremiumContractItemId
    {
        get { return m_item.m_PremiumContractItemId; }
    }

    public override int ResourceId
    {
    	get { return 3285; }
    }

    public override bool Destroyable
    {
        get { return State == QuarterState.Working && Profile.m_BuildingZoneItemId != 0; }
    }

    /// <summary>
    /// Contracts started here carry the quarter's m_id as their id, which is how this lookup finds
    /// them. A missing manager yields no contract.
    /// </summary>
    public override Contract ActiveContract
    {
        get
        {
        	ContractManager contractManager = ContractManager.Instance;
        	if(contractManager != null)
        	{
        		return contractManager.GetContract(m_id);
        	}
        	return null;
        }
    }

    /// <summary>
    /// Contracts here are neither finished instantly nor shown with a timer.
    /// </summary>
    public override bool InstantFinishContractEnabled { get { return false; } }

    public override bool ContractTimerDisplayEnabled { get { return false; } }

    private const string KEY_CURRENT_MODE_REMAINING_TIME = "remaining_premium_time";
    private const string KEY_CURRENT_MODE = "mode";
    private const float REFRESH_INTERVAL = 5.0f;
    private float m_NextRefreshTime;

    public override void OnInstanceStart()
    {
    	base.OnInstanceStart();

		// Subscribes to unregistration so a closed contract is replaced straight away instead of
		// waiting for the next refresh.
		ContractManager.Instance.OnContractUnregister += OnContractUnregister;
    }

    public Pay GetActivatePremiumModePay()
    {
        return m_item.GetPremiumModePay();
    }

    public float GetStartupModeDuration()
    {
        return m_item.m_StartupModeDuration;
    }

    public float GetPremiumModeDuration()
    {
        return m_item.m_PremiumModeDuration;
    }

    /// <summary>
    /// Fails when Premium is already on, writing an error only if the caller passed a holder, and
    /// also fails when the premium price cannot be withdrawn.
    /// </summary>
    public bool CheckActivatePremiumMode(OptionalOut<GameError> error = null)
    {
        if (CurrentMode == LabQuarterLogicMode.Premium)
        {
            if(error != null)
            {
                error.Value = new GameError( GameErrorCode.QuarterPremiumModeAlreadyEnabled, null );
            }
            return false;
        }
        if(!Tools.CheckPayWithdraw(GetActivatePremiumModePay(), error))
        {
        	return false;
        }
        return true;
    }

    public bool ActivatePremiumMode(OptionalOut<GameError> error = null)
    {
        if (CheckActivatePremiumMode(error))
        {
        	// The price is withdrawn before the mode changes, so a successful call always pays.
        	Tools.Withdraw(GetActivatePremiumModePay(), GameTransactionContextType.quarter, m_item.m_itemId);

	    	CurrentMode = LabQuarterLogicMode.Premium;
	        // Each activation restarts the premium timer from the full duration.
	        CurrentModeRemainingTime = GetPremiumModeDuration();

	        Contract contract = ActiveContract;
	        // A running non-premium contract is finished with its reward collected, and a premium
	        // one replaces it. The mode is set first so StartActiveContract picks the premium
	        // item; StartActiveContract also returns early if a contract already exists.
	        if(contract != null && contract.ItemData.m_itemId != PremiumContractItemId)
	        {
	        	FinishActiveContract(RewardCollectionMode.Collect);
		        StartActiveContract();
	        }

			return true;
        }
        return false;
    }

    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);

        if (State == QuarterState.Working)
        {
            // Mode time elapses only while the quarter works. For example, 3 seconds left with a
            // deltaTime of 5 gives -2, so the mode drops to Regular and the timer clamps to 0. The
            // running contract is kept, and the regular one starts only once it ends.
            if (CurrentMode == LabQuarterLogicMode.Startup || CurrentMode == LabQuarterLogicMode.Premium)
            {
                CurrentModeRemainingTime -= deltaTime;
                if (CurrentModeRemainingTime <= 0)
                {
                    CurrentMode = LabQuarterLogicMode.Regular;
                    CurrentModeRemainingTime = 0;
                }
            }

            // The refresh uses Time.time rather than deltaTime, so it fires at most once per
            // REFRESH_INTERVAL of game time.
            if(Time.time >= m_NextRefreshTime)
            {
                if(ActiveContract == null)
                {
                    StartActiveContract();
                }
                m_NextRefreshTime = Time.time + REFRESH_INTERVAL;
            }
        }
    }

    public override void FinishBuilding(bool rapid)
    {
        base.FinishBuilding(rapid);
        
        // Startup mode is set before the restart so the new contract uses the startup contract
        // item.
        CurrentMode = LabQuarterLogicMode.Startup;
        CurrentModeRemainingTime = GetStartupModeDuration();

    	FinishActiveContract(RewardCollectionMode.Discard);
        StartActiveContract();
    }

    public override void StartUpgrading()
    {
        base.StartUpgrading();

    	// The contract is discarded without a replacement. Tick and OnContractUnregister start
    	// contracts only while the quarter works, so none runs during the upgrade.
    	FinishActiveContract(RewardCollectionMode.Discard);
    }

    public override void FinishUpgrading(bool rapid)
    {
        base.FinishUpgrading(rapid);

    	FinishActiveContract(RewardCollectionMode.Discard);
        StartActiveContract();
    }

    public override void Destroy()
    {
        base.Destroy();
        
    	FinishActiveContract(RewardCollectionMode.Discard);
    }

    /// <summary>
    /// Only this quarter's contract counts, and only while the quarter works.
    /// </summary>
    private void OnContractUnregister(ContractManager sender, Contract contract)
    {
    	if(State == QuarterState.Working && contract.Id == m_id)
    	{
    		StartActiveContract();
    	}
    }

    //
    // Finish the current contract, doesn't matter if it's ended or not
    //
    private enum RewardCollectionMode
    {
        /// <summary>
        /// Collect pays the reward silently and drops whatever exceeds inventory limits; Discard
        /// closes the contract without paying.
        /// </summary>
        Collect,
        Discard
    }
    /// <summary>
    /// Executes and completes the contract before any reward is collected, and closes it last, so
    /// the reward is paid from a completed contract.
    /// </summary>
    private void FinishActiveContract(RewardCollectionMode rewardCollectionMode)
    {
    	Contract contract = ActiveContract;
    	if(contract != null)
    	{
	        contract.CompleteExecution();
	        contract.Complete();
            if(rewardCollectionMode == RewardCollectionMode.Collect)
            {
                ContractRewardUtility.CollectContractReward(contract, Vector3.zero, ContractRewardCollectionDropMode.Silent, ContractRewardCollectionExcessMode.DiscardExcess);
            }
	        contract.Close();
	    }
    }

    //
    // Starts the active contract
    //
    private void StartActiveContract()
    {
    	if(ActiveContract == null)
    	{
		    ContractItem contractItem;

            // The contract item follows the current mode, which is why callers change the mode
            // before calling this method.
            if (CurrentMode == LabQuarterLogicMode.Startup)
            {
                contractItem = PrefabData<ItemManager>.Instance.GetItem(StartupContractItemId) as ContractItem;
            }
            else if(CurrentMode == LabQuarterLogicMode.Premium)
            {
                contractItem = PrefabData<ItemManager>.Instance.GetItem( PremiumContractItemId ) as ContractItem;
            }
            else
            {
                contractItem = PrefabData<ItemManager>.Instance.GetItem( RegularContractItemId ) as ContractItem;
            }

    		if(contractItem != null)
    		{
    			// The contract id is set to the quarter's m_id so ActiveContract can find it
    			// again.
    			ContractData contractData =
    				new ContractData
    				{
	    				m_Id = m_id,
	    				m_CityItemId = CityScreenLogic.CityItemId,
	    				m_CityQuarterId = m_id,
	    				m_ImageId = m_item.m_itemId,
	    				m_ContractItemId = contractItem.m_itemId,
	    			};
		    	Contract contract = new Contract(contractData);
		    	// Registering comes before Execute so the contract is known to the manager once it
		    	// runs.
		    	ContractManager.Instance.RegisterContract(contract);
		        contract.Execute();
    		}
    	}
    }

    public override void Store(Dictionary<string, object> gameData)
    {
        base.Store(gameData);

        gameData[KEY_CURRENT_MODE_REMAINING_TIME] = CurrentModeRemainingTime;
        // The mode is stored as its integer value.
        gameData[KEY_CURRENT_MODE] = (int)CurrentMode;
    }
    
    public override bool Restore(Dictionary<string, object> gameData)
    {
        bool result = base.Restore(gameData);
        
        // The remaining time is read first because the mode fallback below depends on it.
        CurrentModeRemainingTime = gameData.GetFloat( KEY_CURRENT_MODE_REMAINING_TIME, 0.0f );

        // A missing key yields int.MinValue, which is not a defined mode. In that case a positive
        // remaining time means Startup; for example, 12.5 seconds restores as Startup, while 0
        // restores as Regular.
        int modeInt = gameData.GetInt( KEY_CURRENT_MODE, int.MinValue );
        if (Enum.IsDefined(typeof(LabQuarterLogicMode), modeInt))
        {
            CurrentMode = (LabQuarterLogicMode)modeInt;
        }
        else if (CurrentModeRemainingTime > 0)
        {
            CurrentMode = LabQuarterLogicMode.Startup;
        }
        else
        {
            CurrentMode = LabQuarterLogicMode.Regular;
        }

        return result;
    }
}
