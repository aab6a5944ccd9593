using System;
using Drameren;

/// A reward the server holds for the player (see ServerPendingRewardParser); handled in id order.
public abstract class ServerPendingReward : IComparable<ServerPendingReward>
{
    protected ServerPendingReward(long id, Pay pay, bool resetTimeCheaterFlag)
    {
        Id = id;
        Pay = pay;
        ResetTimeCheaterFlag = resetTimeCheaterFlag;
    }

    public long Id { get; private set; }

    public Pay Pay { get; private set; }

    /// Taking the reward also lifts a time-cheating mark.
    public bool ResetTimeCheaterFlag { get; private set; }

    public int CompareTo(ServerPendingReward other)
    {
        return other == null ? 1 : Id.CompareTo(other.Id);
    }
}
