/*
 * Turns one reward object from a server response into the ServerPendingReward subclass chosen by
 * its "reward_type" code. It fills a Pay from the money, experience and items fields, and reads
 * "meta" for the types that carry metadata.
 */
using System.Collections.Generic;
using Drameren;

public class ServerPendingRewardParser
{
    public ServerPendingRewardParser()
    {
    }

    public static ServerPendingReward Parse(Dictionary<string, object> jsonObject)
    {
        // The id, the type and the three pay amounts are required; a missing key throws
        // KeyNotFoundException, and nothing here catches it.
        var id = System.Convert.ToInt64(jsonObject["id"]);
        var rewardType = (ServerPendingRewardType)System.Convert.ToInt32(jsonObject["reward_type"]);
        var pay = new Pay();
        pay.m_GameMoney = System.Convert.ToInt32(jsonObject["money_game"]);
        pay.m_RealMoney = System.Convert.ToInt32(jsonObject["money_real"]);
        pay.m_Experience = System.Convert.ToInt32(jsonObject["exp"]);

        var itemsData = jsonObject.GetData("items", null);
        if (itemsData != null)
        {
            var items = new List<ItemPrice>(itemsData.Count);
            foreach (var pair in itemsData)
            {
                // Item ids arrive as dictionary keys and counts as values, so {"12": 3} becomes
                // ItemPrice(12, 3).
                var itemId = System.Convert.ToInt32(pair.Key);
                var itemCount = System.Convert.ToInt32(pair.Value);
                items.Add(new ItemPrice(itemId, itemCount));
            }
            pay.m_Items = items;
        }
        else
        {
            // When items are absent, the result is an empty list rather than null.
            pay.m_Items = new List<ItemPrice>(0);
        }

        // Any nonzero value sets the flag; a missing key counts as 0.
        bool resetTimeCheaterFlag = (jsonObject.GetInt("reset_time_cheater", 0) != 0);

        if (rewardType == ServerPendingRewardType.DailyBonus)
        {
            // A missing "meta" key throws; a value that is not an object reaches the metadata
            // parser as null.
            var meta = ServerPendingRewardDailyBonus.Metadata.Parse(jsonObject["meta"] as Dictionary<string, object>);
            return new ServerPendingRewardDailyBonus(id, pay, resetTimeCheaterFlag, meta);
        }
        else if (rewardType == ServerPendingRewardType.InAppPurchase)
        {
            var meta = ServerPendingRewardInAppPurchase.Metadata.Parse(jsonObject["meta"] as Dictionary<string, object>);
            return new ServerPendingRewardInAppPurchase(id, pay, resetTimeCheaterFlag, meta);
        }
        else if (rewardType == ServerPendingRewardType.Common)
        {
            return new ServerPendingRewardCommon(id, pay, resetTimeCheaterFlag);
        }
        else if (rewardType == ServerPendingRewardType.SupportTeam)
        {
            return new ServerPendingRewardSupportTeam(id, pay, resetTimeCheaterFlag);
        }
        else if (rewardType == ServerPendingRewardType.Mat)
        {
            return new ServerPendingRewardMat(id, pay, resetTimeCheaterFlag);
        }
        else if (rewardType == ServerPendingRewardType.ReputationLeaderboard)
        {
            var meta = ServerPendingRewardReputationLeaderboard.Metadata.Parse(jsonObject["meta"] as Dictionary<string, object>);
            return new ServerPendingRewardReputationLeaderboard(id, pay, resetTimeCheaterFlag, meta);
        }

        // Unknown type codes give null, which the manager's response loop skips.
        return null;
    }
}
