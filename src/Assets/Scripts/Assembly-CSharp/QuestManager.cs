/*
 * Owns every quest that passes its location unlock check, links each to its parent quests, and
 * keeps the actual list of quests the player can currently see. Init builds the quests. Restore
 * loads saved state and force-closes the ancestors of closed quests. OnInstanceStart applies the
 * discard rule, does a first refresh and starts listening for level changes. After that, a closed
 * quest or a level change only sets a flag, and the next Tick rebuilds the actual list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class QuestManager : BaseManager, IStorable, ITickable
{
	public event Action<List<Quest>> ActualQuestsChanged;

	private bool m_RefreshActualQuestsFlag;

	private List<Quest> m_Quests = new List<Quest>();

	private Dictionary<int, Quest> m_QuestsLookupTable = new Dictionary<int, Quest>();

	private List<Quest> m_ActualQuests = new List<Quest>();

	private List<Quest> m_TutorialQuests = new List<Quest>();

	public static QuestManager Instance
	{
		get
		{
			return (!GameManager.Instance) ? null : GameManager.Instance.GetManager<QuestManager>();
		}
	}

	public List<Quest> Quests
	{
		get
		{
			return m_Quests;
		}
	}

	public List<Quest> ActualQuests
	{
		get
		{
			return m_ActualQuests;
		}
	}

	public override void Init()
	{
		base.Init();
		CreateQuests();
	}

	public override void OnInstanceStart()
	{
		base.OnInstanceStart();
		ProcessDiscardConditions();
		RefreshActualQuests();
		PlayerProfileManager.Instance.OnLevelChange += OnPlayerLevelChanged;
	}

	public void Tick(float deltaTime)
	{
		// Deferring to Tick keeps the list and its subscriptions from being rebuilt inside a
		// quest's Closed event or the level callback; several closes in one frame cost one
		// refresh.
		if (m_RefreshActualQuestsFlag)
		{
			m_RefreshActualQuestsFlag = false;
			RefreshActualQuests();
		}
	}

	public bool Restore(Dictionary<string, object> data)
	{
		Dictionary<string, object> data2 = data.GetData("quests");
		foreach (Quest quest in Quests)
		{
			string key = quest.ItemData.m_itemId.ToString();
			quest.Restore(data2.GetData(key));
		}
		RemoveClosedQuestsGaps();
		return true;
	}

	public void Store(Dictionary<string, object> data)
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		data["quests"] = dictionary;
		int i = 0;
		for (int count = Quests.Count; i < count; i++)
		{
			Quest quest = Quests[i];
			// Inactive quests not marked for discard are skipped and, with no saved entry, get
			// fresh tasks on restore; a discarded quest is saved so its discard flag persists.
			if (quest.State != QuestState.Active && quest.State != QuestState.Completed && quest.State != QuestState.Closed && !quest.DiscardFlag)
			{
				continue;
			}
			string key = quest.ItemData.m_itemId.ToString();
			Dictionary<string, object> dictionary2 = new Dictionary<string, object>();
			quest.Store(dictionary2);
			dictionary[key] = dictionary2;
		}
	}

	public Quest GetQuest(int id)
	{
		Quest value;
		if (m_QuestsLookupTable.TryGetValue(id, out value))
		{
			return value;
		}
		return null;
	}

	public void RefreshActualQuests()
	{
		int playerLevel = PlayerProfileManager.Instance.PlayerLevel;
		for (int i = 0; i < m_ActualQuests.Count; i++)
		{
			m_ActualQuests[i].Completed -= OnQuestCompleted;
			m_ActualQuests[i].Closed -= OnQuestClosed;
		}
		m_ActualQuests.Clear();
		int j = 0;
		for (int count = m_Quests.Count; j < count; j++)
		{
			Quest quest = m_Quests[j];
			// A quest qualifies once it is not closed, the player has reached its level and every
			// parent is closed.
			if (quest.State == QuestState.Closed || quest.ItemData.PlayerLevel > playerLevel || !AllParentQuestsAreClosed(quest))
			{
				continue;
			}
			// The discarded quest is force-closed instead of shown; this manager is not subscribed
			// to it at this point, and children later in m_Quests can qualify in this same pass.
			if (quest.DiscardFlag)
			{
				quest.ForceClose();
				continue;
			}
			// Activation may complete the quest at once, before the manager subscribes, so no
			// completion sound plays for it.
			if (quest.State == QuestState.Inactive)
			{
				quest.Activate();
			}
			m_ActualQuests.Add(quest);
		}
		for (int k = 0; k < m_ActualQuests.Count; k++)
		{
			m_ActualQuests[k].Completed += OnQuestCompleted;
			m_ActualQuests[k].Closed += OnQuestClosed;
		}
		RefreshTutorialQuestShields();
		if (this.ActualQuestsChanged != null)
		{
			this.ActualQuestsChanged(m_ActualQuests);
		}
	}

	private void OnQuestCompleted(Quest sender)
	{
		SoundManager.Instance.PlaySound("sfx_005");
	}

	private void OnQuestClosed(Quest quest)
	{
		m_RefreshActualQuestsFlag = true;
	}

	private void OnPlayerLevelChanged()
	{
		m_RefreshActualQuestsFlag = true;
	}

	private void CreateQuests()
	{
		IEnumerable<QuestItem> items = PrefabData<ItemManager>.Instance.GetItems<QuestItem>(true);
		foreach (QuestItem item in items)
		{
			if (item.CheckUnlockLocation(null))
			{
				Quest quest = new Quest(item);
				m_Quests.Add(quest);
				m_QuestsLookupTable[quest.ItemData.m_itemId] = quest;
				if (quest.ItemData.m_Category == QuestCategory.Tutorial)
				{
					m_TutorialQuests.Add(quest);
				}
			}
		}
		// One scratch list is reused for every quest and ToArray copies it; parent ids with no
		// matching quest are dropped, so such a quest counts as having no parents.
		List<Quest> list = new List<Quest>(8);
		for (int i = 0; i < m_Quests.Count; i++)
		{
			list.Clear();
			for (int j = 0; j < m_Quests[i].ItemData.m_ParentQuestItemIds.Length; j++)
			{
				Quest value;
				if (m_QuestsLookupTable.TryGetValue(m_Quests[i].ItemData.m_ParentQuestItemIds[j], out value))
				{
					list.Add(value);
				}
			}
			m_Quests[i].ParentQuests = list.ToArray();
		}
	}

	/// <summary>
	/// For each closed quest, every parent not yet closed is force-closed along with its own open
	/// ancestors. Example: with C closed, its parent B Active and grandparent A Inactive, B is
	/// closed, then A.
	/// </summary>
	private void RemoveClosedQuestsGaps()
	{
		for (int i = 0; i < m_Quests.Count; i++)
		{
			if (m_Quests[i].State != QuestState.Closed || m_Quests[i].ParentQuests == null)
			{
				continue;
			}
			for (int j = 0; j < m_Quests[i].ParentQuests.Length; j++)
			{
				if (m_Quests[i].ParentQuests[j].State != QuestState.Closed)
				{
					CloseQuestChainUpwards(m_Quests[i].ParentQuests[j]);
				}
			}
		}
	}

	private void CloseQuestChainUpwards(Quest quest)
	{
		quest.ForceClose();
		for (int i = 0; i < quest.ParentQuests.Length; i++)
		{
			if (quest.ParentQuests[i].State != QuestState.Closed)
			{
				CloseQuestChainUpwards(quest.ParentQuests[i]);
			}
		}
	}

	private void ProcessDiscardConditions()
	{
		int playerLevel = PlayerProfileManager.Instance.PlayerLevel;
		foreach (Quest quest in Quests)
		{
			// The flag is set while the player's level is below the discard level, and it is
			// saved; RefreshActualQuests force-closes the quest once it becomes eligible.
			if (playerLevel < quest.ItemData.m_DiscardLevel)
			{
				quest.Discard();
			}
		}
	}

	/// <summary>
	/// A null quest, or one with no parent array or an empty one, counts as having all parents
	/// closed.
	/// </summary>
	private static bool AllParentQuestsAreClosed(Quest quest)
	{
		if (quest != null)
		{
			Quest[] parentQuests = quest.ParentQuests;
			if (parentQuests != null)
			{
				foreach (Quest parentQuest in parentQuests)
				{
					if (parentQuest.State != QuestState.Closed)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	private void RefreshTutorialQuestShields()
	{
		// A tutorial quest has a HUD shield exactly while it is in the actual list.
		for (int i = 0; i < m_TutorialQuests.Count; i++)
		{
			if (m_ActualQuests.Contains(m_TutorialQuests[i]))
			{
				GUIManager.Instance.LeftHud.ShieldPanel.CreateShield(m_TutorialQuests[i]);
			}
			else
			{
				GUIManager.Instance.LeftHud.ShieldPanel.RemoveShield(m_TutorialQuests[i]);
			}
		}
	}
}
