/*
 * Reputation leaderboard reward: a ServerPendingReward that also carries Metadata with a city item
 * id and a leaderboard place, read by Metadata.Parse from the reward's "meta" object.
 */
using System.Collections.Generic;
using Drameren;

public class ServerPendingRewardReputationLeaderboard : ServerPendingReward
{
    public ServerPendingRewardReputationLeaderboard(long id, Pay pay, bool resetTimeCheaterFlag, Metadata meta) : base(id, pay, resetTimeCheaterFlag)
    {
        Meta = meta;
    }

    public Metadata Meta
    {
        get;
        private set;
    }

    public override string ToString()
    {
        return string.Format("[ServerPendingRewardReputationLeaderboard: Id={0}, Pay={1}, ResetTimeCheaterFlag={2}, Meta={3}]", Id, Pay, ResetTimeCheaterFlag, Meta);
    }

    public class Metadata
    {
        public Metadata(int cityItemId, int leaderboardPlace)
        {
            CityItemId = cityItemId;
            LeaderboardPlace = leaderboardPlace;
        }

        public int CityItemId
        {
            get;
            private set;
        }

        public int LeaderboardPlace
        {
            get;
            private set;
        }

        /// <summary>
        /// Both "item_id" and "place" must be present and convert to int. A missing key or a null
        /// object throws, and ServerPendingRewardParser.Parse does not catch it.
        /// </summary>
        public static Metadata Parse(Dictionary<string, object> jsonObject)
        {
            var cityItemId = System.Convert.ToInt32(jsonObject["item_id"]);
            var leaderboardPlace = System.Convert.ToInt32(jsonObject["place"]);
            return new Metadata(cityItemId, leaderboardPlace);
        }

        public override string ToString()
        {
            return string.Format("[Metadata: CityItemId={0}, LeaderboardPlace={1}]", CityItemId, LeaderboardPlace);
        }
    }
}
