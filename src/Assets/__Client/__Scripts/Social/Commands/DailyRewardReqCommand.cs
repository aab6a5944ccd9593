/// <summary>
/// Names the user.daily_bonus command and overrides nothing else, so sending and answer handling
/// come from ServerCommand.
/// </summary>
public class DailyRewardCommand : ServerCommand
{
    public override string CommandName
    {
        get { return "user.daily_bonus"; }
    }
}
