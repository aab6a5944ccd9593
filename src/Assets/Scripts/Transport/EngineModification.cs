using System;

/// <summary>
/// Modification level of an engine: level N means the first N items of the engine's m_ModificationItemIds are installed.
/// </summary>
public class EngineModification
{
	private int m_Level;

	public event Action<EngineModification> UpgradeEvent;

	public EngineModification(TransportItem engineItem)
	{
		EngineItem = engineItem;
	}

	public TransportItem EngineItem { get; set; }

	public int MaxLevel
	{
		get { return EngineItem == null || EngineItem.m_ModificationItemIds == null ? 0 : EngineItem.m_ModificationItemIds.Length; }
	}

	public int Level
	{
		get { return m_Level; }
		set
		{
			int level = Math.Max(0, Math.Min(value, MaxLevel));
			if (level != m_Level)
			{
				m_Level = level;
				if (UpgradeEvent != null)
				{
					UpgradeEvent(this);
				}
			}
		}
	}

	public EngineModificationParameters Parameters
	{
		get { return GetParametersForLevel(Level); }
	}

	public EngineModificationParameters GetParametersForLevel(int level)
	{
		EngineModificationItem item = GetModificationItemForLevel(level);
		if (item != null)
		{
			return item.GetParameters();
		}
		TransportItem engine = EngineItem;
		return engine == null ? new EngineModificationParameters(0, 0, 1f, 1f, 1f, 1f, 0, null)
			: new EngineModificationParameters(engine.m_WagonCountLimit, engine.m_Durability, 1f, 1f, 1f, 1f, engine.m_SlotSize, engine.m_DismantleRandomReward);
	}

	/// <summary>The modification installed at the level (1..MaxLevel), else null.</summary>
	public EngineModificationItem GetModificationItemForLevel(int level)
	{
		if (level < 1 || level > MaxLevel)
		{
			return null;
		}
		return PrefabData<ItemManager>.Instance.GetItem(EngineItem.m_ModificationItemIds[level - 1]) as EngineModificationItem;
	}

	public EngineModificationItem GetPreviousModificationItemForItem(EngineModificationItem item)
	{
		return GetModificationItemForLevel(GetLevelOf(item) - 1);
	}

	public bool IsModificationInstalled(EngineModificationItem item)
	{
		int level = GetLevelOf(item);
		return level > 0 && level <= Level;
	}

	private int GetLevelOf(EngineModificationItem item)
	{
		return item == null || MaxLevel == 0 ? 0 : Array.IndexOf(EngineItem.m_ModificationItemIds, item.m_itemId) + 1;
	}
}
