/// Done once the player is signed in to Facebook.
public class ConnectToFacebookTask : QuestTask
{
    public ConnectToFacebookTask(QuestTaskItem item) : base(item) {}

    protected override void OnActivated()
    {
        if (FacebookManager.Instance.Online)
            IncreaseValue(TargetValue - Value);
        else
            FacebookManager.Instance.OnlineChangeEvent += OnOnlineChanged;
    }

    protected override void OnCompleted()
    {
        FacebookManager.Instance.OnlineChangeEvent -= OnOnlineChanged;
    }

    private void OnOnlineChanged(bool online)
    {
        if (online)
            IncreaseValue(TargetValue - Value);
    }

    public override void ShowGuide()
    {
        FacebookManager.Instance.LogIn();
    }
}
