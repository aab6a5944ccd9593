/*
 * Tracks one quest built from a QuestItem, with its array of QuestTask objects and a state that
 * moves through Initializing, Inactive, Active, Completed and Closed. Restore must run first,
 * since it builds the tasks. Activate then starts the tasks and subscribes to their events. The
 * task events come back out as the quest's own Progressed, TaskCompleted and TaskAccelerated
 * events. Complete fires once every task is done and drops those subscriptions, and Close or
 * ForceClose ends the quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public sealed class Quest : IComparable<Quest>
{
	public event Action<Quest> Activated;

	public event Action<Quest> Completed;

	public event Action<Quest> Closed;

	public event Action<Quest> Progressed;

	public event Action<Quest, QuestTask> TaskAccelerated;

	public event Action<Quest, QuestTask> TaskCompleted;

	public QuestItem ItemData { get; private set; }

	public QuestState State { get; private set; }

	public QuestTask[] Tasks { get; private set; }

	public QuestTask PrimaryTask
	{
		get
		{
			// The first task still in progress is the one shown; when none is active, for example
			// all completed, the last task is used, and null comes back only when Tasks is empty.
			return Tasks.FirstOrDefault((QuestTask arg) => arg.State == QuestTaskState.Active) ?? Tasks.LastOrDefault();
		}
	}

	public Quest[] ParentQuests { get; set; }

	public long Timestamp { get; private set; }

	public bool DiscardFlag { get; private set; }

	public Quest(QuestItem item, QuestTask[] _Tasks)
	{
		Tasks = _Tasks;
		State = QuestState.Initializing;
		ItemData = item;
	}

	public Quest(QuestItem item)
	{
		State = QuestState.Initializing;
		ItemData = item;
	}

	/// <summary>
	/// Works only while Initializing and returns false afterwards, so a quest is restored once. A
	/// saved active quest comes back Inactive with its Timestamp kept, so a later Activate resumes
	/// it without restamping.
	/// </summary>
	public bool Restore(Dictionary<string, object> data)
	{
		if (State == QuestState.Initializing)
		{
			if (data != null)
			{
				// A closed quest saves only this flag, so it gets an empty task array and the rest
				// of the data is ignored.
				bool num = data.GetInt("closed") != 0;
				if (num)
				{
					Tasks = new QuestTask[0];
					State = QuestState.Closed;
				}
				else
				{
					DiscardFlag = data.GetInt("discard") != 0;
					Tasks = QuestTaskBuilder.Build(ItemData.m_TaskItemIds).ToArray();
					Timestamp = data.GetLong("timestamp");
					Dictionary<string, object> tasksData = data.GetData("tasks");
					foreach (QuestTask questTask in Tasks)
					{
						// Saved task values are applied while the tasks are still Initializing,
						// before Initialize moves them to Inactive; entries are keyed by each
						// task's item id, as Store writes them.
						IStorable storable = questTask as IStorable;
						if (storable != null)
						{
							storable.Restore(tasksData.GetData(questTask.ItemData.m_itemId.ToString()));
						}
					}
					foreach (QuestTask questTask in Tasks)
					{
						questTask.Initialize();
					}
					if (data.GetInt("completed") != 0)
					{
						State = QuestState.Completed;
					}
					else
					{
						State = QuestState.Inactive;
					}
				}
			}
			else
			{
				Tasks = QuestTaskBuilder.Build(ItemData.m_TaskItemIds).ToArray();
				foreach (QuestTask questTask in Tasks)
				{
					questTask.Initialize();
				}
				State = QuestState.Inactive;
			}
			foreach (QuestTask questTask in Tasks)
			{
				questTask.Quest = this;
			}
			return true;
		}
		return false;
	}

	public void ForceClose()
	{
		UnityEngine.Debug.LogError("ForceClose " + ItemData.m_itemId);
		State = QuestState.Closed;
		if (this.Closed != null)
		{
			this.Closed(this);
		}
	}

	public void Activate()
	{
		if (State == QuestState.Inactive)
		{
			State = QuestState.Active;
			// A timestamp restored from saved data is kept, so only the first activation records
			// the current UTC ticks.
			if (Timestamp <= 0)
			{
				Timestamp = DateTime.UtcNow.Ticks;
			}
			// Tasks are activated before the quest subscribes, so a task completing inside its own
			// Activate raises nothing here; the Complete call at the end catches the case where
			// every task is already done.
			for (int i = 0; i < Tasks.Length; i++)
			{
				Tasks[i].Activate();
			}
			for (int j = 0; j < Tasks.Length; j++)
			{
				Tasks[j].ValueChanged += OnTaskValueChanged;
				Tasks[j].Completed += OnTaskCompleted;
				Tasks[j].Accelerated += OnTaskAccelerated;
			}
			if (this.Activated != null)
			{
				this.Activated(this);
			}
			Complete();
		}
	}

	public void Complete()
	{
		// All() is true for an empty array, so an active quest with no tasks completes at once.
		if (State == QuestState.Active && Tasks.All((QuestTask t) => t.State == QuestTaskState.Completed))
		{
			State = QuestState.Completed;
			for (int i = 0; i < Tasks.Length; i++)
			{
				Tasks[i].ValueChanged -= OnTaskValueChanged;
				Tasks[i].Completed -= OnTaskCompleted;
				Tasks[i].Accelerated -= OnTaskAccelerated;
			}
			if (this.Completed != null)
			{
				this.Completed(this);
			}
		}
	}

	/// <summary>
	/// Only a Completed or Initializing quest closes here; calls while Inactive or Active do
	/// nothing.
	/// </summary>
	public void Close()
	{
		if (State == QuestState.Completed)
		{
			State = QuestState.Closed;
			if (this.Closed != null)
			{
				this.Closed(this);
			}
		}
		else if (State == QuestState.Initializing)
		{
			State = QuestState.Closed;
			if (this.Closed != null)
			{
				this.Closed(this);
			}
		}
	}

	/// <summary>
	/// Listeners get Progressed, then TaskCompleted, before any quest Completed event that the
	/// final Complete call may raise.
	/// </summary>
	private void OnTaskCompleted(QuestTask task)
	{
		if (this.Progressed != null)
		{
			this.Progressed(this);
		}
		if (this.TaskCompleted != null)
		{
			this.TaskCompleted(this, task);
		}
		Complete();
	}

	private void OnTaskAccelerated(QuestTask task)
	{
		if (this.TaskAccelerated != null)
		{
			this.TaskAccelerated(this, task);
		}
	}

	private void OnTaskValueChanged(QuestTask task)
	{
		if (this.Progressed != null)
		{
			this.Progressed(this);
		}
	}

	public List<Drop> CreateDrop()
	{
		List<Drop> list = new List<Drop>();
		list.Add(new GameMoneyDrop(ItemData.m_RewardGameMoney, GameTransactionContextType.quest, ItemData.m_itemId));
		list.Add(new RealMoneyDrop(ItemData.m_RewardRealMoney, GameTransactionContextType.quest, ItemData.m_itemId));
		// Experience is granted only at the default location; the other rewards are added
		// everywhere, zero amounts included.
		if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
		{
			list.Add(new ExperienceDrop(ItemData.m_RewardExperience));
		}
		list.Add(new ReputationDrop(ItemData.m_RewardReputation, ItemData.m_LinkedObjectId));
		ItemPrice[] rewardItems = ItemData.m_RewardItems;
		foreach (ItemPrice itemPrice in rewardItems)
		{
			list.Add(new ItemDrop(itemPrice.m_Amount, itemPrice.m_ItemId, false, GameTransactionContextType.quest, ItemData.m_itemId));
		}
		return list;
	}

	public void Store(Dictionary<string, object> data)
	{
		if (State == QuestState.Closed)
		{
			data["closed"] = 1;
			return;
		}
		Dictionary<string, object> tasksData = new Dictionary<string, object>();
		foreach (QuestTask questTask in Tasks)
		{
			IStorable storable = questTask as IStorable;
			if (storable != null)
			{
				Dictionary<string, object> taskData = new Dictionary<string, object>();
				storable.Store(taskData);
				tasksData[questTask.ItemData.m_itemId.ToString()] = taskData;
			}
		}
		data["tasks"] = tasksData;
		data["timestamp"] = Timestamp;
		// The completed key is written only for completed quests; Restore treats any nonzero value
		// as completed and otherwise restores Inactive.
		if (State == QuestState.Completed)
		{
			data["completed"] = 1;
		}
		data["discard"] = ((!DiscardFlag) ? 0 : 1);
	}

	public void Discard()
	{
		if (!DiscardFlag)
		{
			DiscardFlag = true;
		}
	}

	/// <summary>
	/// Orders quests that are not completed before completed ones, then by ascending Timestamp,
	/// then by ItemData. Example: an active quest stamped 100 precedes an active one stamped 200,
	/// and both precede a completed quest stamped 50. A null other sorts first, and a null ItemData
	/// sorts before a non-null one.
	/// </summary>
	public int CompareTo(Quest other)
	{
		if (other == null)
		{
			return 1;
		}
		if ((State == QuestState.Completed) == (other.State == QuestState.Completed))
		{
			if (Timestamp == other.Timestamp)
			{
				if (ItemData != null)
				{
					return ItemData.CompareTo(other.ItemData);
				}
				if (other.ItemData != null)
				{
					return -1;
				}
				return 0;
			}
			return (Timestamp <= other.Timestamp) ? (-1) : 1;
		}
		return (State != QuestState.Completed) ? (-1) : 1;
	}
}
