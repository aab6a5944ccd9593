/// Codes of the game's errors; the number names the message "game_error_message_<code>".
public enum GameErrorCode
{
	InvalidState = 1,
	InvalidObject,
	InvalidItem,
	InsufficientFunds,
	ItemNotAvailable,
	ItemIsOnCooldown,
	EngineIsBroken,
	GameFeatureIsLocked,
	CityQuartersLimitReached,
	CityQuartersNotAvailableForBuild,
	QuarterPremiumModeAlreadyEnabled,
	RequireActiveLocation,
	RequireBuidQuarter,
	RequireBuidQuarterInCity,
	RequireCityLevel,
	RequireClosedQuest,
	RequireEngines,
	RequireResearch,
	RequireResources,
	RequireUserLevel
}
