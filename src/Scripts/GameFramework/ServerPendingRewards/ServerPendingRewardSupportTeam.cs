/*
 * Support team reward: a distinct runtime type whose Pay the manager deposits under
 * ServerSupportTeam.
 */
using Drameren;

public class ServerPendingRewardSupportTeam : ServerPendingReward
{
    public ServerPendingRewardSupportTeam(long id, Pay pay, bool resetTimeCheaterFlag) : base(id, pay, resetTimeCheaterFlag) {}

    public override string ToString()
    {
        return string.Format("[ServerPendingRewardSupportTeam: Id={0}, Pay={1}, ResetTimeCheaterFlag={2}]", Id, Pay, ResetTimeCheaterFlag);
    }
}
