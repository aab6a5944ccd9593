using Drameren;
using MiniJSON;
using System.Collections.Generic;

/// <summary>What the victory/defeat windows of a completed location show; travels as a string through the assured windows.</summary>
public class LocationCompletedWindowContext
{
    public int m_LocationItemId;
    public Pay m_Reward;
    public LocationVictoryConditionInfo m_VictoryConditionInfo;
    public int m_LevelIndex;

    public LocationCompletedWindowContext(int locationItemId, Pay reward, LocationVictoryConditionInfo victoryConditionInfo, int levelIndex)
    {
        m_LocationItemId = locationItemId;
        m_Reward = reward;
        m_VictoryConditionInfo = victoryConditionInfo ?? new LocationVictoryConditionInfo();
        m_LevelIndex = levelIndex;
    }

    public string ToContextString()
    {
        return Json.Serialize(new Dictionary<string, object>
        {
            { "location_item_id", m_LocationItemId },
            { "reward", m_Reward.Store() },
            { "condition", m_VictoryConditionInfo.Store() },
            { "level_index", m_LevelIndex }
        });
    }

    public static bool TryParseContextString(string contextString, out LocationCompletedWindowContext context)
    {
        context = null;
        var data = string.IsNullOrEmpty(contextString) ? null : Json.Deserialize(contextString) as Dictionary<string, object>;
        if (data == null || data.GetInt("location_item_id", 0) == 0)
            return false;

        Pay reward = new Pay();
        reward.Restore(data.GetData("reward"));
        var info = new LocationVictoryConditionInfo();
        info.Restore(data.GetData("condition"));
        context = new LocationCompletedWindowContext(data.GetInt("location_item_id", 0), reward, info, data.GetInt("level_index", 0));
        return true;
    }
}
