/// Asks the server for the daily bonus when the game starts and comes back; the bonus itself arrives as a
/// pending reward (ServerPendingRewardDailyBonus) and is shown by ServerPendingRewardManager.
public class DailyRewardManager : BaseManager
{
    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        RequestDailyBonus();
    }

    public override void OnPause(bool paused)
    {
        base.OnPause(paused);
        if (!paused)
            RequestDailyBonus();
    }

    private void RequestDailyBonus()
    {
        if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
            ServerCommandTransport.Instance.EnqueueCommand(new DailyRewardCommand());
    }
}
