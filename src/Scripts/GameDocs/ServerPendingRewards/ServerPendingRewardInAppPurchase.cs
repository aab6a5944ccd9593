using System.Collections.Generic;
using Drameren;

/// A purchase the server validated; its goods go to the location the purchase was made for.
public class ServerPendingRewardInAppPurchase : ServerPendingReward
{
    public ServerPendingRewardInAppPurchase(long id, Pay pay, bool resetTimeCheaterFlag, Metadata meta) : base(id, pay, resetTimeCheaterFlag)
    {
        Meta = meta;
    }

    public Metadata Meta { get; private set; }

    public override string ToString()
    {
        return string.Format("[ServerPendingRewardInAppPurchase: Id={0}, Pay={1}, ResetTimeCheaterFlag={2}, TargetLocationId={3}]", Id, Pay, ResetTimeCheaterFlag, Meta.TargetLocationId);
    }

    public class Metadata
    {
        public Metadata(int targetLocationId)
        {
            TargetLocationId = targetLocationId;
        }

        public int TargetLocationId { get; private set; }

        public static Metadata Parse(Dictionary<string, object> jsonObject)
        {
            return new Metadata(jsonObject != null ? jsonObject.GetInt("target_location_id", 0) : 0);
        }
    }
}
