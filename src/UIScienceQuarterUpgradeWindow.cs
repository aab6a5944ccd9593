/*
 * Extends the quarter upgrade window for a science quarter. After the base window opens, it looks
 * up the first contract attached to the quarter's next upgrade item. It then shows that contract's
 * reward and duration in the window's resource widget and timer.
 */
using UnityEngine;
using System.Linq;

public class UIScienceQuarterUpgradeWindow : UIQuarterUpgradeWindow 
{
	// ========================================================================
	// Attributes
	// ========================================================================
	[SerializeField] private UIResourceWidget m_ContractResource;
	
	[SerializeField] private UITimer m_ContractTimer;

	// ========================================================================
	// Methods
	// ========================================================================
	public UIResourceWidget ContractResource
	{
		get
		{
			return m_ContractResource;
		}
	}
	
	// ========================================================================
	public UITimer ContractTimer
	{
		get
		{
			return m_ContractTimer;
		}
	}

	// ========================================================================
	/// <summary>
	/// Called after window has been opened
	/// </summary>
	// ========================================================================
	protected override void OnOpened(object context)
	{
		base.OnOpened(context);
		
		// Check input data
		if (m_quarter != null && m_quarter.m_itemNextUpgrade != null)
		{
			// Only the first contract id is used. With an empty contract list, FirstOrDefault
			// gives 0.
			int contractId = Enumerable.FirstOrDefault(m_quarter.m_itemNextUpgrade.m_contracts);
			ContractItem contractItem = PrefabData<ItemManager>.Instance.GetItem(contractId) as ContractItem;
			
			// The as cast yields null when the id does not resolve to a ContractItem; the reward
			// widget and timer are then left untouched.
			if (contractItem != null)
			{
				// Resources
				ContractResource.DisplayContractReward(contractItem, string.Empty);
				
				// Timer properties
				ContractTimer.CaptionLabel.text = LocMan.GetStr("science_quarter_timer_caption");
				// Passes the contract's fixed duration, not a countdown of a running contract.
				ContractTimer.UpdateTime(contractItem.m_duration);
			}
		}
	}
}
