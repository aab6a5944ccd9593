/// The platform's deep links: each call hands out the next link the app was opened with (empty if none).
public interface IDeepLinkingProxy
{
	string GetDeepLink();
}
