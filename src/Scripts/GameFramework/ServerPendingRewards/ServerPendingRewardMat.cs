/*
 * Mat reward: a distinct runtime type with its own ToString, which the manager routes to its
 * deposit handler under ServerMatReward.
 */
using Drameren;

public class ServerPendingRewardMat : ServerPendingReward
{
    public ServerPendingRewardMat(long id, Pay pay, bool resetTimeCheaterFlag) : base(id, pay, resetTimeCheaterFlag) {}

    public override string ToString()
    {
        return string.Format("[ServerPendingRewardMat: Id={0}, Pay={1}, ResetTimeCheaterFlag={2}]", Id, Pay, ResetTimeCheaterFlag);
    }
}
