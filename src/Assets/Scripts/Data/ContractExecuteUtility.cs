using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

/// Starting contracts: splitting the start price between a storage and the player, starting an air contract.
public static class ContractExecuteUtility
{
	public class AirContractExecuteResult
	{
		public ZeppelinController TransportView;
	}

	/// Splits a start price: the items that the storage holds are paid from it, the rest (and all money) by the player.
	public static void SeparateExecutePay(Pay price, MapObjectStorage storage, out Pay fromStorage, out Pay remaining)
	{
		var storageItems = new List<ItemPrice>();
		var playerItems = new List<ItemPrice>();
		foreach (ItemPrice item in price.m_Items ?? new ItemPrice[0])
		{
			if (item == null || item.m_Amount <= 0)
			{
				continue;
			}
			int stored = storage != null ? Mathf.Min(storage.GetItemsAmount(item.m_ItemId), item.m_Amount) : 0;
			if (stored > 0)
			{
				storageItems.Add(new ItemPrice(item.m_ItemId, stored));
			}
			if (item.m_Amount > stored)
			{
				playerItems.Add(new ItemPrice(item.m_ItemId, item.m_Amount - stored));
			}
		}
		fromStorage = new Pay { m_Items = storageItems };
		remaining = new Pay { m_GameMoney = price.m_GameMoney, m_RealMoney = price.m_RealMoney, m_Experience = price.m_Experience, m_Items = playerItems, m_CityReputations = price.m_CityReputations };
	}

	/// Pays the start price of an idle air contract and sends the engine on it; null (and the error) when it cannot.
	public static AirContractExecuteResult ExecuteAirContract(AirContract contract, TransportEngine engine, OptionalOut<GameError> error = null)
	{
		if (contract == null || engine == null)
		{
			TransportUtility.Fail(error, GameErrorCode.InvalidObject, contract);
			return null;
		}
		if (engine.Broken)
		{
			TransportUtility.Fail(error, GameErrorCode.EngineIsBroken, engine);
			return null;
		}
		if (contract.State != ContractState.Idle || engine.Occupied)
		{
			TransportUtility.Fail(error, GameErrorCode.InvalidState, contract);
			return null;
		}
		contract.ApplyTransport(engine, null);
		Pay price = contract.GetStartPrice();
		if (!Tools.CheckPayWithdraw(price, error))
		{
			return null;
		}
		int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
		Tools.Withdraw(price, GameTransactionContextType.contract, contract.ItemData.m_itemId);
		StatisticsManager.Instance.ReportContractStart(contract.ItemData.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore));
		ContractManager.Instance.RegisterContract(contract);
		contract.Execute();
		return new AirContractExecuteResult { TransportView = TransportManager.Instance.CreateAirTransport(engine, contract) };
	}
}
