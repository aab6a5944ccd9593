/// <summary>
/// Route display modes: Normal (0), followed by the map and window selection states.
/// </summary>
public enum RouteDisplayMode
{
  Normal,
  MapSelecting,
  MapSelected,
  WindowSelecting,
  WindowSelected,
}
