using Drameren;

public class ServerPendingRewardCommon : ServerPendingReward
{
    public ServerPendingRewardCommon(long id, Pay pay, bool resetTimeCheaterFlag) : base(id, pay, resetTimeCheaterFlag) {}

    public override string ToString()
    {
        return string.Format("[ServerPendingRewardCommon: Id={0}, Pay={1}, ResetTimeCheaterFlag={2}]", Id, Pay, ResetTimeCheaterFlag);
    }
}
