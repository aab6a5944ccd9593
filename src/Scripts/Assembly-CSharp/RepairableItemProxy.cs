using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;

/// <summary>
/// Группа одинаковых объектов в одном состоянии ремонта, показываемая одной панелью.
/// Действия применяются к первому объекту группы.
/// </summary>
public sealed class RepairableItemProxy : IRepairableItem
{
	public RepairableItemProxy()
	{
		RepairableItems = new List<IRepairableItem>();
	}

	public List<IRepairableItem> RepairableItems { get; private set; }

	private IRepairableItem First { get { return RepairableItems.First(); } }

	public event Action<IRepairableItem, RepairState> OnRepairStateChange;
	public event Action<IInventoryItem> OnRefresh;

	public BaseItem Item { get { return First.Item; } }
	public string Name { get { return LocMan.GetStr(Item.m_itemNameKey); } }
	public int Amount { get { return RepairableItems.Count; } }
	public bool Usable { get { return false; } }
	public bool Occupied { get { return First.Occupied; } }
	public bool Exploitable { get { return First.Exploitable; } }
	public ItemPrice Use() { return null; }
	public RepairState RepairState { get { return First.RepairState; } }
	public float RepairDuration { get { return First.RepairDuration; } }
	public Pay RepairPrice { get { return First.RepairPrice; } }
	public Pay RapidRepairPrice { get { return First.RapidRepairPrice; } }
	public float RemainingTime { get { return RepairableItems.Min(i => i.RemainingTime); } }
	public bool CanStartRepairing() { return First.CanStartRepairing(); }
	public bool CheckStartRepairing(Action continueAction) { return First.CheckStartRepairing(continueAction); }
	public void StartRepairing() { First.StartRepairing(); }
	public bool CanRapidFinishRepairing() { return First.CanRapidFinishRepairing(); }
	public bool CheckRapidFinishRepairing() { return First.CheckRapidFinishRepairing(); }
	public void RapidFinishRepairing() { First.RapidFinishRepairing(); }

	private void OnItemRepairStateChange(IRepairableItem item, RepairState state)
	{
		if (OnRepairStateChange != null)
			OnRepairStateChange(this, state);
		if (OnRefresh != null)
			OnRefresh(this);
	}

	/// <summary>Группирует по предмету и состоянию ремонта</summary>
	public static List<RepairableItemProxy> GroupByItem(IEnumerable<IRepairableItem> items)
	{
		var result = new List<RepairableItemProxy>();
		foreach (var item in items)
		{
			var proxy = result.FirstOrDefault(p => p.Item == item.Item && p.RepairState == item.RepairState);
			if (proxy == null)
			{
				proxy = new RepairableItemProxy();
				result.Add(proxy);
			}
			proxy.RepairableItems.Add(item);
			item.OnRepairStateChange += proxy.OnItemRepairStateChange;
		}
		return result;
	}
}
