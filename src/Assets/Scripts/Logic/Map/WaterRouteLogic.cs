/// <summary>
/// Водный путь между рудником и портовым городом.
/// </summary>
public class WaterRouteLogic : RouteLogic
{
    public override TransportType TransportType
    {
        get { return TransportType.Water; }
    }
}
