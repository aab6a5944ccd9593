/// <summary>
/// Social network kinds: None is 0, then Facebook through Circle take 1 to 4.
/// </summary>
public enum SocialNetworkType
{
  None,
  Facebook,
  GameCenter,
  GooglePlay,
  Circle,
}
