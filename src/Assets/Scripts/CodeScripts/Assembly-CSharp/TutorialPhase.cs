/// A step of a tutorial: started once, completes once (with success or not) and tells the tutorial.
public abstract class TutorialPhase
{
    public event TutorialPhaseCompletedEventHandler Completed;

    public TutorialPhaseState State { get; private set; }

    public void Start()
    {
        if (State == TutorialPhaseState.WaitingForStart)
        {
            State = TutorialPhaseState.Working;
            OnStarted();
        }
    }

    public void Complete(bool success)
    {
        if (State == TutorialPhaseState.Working)
        {
            State = TutorialPhaseState.Completed;
            OnCompleted();
            if (Completed != null)
            {
                Completed(this, success);
            }
        }
    }

    protected virtual void OnStarted()
    {
    }

    protected virtual void OnCompleted()
    {
    }
}
