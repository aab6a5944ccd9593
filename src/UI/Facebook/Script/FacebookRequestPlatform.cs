/// The platform a Facebook request was sent from (put into the request's data).
public enum FacebookRequestPlatform
{
	IOS = 1,
	Android = 2,
}
