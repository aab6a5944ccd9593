/// Microsoft Live (Windows Store) sign-in: a service of another platform, so it has no part on this one.
public class MicrosoftLiveManager : BaseManager
{
}
