using System.Collections.Generic;
using Drameren;

/// <summary>
/// Узел, который маршрут соединяет (город, рудник, квартал на карте).
/// </summary>
public interface IRouteNode
{
    int Id { get; }
    string Name { get; }
    int TileId { get; }
    bool IsAvailable { get; }
    List<RouteLogic> Routes { get; }
    CheckResult CanLinkRoute(RouteLogic route);
    object LinkRoute(RouteLogic route);
}
