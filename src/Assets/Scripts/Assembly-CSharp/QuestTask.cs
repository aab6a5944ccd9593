/*
 * Base for one quest step whose Value counter rises toward the item's TargetValue, with state
 * moving Initializing, Inactive, Active, Completed through Initialize, Activate and Complete.
 * Subclasses react in OnActivated and OnCompleted and raise the counter through IncreaseValue.
 * RapidComplete pays to fill the counter at once.
 */
using System;
using Drameren;

public abstract class QuestTask
{
	public event Action<QuestTask> Activated;

	public event Action<QuestTask> Accelerated;

	public event Action<QuestTask> Completed;

	public event Action<QuestTask> ValueChanged;

	public QuestTaskState State { get; private set; }

	public QuestTaskItem ItemData { get; protected set; }

	public int Value { get; protected set; }

	public int TargetValue
	{
		get
		{
			return ItemData.m_TargetCount;
		}
	}

	public Quest Quest { get; set; }

	public QuestTask(QuestTaskItem item)
	{
		State = QuestTaskState.Initializing;
		ItemData = item;
	}

	public void Initialize()
	{
		if (State == QuestTaskState.Initializing)
		{
			State = QuestTaskState.Inactive;
		}
	}

	public void Activate()
	{
		if (State == QuestTaskState.Inactive)
		{
			State = QuestTaskState.Active;
			OnActivated();
			if (this.Activated != null)
			{
				this.Activated(this);
			}
			// A task with a target of zero, or a restored value already at target, completes right
			// on activation.
			Complete();
		}
	}

	public void Complete()
	{
		if (State == QuestTaskState.Active && Value >= TargetValue)
		{
			State = QuestTaskState.Completed;
			OnCompleted();
			if (this.Completed != null)
			{
				this.Completed(this);
			}
		}
	}

	public void RapidComplete()
	{
		Pay fastDeliveryPrice = ItemData.GetFastDeliveryPrice();
		if (Tools.CheckWithdraw(fastDeliveryPrice, null, null, null, null, null))
		{
			int purchasedMoneyReal = PlayerProfileManager.Instance.PurchasedMoneyReal;
			Tools.Withdraw(fastDeliveryPrice, GameTransactionContextType.quest, (Quest == null || Quest.ItemData == null) ? 0 : Quest.ItemData.m_itemId);
			// Real money spent is measured as the change in purchased real money across the
			// withdrawal; with no owning quest, id 0 is reported.
			StatisticsManager.Instance.ReportQuestTaskAccelerate((Quest == null || Quest.ItemData == null) ? 0 : Quest.ItemData.m_itemId, ItemData.m_itemId, fastDeliveryPrice, UnityEngine.Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedMoneyReal));
			OnAccelerated();
			if (this.Accelerated != null)
			{
				this.Accelerated(this);
			}
			// Adds exactly the remaining amount, e.g. Value 3 with target 10 adds 7, which then
			// completes the task.
			IncreaseValue(TargetValue - Value);
		}
	}

	protected abstract void OnActivated();

	protected abstract void OnCompleted();

	protected void IncreaseValue()
	{
		IncreaseValue(1);
	}

	protected void IncreaseValue(int amount)
	{
		if (State == QuestTaskState.Active)
		{
			// ValueChanged fires before Complete, so the owning quest reports progress before the
			// task completion.
			Value += amount;
			if (this.ValueChanged != null)
			{
				this.ValueChanged(this);
			}
			Complete();
		}
	}

	protected virtual void OnAccelerated()
	{
	}

	public virtual void ShowGuide()
	{
		if (!RouteManager.Instance.SelectionModeActive)
		{
			GUIManager.Instance.m_Pointer.RemoveAllGuide();
			OnShowGuide();
		}
	}

	public virtual void OnShowGuide()
	{
	}
}
