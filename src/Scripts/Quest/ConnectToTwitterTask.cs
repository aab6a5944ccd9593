/// <summary>
/// A quest task whose guide only requests Twitter access; activation and completion do nothing.
/// </summary>
public class ConnectToTwitterTask : QuestTask
{
    public ConnectToTwitterTask(QuestTaskItem item) : base(item) {}
    protected override void	OnActivated(){}
    protected override void OnCompleted(){}

    public override void ShowGuide()
    {
        TwitterManager.Instance.RequestAccess();
    }
}
