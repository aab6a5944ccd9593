/*
 * Closes the active window if it is of type T and completes as succeeded; otherwise it closes
 * nothing and completes as failed.
 */
using Drameren;

public class  PhaseCloseWindow<T>  : TutorialPhase where T : UIBaseWindow {
    public PhaseCloseWindow() {
    }
    protected override void OnStarted() {
        T activeWindow = (WindowsManager.Instance.ActiveWindow as T);
        if (activeWindow != null) {
            activeWindow.Close();
            this.Complete(true);
        } else {
            this.Complete(false);
        }
    }
}
