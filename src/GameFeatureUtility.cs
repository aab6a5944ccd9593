/*
 * Decides whether a game feature is unlocked. It first compares the player level with a global
 * parameter, then checks that a configured quest is closed. The first check that fails fills the
 * optional error and returns false.
 */
using System;

using UnityEngine;


public static class GameFeatureUtility
{
	public static bool CheckRequirements(GameFeature feature, OptionalOut<GameError> error = null)
	{
		int requireLevel = GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ResearchFeatureLockLevel, 0);
		if (PlayerProfileManager.Instance.PlayerLevel < requireLevel)
		{
			if (error != null)
			{
				error.Value = new GameFeatureLockedError(feature, new RequireUserLevelError(null, requireLevel));
			}
			return false;
		}

		int requireQuestId = GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.ResearchFeatureLockQuest, 0);
		Quest requireQuest = QuestManager.Instance.GetQuest(requireQuestId);
		// When no quest is returned for the configured id, this check passes.
		if (requireQuest != null && requireQuest.State != QuestState.Closed)
		{
			if (error != null)
			{
				error.Value = new GameFeatureLockedError(feature, new RequireClosedQuestError(null, requireQuestId));
			}
			return false;
		}

		return true;
	}
}
