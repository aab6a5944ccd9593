/// <summary>
/// Дорога от рудника к городу и её табличка в окне рудника.
/// </summary>
public class CityConnectionInfo
{
    public RouteLogic m_Route;
    public UICityShield m_CityShield;
}
