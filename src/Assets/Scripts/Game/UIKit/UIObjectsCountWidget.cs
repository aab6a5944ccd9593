/*
 * Shows how many of the bound item exist, as the prefix followed by the count, and keeps the label
 * current. A TransportItem is counted among the registered engines and a WagonItem among the
 * registered wagons, both by item id, while any other item reads its inventory slot amount. Before
 * the data changes, the widget unsubscribes from the old source's events. After the change it
 * refreshes and subscribes to the new source, whose register, unregister or amount-change events
 * each call Refresh.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIObjectsCountWidget : UIDataWidget<BaseItem>
{
	// Label for displaying current objects count
	[SerializeField]
	private UILabel						m_CountLabel;
	// Prefix to be shown with objects count
	[SerializeField]
	private string						m_CountPrefix;

	#region Public properties

	public UILabel CountLabel
	{
		get { return this.m_CountLabel; }
	}

	public string CountPrefix
	{
		get { return this.m_CountPrefix; }
	}

	#endregion

	// Callbacks

	// Refresh widget on data change
	protected override void OnDataChanging()
	{
		base.OnDataChanging();
		// This must run while Data still holds the old item, because FinishTrackingObject picks
		// which events to remove by the type and id of Data.
		FinishTrackingObject();
	}

	protected override void OnDataChanged()
	{
		base.OnDataChanged();
		Refresh();
		// Refreshing first puts the current count on the label even if no event ever fires for the
		// new item.
		StartTrackingObject();
	}

	/// <summary>
	/// For example, prefix "x" with a count of 3 gives "x3", and an empty prefix gives just "3".
	/// </summary>
	public void Refresh()
	{
		// Refresh label
		this.CountLabel.text = string.Format("{0}{1}", this.CountPrefix, GetCount());
	}

	/// <summary>
	/// Null data gives 0, and so does a missing inventory slot. Engines and wagons are counted by
	/// scanning the manager's full list for matching ids, so two engines of the same item give 2.
	/// </summary>
	public int GetCount()
	{
		// Get object count from manager
		if (this.Data == null)
		{
			return 0;
		}

		if (this.Data is TransportItem)
		{
			int count = 0;
			int itemId = (this.Data as TransportItem).m_itemId;
			List<TransportEngine> engines = TransportManager.Instance.Engines;

			for (int i = 0; i < engines.Count; i++)
			{
				if (engines[i].ItemData.m_itemId == itemId)
				{
					count++;
				}
			}

			return count;
		}
		else if (this.Data is WagonItem)
		{
			int count = 0;
			int itemId = (this.Data as WagonItem).m_itemId;
			List<TransportWagon> wagons = TransportManager.Instance.Wagons;

			for (int i = 0; i < wagons.Count; i++)
			{
				if (wagons[i].ItemData.m_itemId == itemId)
				{
					count++;
				}
			}

			return count;
		}
		else
		{
			// Anything that is neither an engine nor a wagon is treated as an inventory item and
			// looked up by its id.
			InventorySlot slot = InventoryManager.Instance.GetSlot(Data.m_itemId);

			if (slot != null)
			{
				return slot.Amount;
			}

			return 0;
		}
	}

	/// <summary>
	/// Subscribes to the same source that GetCount reads. If the manager or the slot is missing at
	/// this moment, no handler is attached, and the label changes only on the next data change.
	/// </summary>
	private void StartTrackingObject()
	{
		if (this.Data == null)
		{
			return;
		}

		if (this.Data is TransportItem)
		{
			TransportManager manager = TransportManager.Instance;

			if (manager != null)
			{
				manager.OnEngineRegister += this.TransportManager_EngineRegisterEvent;
				manager.OnEngineUnregister += this.TransportManager_EngineUnregisterEvent;
			}
		}
		else if (this.Data is WagonItem)
		{
			TransportManager manager = TransportManager.Instance;

			if (manager != null)
			{
				manager.OnWagonRegister += this.TransportManager_WagonRegisterEvent;
				manager.OnWagonUnregister += this.TransportManager_WagonUnregisterEvent;
			}
		}
		else
		{
			// Track slot amount changes
			InventoryManager manager = InventoryManager.Instance;

			if (manager != null)
			{
				InventorySlot slot = manager.GetSlot(Data.m_itemId);

				if (slot != null)
				{
					slot.OnAmountChange += Slot_AmountChangeEvent;
				}
			}
		}
	}

	/// <summary>
	/// Mirrors StartTrackingObject branch for branch so that each handler added there is removed
	/// here.
	/// </summary>
	private void FinishTrackingObject()
	{
		if (this.Data == null)
		{
			return;
		}

		if (this.Data is TransportItem)
		{
			TransportManager manager = TransportManager.Instance;

			if (manager != null)
			{
				manager.OnEngineRegister -= this.TransportManager_EngineRegisterEvent;
				manager.OnEngineUnregister -= this.TransportManager_EngineUnregisterEvent;
			}
		}
		else if (this.Data is WagonItem)
		{
			TransportManager manager = TransportManager.Instance;

			if (manager != null)
			{
				manager.OnWagonRegister -= this.TransportManager_WagonRegisterEvent;
				manager.OnWagonUnregister -= this.TransportManager_WagonUnregisterEvent;
			}
		}
		else
		{
			// Finish tracking slot amount changes
			InventoryManager manager = InventoryManager.Instance;

			if (manager != null)
			{
				// The slot is looked up again by id, so the handler is removed from whichever slot
				// the inventory returns at this point.
				InventorySlot slot = manager.GetSlot(Data.m_itemId);

				if (slot != null)
				{
					slot.OnAmountChange -= Slot_AmountChangeEvent;
				}
			}
		}
	}

	/// <summary>
	/// All five handlers ignore their argument and recount from scratch through Refresh.
	/// </summary>
	private void TransportManager_EngineRegisterEvent(TransportEngine obj)
	{
		Refresh();
	}

	private void TransportManager_EngineUnregisterEvent(TransportEngine obj)
	{
		Refresh();
	}

	private void TransportManager_WagonRegisterEvent(TransportWagon obj)
	{
		Refresh();
	}

	private void TransportManager_WagonUnregisterEvent(TransportWagon obj)
	{
		Refresh();
	}

	private void Slot_AmountChangeEvent(InventorySlot obj)
	{
		Refresh();
	}
}
