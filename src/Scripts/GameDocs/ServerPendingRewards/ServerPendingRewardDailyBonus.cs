using System.Collections.Generic;
using Drameren;

/// Today's daily bonus, with the whole series of days for the daily reward window.
public class ServerPendingRewardDailyBonus : ServerPendingReward
{
    public ServerPendingRewardDailyBonus(long id, Pay pay, bool resetTimeCheaterFlag, Metadata meta) : base(id, pay, resetTimeCheaterFlag)
    {
        Meta = meta;
    }

    public Metadata Meta { get; private set; }

    public override string ToString()
    {
        return string.Format("[ServerPendingRewardDailyBonus: Id={0}, Pay={1}, ResetTimeCheaterFlag={2}, CurrentDayNumber={3}]", Id, Pay, ResetTimeCheaterFlag, Meta.CurrentDayNumber);
    }

    public class Metadata
    {
        public Metadata(int currentDayNumber, List<DailyReward> dailyRewards)
        {
            CurrentDayNumber = currentDayNumber;
            DailyRewards = dailyRewards;
        }

        public int CurrentDayNumber { get; private set; }

        public List<DailyReward> DailyRewards { get; private set; }

        /// {"day": n, "days": [{"day": 1, "special": 0, "money_game": .., "money_real": .., "exp": .., "items": {"id": count}}]}
        public static Metadata Parse(Dictionary<string, object> jsonObject)
        {
            var rewards = new List<DailyReward>();
            foreach (Dictionary<string, object> day in jsonObject.GetList("days"))
            {
                var reward = new DailyReward();
                reward.m_DayNumber = day.GetInt("day");
                reward.m_Special = day.GetInt("special") != 0;
                reward.m_Reward.m_GameMoney = day.GetInt("money_game");
                reward.m_Reward.m_RealMoney = day.GetInt("money_real");
                reward.m_Reward.m_Experience = day.GetInt("exp");
                var items = new List<ItemPrice>();
                foreach (var pair in day.GetData("items"))
                    items.Add(new ItemPrice(System.Convert.ToInt32(pair.Key), System.Convert.ToInt32(pair.Value)));
                reward.m_Reward.m_Items = items;
                rewards.Add(reward);
            }
            return new Metadata(jsonObject.GetInt("day"), rewards);
        }
    }
}
