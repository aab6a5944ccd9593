using Drameren;
using UnityEngine;

/// <summary>
/// Улучшение паровозов: установка исследованной модификации следующего уровня за её цену и награда за полное улучшение.
/// </summary>
public class TransportModificationController
{
	public bool CheckUpgradeEngine(TransportEngine engine, OptionalOut<GameError> error = null)
	{
		if (engine == null)
			return TransportUtility.Fail(error, GameErrorCode.InvalidObject, null);
		if (engine.Broken)
			return TransportUtility.Fail(error, GameErrorCode.EngineIsBroken, engine);
		EngineModificationItem next = engine.Modification.GetModificationItemForLevel(engine.Modification.Level + 1);
		if (next == null || engine.Modification.Level >= engine.Modification.MaxLevel)
			return TransportUtility.Fail(error, GameErrorCode.InvalidState, engine);
		return next.CheckUnlock(error) && Tools.CheckPayWithdraw(next.GetPrice(), error);
	}

	/// <summary>Установить модификацию следующего уровня</summary>
	public bool UpgradeEngine(TransportEngine engine, OptionalOut<GameError> error = null)
	{
		if (!CheckUpgradeEngine(engine, error))
			return false;
		EngineModificationItem next = engine.Modification.GetModificationItemForLevel(engine.Modification.Level + 1);
		Pay price = next.GetPrice();
		int moneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
		Tools.Withdraw(price, GameTransactionContextType.transport, engine.ItemData.m_itemId);
		engine.Modification.Level += 1;
		StatisticsManager.Instance.ReportInstallModification(next, engine.ItemData, engine.Modification.Level, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBefore));
		return true;
	}

	public bool CheckClaimMaxUpgradeReward(TransportEngine engine, OptionalOut<GameError> error = null)
	{
		if (engine == null)
			return TransportUtility.Fail(error, GameErrorCode.InvalidObject, null);
		if (!engine.IsMaxUpgradeRewardExists() || engine.IsMaxUpgradeRewardReceived() || engine.Modification.Level < engine.Modification.MaxLevel)
			return TransportUtility.Fail(error, GameErrorCode.InvalidState, engine);
		return true;
	}

	/// <returns>Полученная награда или null</returns>
	public Pay? ClaimMaxUpgradeReward(TransportEngine engine, OptionalOut<GameError> error = null)
	{
		if (!CheckClaimMaxUpgradeReward(engine, error))
			return null;
		Pay reward = engine.GetMaxUpgradeRewardPay();
		engine.ReceiveMaxUpgradeRewardModificationLevel = engine.Modification.Level;
		Tools.Deposit(reward, GameTransactionContextType.transport, engine.ItemData.m_itemId, false);
		return reward;
	}
}
