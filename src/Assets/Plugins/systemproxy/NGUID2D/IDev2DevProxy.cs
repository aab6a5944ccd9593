/// The devtodev analytics SDK as the game calls it.
public interface IDev2DevProxy
{
	void SetEnabled(bool value);
	void InGamePurchase(string productId, string type, int amount, float price, string currencyName);
	void InAppPurchase(string productId, string transactionId, float price, string currencyName);
	void LevelUp(int level);
	void TutorialCompleted(int step);
	void AirContractRefresh(int silver, int gold, int purchasedGold);
	void BridgeBuildStart(int silver, int gold, int purchasedGold, int bridgeItemId);
	void BridgeBuildAccelerate(int silver, int gold, int purchasedGold, int bridgeItemId);
	void ContractAccelerate(int silver, int gold, int purchasedGold, int contractItemId);
	void ContractFinish(int contractItemId);
	void ContractStart(int silver, int gold, int purchasedGold, int contractItemId);
	void DropRandomPart(int itemId, int quantity);
	void EngineRent(int silver, int gold, int purchasedGold, int transportItemId);
	void MapEventFail(int silver, int gold, int purchasedGold, int mapEventItemId);
	void MapEventStart(int silver, int gold, int purchasedGold, int mapEventItemId);
	void MapZoneOpen(int silver, int gold, int purchasedGold, int zoneItemId);
	void MineAdministratorPurchase(int silver, int gold, int purchasedGold, int administratorItemId, int mineGroupId);
	void MineBuildUpgradeAccelerate(int silver, int gold, int purchasedGold, int mineItemId, int mineGroupId);
	void MineBuildUpgradeStart(int silver, int gold, int purchasedGold, int mineItemId, int mineGroupId);
	void QuarterBuildUpgradeAccelerate(int silver, int gold, int purchasedGold, int cityItemId, int quarterItemId);
	void QuarterBuildUpgradeStart(int silver, int gold, int purchasedGold, int cityItemId, int quarterItemId);
	void QuestTaskAccelerate(int silver, int gold, int purchasedGold, int questItemId, int taskItemId);
	void QuestStart(int questItemId);
	void QuestFinish(int questItemId);
	void RepairStart(int silver, int gold, int purchasedGold, int transportItemId);
	void RepaitAccelerate(int silver, int gold, int purchasedGold, int transportItemId);
	void ReputationPurchase(int silver, int gold, int purchasedGold, int cityItemId);
	void RouteBuild(int silver, int gold, int purchasedGold, int routeId);
	void RouteBuildAccelerate(int silver, int gold, int purchasedGold, int routeId);
	void RouteUpgrade(int silver, int gold, int purchasedGold, int routeId, int level);
	void RouteUpgradeAccelerate(int silver, int gold, int purchasedGold, int routeId, int level);
	void EngineUpgrade(int silver, int gold, int purchasedGold, int transportItemId);
	void EngineUpgradeAccelerate(int silver, int gold, int purchasedGold, int transportItemId);
	void LocationComplete(int locationItemId, int victory);
}
