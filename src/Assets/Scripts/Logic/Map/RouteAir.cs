/// <summary>
/// Вид воздушного маршрута.
/// </summary>
public class RouteAir : RouteView
{
}
