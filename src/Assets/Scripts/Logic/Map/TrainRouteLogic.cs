using UnityEngine;

/// <summary>
/// Железная дорога между рудником и городом.
/// </summary>
public class TrainRouteLogic : RouteLogic
{
    public override TransportType TransportType
    {
        get { return TransportType.Train; }
    }

    // отрезки пути, нарисованные видом маршрута
    public Transform[] Segments
    {
        get
        {
            RouteView view = GetComponent<RouteView>();
            return view != null ? view.Segments : new Transform[0];
        }
    }
}
