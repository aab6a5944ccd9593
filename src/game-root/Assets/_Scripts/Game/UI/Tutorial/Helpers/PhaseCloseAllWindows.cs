/// <summary>
/// Closes every window, then completes at once as succeeded.
/// </summary>
public class PhaseCloseAllWindows : TutorialPhase{
    public PhaseCloseAllWindows(){
    }
    protected override void OnStarted(){
        WindowsManager.Instance.CloseAllWindows();
        Complete(true);
    }
}
