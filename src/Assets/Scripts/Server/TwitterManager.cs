/// The player's Twitter account (through the platform's Twitter proxy).
public class TwitterManager : BaseManager
{
    private readonly ITwitterProxy m_Proxy = new TwitterProxyStub();

    public static TwitterManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<TwitterManager>() : null; }
    }

    public void RequestAccess()
    {
        m_Proxy.RequestAccess();
    }
}
