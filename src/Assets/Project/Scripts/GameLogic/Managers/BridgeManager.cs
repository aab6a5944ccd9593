using System.Collections.Generic;
using System.Linq;

public class BridgeManager : BaseManager, IStorable, ITickable
{
	public static BridgeManager Instance
	{
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<BridgeManager>() : null; }
	}

	public IEnumerable<Bridge> Bridges
	{
		get { return GameManager.Instance.m_BridgeContainer.Bridges; }
	}

	private Bridge GetBridge(int id)
	{
		return Bridges.FirstOrDefault(b => b.Id == id);
	}

	public void Tick(float deltaTime)
	{
		foreach (Bridge bridge in Bridges)
		{
			bridge.Tick(deltaTime);
		}
	}

	public void Store(Dictionary<string, object> gameData)
	{
		var bridges = new List<object>();
		foreach (Bridge bridge in Bridges.Where(b => b.State != BridgeState.WaitingForBuilding))
		{
			var bridgeData = new Dictionary<string, object>();
			bridge.Store(bridgeData);
			bridges.Add(bridgeData);
		}
		gameData["bridges"] = bridges;
	}

	public bool Restore(Dictionary<string, object> gameData)
	{
		if (gameData == null)
		{
			return true;
		}
		foreach (object item in gameData.GetList("bridges"))
		{
			var bridgeData = item as Dictionary<string, object>;
			Bridge bridge = bridgeData != null ? GetBridge(bridgeData.GetInt("id", 0)) : null;
			if (bridge != null)
			{
				bridge.Restore(bridgeData);
			}
		}
		return true;
	}
}
