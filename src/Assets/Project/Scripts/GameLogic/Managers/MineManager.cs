using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MineManager : BaseManager, IStorable, ITickable
{
	private List<MineLogic> m_Mines = new List<MineLogic>();
	private Dictionary<int, MineLogic> m_MinesLookup = new Dictionary<int, MineLogic>();
	private Dictionary<int, MineGroupLogic> m_Groups = new Dictionary<int, MineGroupLogic>();

	public static MineManager Instance
	{
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<MineManager>() : null; }
	}

	public IEnumerable<MineLogic> Mines
	{
		get { return m_Mines; }
	}

	public IEnumerable<MineGroupLogic> Groups
	{
		get { return m_Groups.Values; }
	}

	public void RegisterMine(MineLogic mine)
	{
		if (mine == null || m_MinesLookup.ContainsKey(mine.Id))
		{
			return;
		}
		m_Mines.Add(mine);
		m_MinesLookup[mine.Id] = mine;
		MineGroupLogic group;
		if (!m_Groups.TryGetValue(mine.GroupId, out group))
		{
			group = new MineGroupLogic(mine.GroupId);
			m_Groups[mine.GroupId] = group;
		}
		group.RegisterMine(mine);
	}

	public MineLogic GetMine(int id)
	{
		MineLogic mine;
		return m_MinesLookup.TryGetValue(id, out mine) ? mine : null;
	}

	public MineGroupLogic GetMineGroup(int groupId)
	{
		MineGroupLogic group;
		return m_Groups.TryGetValue(groupId, out group) ? group : null;
	}

	// каждый следующий работающий рудник того же ресурса требует ещё одного администратора
	public int EvaluateRequiredMineAdministratorsNumber(ResourceItem resourceItem)
	{
		if (resourceItem == null || resourceItem.m_AdministartorItemid == 0)
		{
			return 0;
		}
		return m_Mines.Count(m => m.ItemData != null && m.ItemData.m_resourceItemId == resourceItem.m_itemId &&
			(m.State == MineState.Working || m.State == MineState.Upgrading || m.State == MineState.UpgradingCompleted));
	}

	public override void OnInstanceStart()
	{
		base.OnInstanceStart();
		foreach (RouteLogic route in RouteManager.Instance.Routes)
		{
			route.ResolveNodes();
		}
		foreach (MineLogic mine in m_Mines)
		{
			mine.OnInstanceStart();
		}
		foreach (MineGroupLogic group in m_Groups.Values)
		{
			if (group.ActiveMine == null)
			{
				group.UnlockNextMine();
			}
		}
	}

	public void Tick(float deltaTime)
	{
		for (int i = 0, count = m_Mines.Count; i < count; i++)
		{
			m_Mines[i].Tick(deltaTime);
		}
	}

	#region IStorable

	public void Store(Dictionary<string, object> gameData)
	{
		var mines = new List<object>();
		foreach (MineLogic mine in m_Mines)
		{
			var mineData = new Dictionary<string, object>();
			mine.Store(mineData);
			mines.Add(mineData);
		}
		var groups = new List<object>();
		foreach (MineGroupLogic group in m_Groups.Values)
		{
			var groupData = new Dictionary<string, object>();
			group.Store(groupData);
			groups.Add(groupData);
		}
		gameData["mines"] = mines;
		gameData["groups"] = groups;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		if (gameData == null)
		{
			return true;
		}
		foreach (object item in gameData.GetList("mines"))
		{
			var mineData = item as Dictionary<string, object>;
			MineLogic mine = mineData != null ? GetMine(mineData.GetInt("id", 0)) : null;
			if (mine != null)
			{
				mine.Restore(mineData);
			}
		}
		foreach (object item in gameData.GetList("groups"))
		{
			var groupData = item as Dictionary<string, object>;
			MineGroupLogic group = groupData != null ? GetMineGroup(groupData.GetInt("id", 0)) : null;
			if (group != null)
			{
				group.Restore(groupData);
			}
		}
		return true;
	}

	#endregion
}
