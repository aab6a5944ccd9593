/*
 * Keeps one contract of a single type running while the quarter works. Tick, every five seconds,
 * starts the contract when it is missing, and the unregister event restarts it as soon as it
 * closes. Building, upgrading and destruction close the current contract without paying any
 * reward.
 */
using Drameren;

using UnityEngine;

public class ScienceQuarterLogic : BaseQuarterLogic
{
    public ScienceQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile quarterProfile) 
        : base(cityScreenLogic, quarterProfile)
    {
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
    /// The first contract id in the profile is used; an empty list gives 0.
    /// </summary>
    public int ContractItemId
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

    public override Contract ActiveContract
    {
        get
        {
        	// The contract is registered under the quarter's m_id, so it is found by that id.
        	return ContractManager.Instance.GetContract(m_id);
        }
    }

    public override bool InstantFinishContractEnabled { get { return false; } }

    public override bool ContractTimerDisplayEnabled { get { return false; } }

    public override void OnInstanceStart()
    {
    	base.OnInstanceStart();

		ContractManager.Instance.OnContractUnregister += OnContractUnregister;
    }

    private void OnContractUnregister(ContractManager sender, Contract contract)
    {
    	// Only this quarter's contract counts, and only while the quarter works, so no restart
    	// happens during upgrades.
    	if(State == QuarterState.Working && contract.Id == m_id)
    	{
    		StartActiveContract();
    	}
    }

    private const float REFRESH_INTERVAL = 5.0f;
    /// <summary>
    /// Defaults to zero, so the first working Tick starts a contract at once.
    /// </summary>
    private float m_NextRefreshTime;

    public override void Tick(float deltaTime)
    {
        base.Tick(deltaTime);

        if (State == QuarterState.Working)
        {
            // The refresh uses Time.time, so it happens at most once per REFRESH_INTERVAL of game
            // time.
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
        
    	FinishActiveContract();
        StartActiveContract();
    }

    public override void StartUpgrading()
    {
        base.StartUpgrading();

    	// No replacement starts here; the restart comes in FinishUpgrading.
    	FinishActiveContract();
    }

    public override void FinishUpgrading(bool rapid)
    {
        base.FinishUpgrading(rapid);

    	FinishActiveContract();
        StartActiveContract();
    }

    public override void Destroy()
    {
        base.Destroy();
        
    	FinishActiveContract();
    }

    //
    // Finish the current contract, doesn't matter if it's ended or not
    //
    private void FinishActiveContract()
    {
    	// This variant always discards the reward: the contract is completed and closed without
    	// collecting anything.
    	Contract contract = ActiveContract;
    	if(contract != null)
    	{
	        contract.CompleteExecution();
	        contract.Complete();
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
    		ContractItem contractItem = PrefabData<ItemManager>.Instance.GetItem(ContractItemId) as ContractItem;
    		if(contractItem != null)
    		{
    			// Using m_id as the contract id links the contract back to this quarter for
    			// ActiveContract.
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
		    	ContractManager.Instance.RegisterContract(contract);
		        contract.Execute();
    		}
    	}
    }
}
