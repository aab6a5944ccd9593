using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

/// <summary>
/// Сборка паровозов и вагонов из деталей и разборка их на детали.
/// </summary>
public class TransportCraftController
{
	public bool CheckAssemble(DeviceItem item, int count, OptionalOut<GameError> error = null)
	{
		if (item == null || !item.IsAssemblable() || count <= 0)
			return TransportUtility.Fail(error, GameErrorCode.InvalidItem, item);
		return item.CheckAvailability(error) && item.CheckUnlock(error) && Tools.CheckPayWithdraw(Pay.Multiply(item.GetAssemblePay(), count), error);
	}

	public AssembleResult AssembleEngine(TransportItem item, int count, OptionalOut<GameError> error = null)
	{
		return Assemble(item, count, error);
	}

	public AssembleResult AssembleWagon(WagonItem item, int count, OptionalOut<GameError> error = null)
	{
		return Assemble(item, count, error);
	}

	/// <summary>Детали списываются, собранный транспорт поступает в депо (через инвентарь)</summary>
	private AssembleResult Assemble(DeviceItem item, int count, OptionalOut<GameError> error)
	{
		if (!CheckAssemble(item, count, error))
			return null;
		var manager = TransportManager.Instance;
		int engines = manager.Engines.Count, wagons = manager.Wagons.Count;
		Pay price = Pay.Multiply(item.GetAssemblePay(), count);
		int moneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
		Tools.Withdraw(price, GameTransactionContextType.transport, item.m_itemId);
		Tools.Deposit(new Pay { m_Items = new List<ItemPrice> { new ItemPrice(item.m_itemId, count) } }, GameTransactionContextType.transport, item.m_itemId, true);
		StatisticsManager.Instance.ReportCraft(item, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBefore));
		var objects = manager.Engines.Skip(engines).Cast<IInventoryItem>().Concat(manager.Wagons.Skip(wagons).Cast<IInventoryItem>()).ToList();
		return new AssembleResult(item, price, objects);
	}

	public DismantleResult DismantleEngine(TransportEngine engine, OptionalOut<GameError> error = null)
	{
		var manager = TransportManager.Instance;
		if (engine == null || !manager.Engines.Contains(engine) || engine.ItemData.m_Leasehold)
			return Fail(error, GameErrorCode.InvalidObject, engine);
		if (engine.Occupied || (!engine.Broken && manager.CheckLastNonbrokenTrainEngineConstraint(engine)))
			return Fail(error, GameErrorCode.InvalidState, engine);
		Pay reward = engine.CreateRandomDismantlePay();
		if (engine.Exploitable)
			manager.ExploitController.FinishExploiting(engine);
		manager.DestroyEngine(engine);
		return Dismantled(engine.ItemData, reward);
	}

	public DismantleResult DismantleWagon(TransportWagon wagon, OptionalOut<GameError> error = null)
	{
		var manager = TransportManager.Instance;
		if (wagon == null || !manager.Wagons.Contains(wagon) || wagon.ItemData.m_Leasehold)
			return Fail(error, GameErrorCode.InvalidObject, wagon);
		if (wagon.Occupied || (!wagon.Broken && manager.CheckLastNonbrokenCoalWagonConstraint(wagon)))
			return Fail(error, GameErrorCode.InvalidState, wagon);
		Pay reward = wagon.CreateRandomDismantlePay();
		manager.DestroyWagon(wagon);
		return Dismantled(wagon.ItemData, reward);
	}

	private static DismantleResult Dismantled(BaseItem item, Pay reward)
	{
		Tools.Deposit(reward, GameTransactionContextType.transport, item.m_itemId, true);
		StatisticsManager.Instance.ReportDismantle(item);
		return new DismantleResult(item, reward);
	}

	private static DismantleResult Fail(OptionalOut<GameError> error, GameErrorCode code, object context)
	{
		TransportUtility.Fail(error, code, context);
		return null;
	}
}
