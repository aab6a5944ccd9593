/// <summary>
/// Route skins: Summer (0, the default) and Winter (1).
/// </summary>
public enum RouteSkinType
{
  Summer,
  Winter
}
