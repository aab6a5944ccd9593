/// What a deposit or withdrawal of money and items was for (statistics).
public enum GameTransactionContextType
{
	Unknown,
	contract,
	quest,
	quarter,
	mapQuarter,
	mapBuilding,
	mine,
	transport,
	shop,
	rent,
	zone,
	location,
	offer,
	gift,
	reputation,
	mapEvent,
	deepLink,
	DailyReward,
	InAppPurchase,
	ServerCommonReward,
	ServerMatReward,
	ServerSupportTeam
}
