/// <summary>
/// Воздушный маршрут: строить нечего, он работает сразу и не улучшается.
/// </summary>
public class AirRouteLogic : RouteLogic
{
    public override TransportType TransportType
    {
        get { return TransportType.Air; }
    }

    protected override RouteState InitialState
    {
        get { return RouteState.Working; }
    }

    public override int GetMaxLevel()
    {
        return 0;
    }
}
