using System;
using Drameren;

/// An owned object that breaks and is repaired for a price over a time.
public interface IRepairableItem : IInventoryItem
{
	event Action<IRepairableItem, RepairState> OnRepairStateChange;

	new BaseItem Item { get; }

	RepairState RepairState { get; }

	float RepairDuration { get; }

	Pay RepairPrice { get; }

	Pay RapidRepairPrice { get; }

	float RemainingTime { get; }

	bool CanStartRepairing();

	bool CheckStartRepairing(Action continueAction);

	void StartRepairing();

	bool CanRapidFinishRepairing();

	bool CheckRapidFinishRepairing();

	void RapidFinishRepairing();
}
