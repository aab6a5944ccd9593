/// <summary>
/// Route types are numbered from 1: train is 1, water 2 and air 3.
/// </summary>
public enum RouteType
{
  TrainRoute = 1,
  WaterRoute,
  AirRoute,
}
