/// Builds the Open Graph stories the game shares; the object pages are on the game's server.
public static class FacebookGraphStoryBuilder
{
	public static FacebookGraphStory BuildInstallEngineModification(TransportItem engineItem)
	{
		return Build("install", "modification", "item_id=" + engineItem.m_itemId);
	}

	public static FacebookGraphStory BuildTransportPurchase(TransportItem engineItem)
	{
		return Build("buy", "transport", "item_id=" + engineItem.m_itemId);
	}

	public static FacebookGraphStory BuildZoneUnlock(AreaItem zoneItem)
	{
		return Build("unlock", "zone", "item_id=" + zoneItem.m_itemId);
	}

	public static FacebookGraphStory BuildLocationStart(int locationItemId)
	{
		return Build("start", "location", "item_id=" + locationItemId);
	}

	public static FacebookGraphStory BuildLocationVictory(int locationItemId)
	{
		return Build("win", "location", "item_id=" + locationItemId);
	}

	public static FacebookGraphStory BuildReputationReward(int leaderboardPlace, int cityItemId)
	{
		return Build("take", "reputation_place", "item_id=" + cityItemId + "&place=" + leaderboardPlace);
	}

	private static FacebookGraphStory Build(string action, string objectName, string query)
	{
		var config = GameConfig.GetActiveConfig();
		return new FacebookGraphStory(config.FacebookAppNamespace + ":" + action, objectName,
			string.Format("{0}/facebook/og/{1}.php?{2}", config.ServerPath, objectName, query));
	}
}
