/// <summary>
/// Вид водного пути.
/// </summary>
public class RouteWater : RouteView
{
}
