using System.Collections.Generic;

/// <summary>
/// Состав в другой локации: хранит его данные как есть и держит занятыми его паровоз и вагоны.
/// </summary>
public class TransportDummy : IStorable
{
	private Dictionary<string, object> m_Data;
	private readonly List<IInventoryItem> m_Objects = new List<IInventoryItem>();

	public int LocationItemId { get; private set; }

	public void Store(Dictionary<string, object> gameData)
	{
		foreach (var pair in m_Data)
			gameData[pair.Key] = pair.Value;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		if (gameData == null)
			return false;
		m_Data = gameData;
		LocationItemId = gameData.GetInt("location_item_id", Location.DEFAULT_ITEM_ID);
		if (LocationItemId == 0)
			LocationItemId = Location.DEFAULT_ITEM_ID;
		return true;
	}

	/// <summary>Занять паровоз и вагоны состава</summary>
	public void RetainObjects()
	{
		var manager = TransportManager.Instance;
		var engine = manager.GetEngine(m_Data.GetInt("engine_id", 0));
		if (engine != null)
		{
			engine.Transport = this;
			m_Objects.Add(engine);
		}
		foreach (int id in TransportUtility.GetIds(m_Data, "wagon_ids"))
		{
			var wagon = manager.GetWagon(id);
			if (wagon != null)
			{
				wagon.Transport = this;
				m_Objects.Add(wagon);
			}
		}
	}

	/// <summary>Освободить паровоз и вагоны (локация закрыта или загружена)</summary>
	public void ReleaseObjects()
	{
		foreach (var obj in m_Objects)
		{
			var engine = obj as TransportEngine;
			if (engine != null && engine.Transport == this)
				engine.Transport = null;
			var wagon = obj as TransportWagon;
			if (wagon != null && wagon.Transport == this)
				wagon.Transport = null;
		}
		m_Objects.Clear();
	}
}
