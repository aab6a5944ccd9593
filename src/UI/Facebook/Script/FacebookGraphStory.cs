/// An Open Graph story: the app's action on an object page.
public class FacebookGraphStory
{
	public FacebookGraphStory(string actionName, string objectName, string objectUrl)
	{
		ActionName = actionName;
		ObjectName = objectName;
		ObjectUrl = objectUrl;
	}

	public string ActionName { get; private set; }

	public string ObjectName { get; private set; }

	public string ObjectUrl { get; private set; }
}
