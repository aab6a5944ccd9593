/*
 * Implements IDev2DevProxy by writing each call's name and arguments to the Unity console through
 * Debug.Log, and sends nothing anywhere else. Five methods log; every other method takes its
 * arguments and returns with no effect. The class keeps no fields, so calls can come in any order,
 * from any number of callers, without affecting one another.
 */
using UnityEngine;

public class Dev2DevProxyStub : IDev2DevProxy
{
	/// <summary>
	/// There is nothing to set up, so a new instance is ready to use at once.
	/// </summary>
	public Dev2DevProxyStub()
	{
	}
	#region IDev2DevProxy implementation

	/// <summary>
	/// Only logs the flag. No field stores it, so the other methods keep logging after
	/// SetEnabled(false).
	/// </summary>
	public void SetEnabled (bool value)
	{
		Debug.Log( string.Format( "Dev2DevProxyStub::SetEnabled value={0}", value ) );
	}
	/// <summary>
	/// Each argument is formatted with string.Format, so a null string prints as empty and the
	/// float follows the current culture. For example, InGamePurchase("gem", "soft", 3, 1.5f,
	/// "USD") logs amount=3 price=1.5 currencyName=USD, while a culture that uses a decimal comma
	/// shows price=1,5.
	/// </summary>
	public void InGamePurchase (string productId, string type, int amount, float price, string currencyName)
	{
		Debug.Log( string.Format( "Dev2DevProxyStub::InGamePurchase productId={0} type={1}  amount={2} price={3} currencyName={4}", productId, type, amount, price, currencyName ) );
	}

	/// <summary>
	/// transactionId is printed as given and never checked, so repeated ids simply produce repeated
	/// log lines.
	/// </summary>
	public void InAppPurchase (string productId, string transactionId, float price, string currencyName)
	{
		Debug.Log( string.Format( "Dev2DevProxyStub::InAppPurchase productId={0} transactionId={1} price={2} currencyName={3}", productId, transactionId, price, currencyName ) );
	}

	public void LevelUp (int level)
	{
		Debug.Log( string.Format( "Dev2DevProxyStub::LevelUp level={0}", level ) );
	}

	public void TutorialCompleted(int step)
	{
		Debug.Log( string.Format( "Dev2DevProxyStub::TutorialCompleted step={0}", step ) );
	}
	
	/// <summary>
	/// From here to the end of the class, each method ignores its arguments and writes no log, so
	/// these events leave no trace in the console.
	/// </summary>
	public void AirContractRefresh(int silver, int gold, int purchasedGold)
	{
		
	}
	
	public void BridgeBuildStart(int silver, int gold, int purchasedGold, int bridgeItemId)
	{
		
	}
	
	public void BridgeBuildAccelerate(int silver, int gold, int purchasedGold, int bridgeItemId)
	{
		
	}
	
	public void ContractAccelerate(int silver, int gold, int purchasedGold, int contractItemId)
	{
		
	}
	
	public void ContractFinish(int contractItemId)
	{
		
	}
	
	public void ContractStart(int silver, int gold, int purchasedGold, int contractItemId)
	{
		
	}
	
	public void DropRandomPart(int itemId, int quantity)
	{
		
	}
	
	public void EngineRent(int silver, int gold, int purchasedGold, int transportItemId)
	{
		
	}
	
	public void MapEventFail(int silver, int gold, int purchasedGold, int mapEventItemId)
	{
		
	}
	
	public void MapEventStart(int silver, int gold, int purchasedGold, int mapEventItemId)
	{
		
	}
	
	public void MapZoneOpen(int silver, int gold, int purchasedGold, int zoneItemId)
	{
		
	}
	
	public void MineAdministratorPurchase(int silver, int gold, int purchasedGold, int administratorItemId, int mineGroupId)
	{
		
	}
	
	public void MineBuildUpgradeAccelerate(int silver, int gold, int purchasedGold, int mineItemId, int mineGroupId)
	{
		
	}
	
	public void MineBuildUpgradeStart(int silver, int gold, int purchasedGold, int mineItemId, int mineGroupId)
	{
		
	}
	
	public void QuarterBuildUpgradeAccelerate(int silver, int gold, int purchasedGold, int cityItemId, int quarterItemId)
	{
		
	}
	
	public void QuarterBuildUpgradeStart(int silver, int gold, int purchasedGold, int cityItemId, int quarterItemId)
	{
		
	}
	
	public void QuestTaskAccelerate(int silver, int gold, int purchasedGold, int questItemId, int taskItemId)
	{
		
	}
	
	public void QuestStart(int questItemId)
	{
		
	}
	
	public void QuestFinish(int questItemId)
	{
		
	}
	
	public void RepairStart(int silver, int gold, int purchasedGold, int transportItemId)
	{
		
	}
	
	public void RepaitAccelerate(int silver, int gold, int purchasedGold, int transportItemId)
	{
		
	}
	
	public void ReputationPurchase(int silver, int gold, int purchasedGold, int cityItemId)
	{
		
	}
	
	public void RouteBuild(int silver, int gold, int purchasedGold, int routeId)
	{
		
	}
	
	public void RouteBuildAccelerate(int silver, int gold, int purchasedGold, int routeId)
	{
		
	}
	
	public void RouteUpgrade(int silver, int gold, int purchasedGold, int routeId, int level)
	{
		
	}
	
	public void RouteUpgradeAccelerate(int silver, int gold, int purchasedGold, int routeId, int level)
	{
		
	}
	
	public void EngineUpgrade(int silver, int gold, int purchasedGold, int transportItemId)
	{
		
	}
	
	public void EngineUpgradeAccelerate(int silver, int gold, int purchasedGold, int transportItemId)
	{
		
	}
	
	/// <summary>
	/// victory is taken as an int, and like the item id it is not used here.
	/// </summary>
	public void LocationComplete(int locationItemId, int victory)
	{
		
	}
	#endregion
}
