/// Lets only the given windows open while the tutorial runs (the tutorial resets the filter when it ends).
public class PhaseEnableWindowFilter : TutorialPhase
{
    private string[] m_WindowNames;

    public PhaseEnableWindowFilter(string[] windowNames)
    {
        m_WindowNames = windowNames ?? new string[0];
    }

    protected override void OnStarted()
    {
        WindowFilter filter = WindowsManager.Instance.OpenFilter;
        filter.ResetFilter();
        foreach (string name in m_WindowNames)
        {
            filter.AddFilter(name);
        }
        filter.Enabled = true;
        Complete(true);
    }
}
