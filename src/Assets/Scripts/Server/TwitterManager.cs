/// The player's Twitter account (through the platform's Twitter proxy); GameManager does not register it as a manager.
public class TwitterManager
{
    private static TwitterManager s_Instance;

    private readonly ITwitterProxy m_Proxy = new TwitterProxyStub();

    public static TwitterManager Instance
    {
        get { return s_Instance ?? (s_Instance = new TwitterManager()); }
    }

    public void RequestAccess()
    {
        m_Proxy.RequestAccess();
    }
}
