/*
 * A city that is always available, accepts every route and returns itself from LinkRoute without
 * touching any quarters.
 */
using Drameren;

/// <summary>
/// Фейковый город, всегда доступный
/// </summary>
public class FakeCityLogic : CityLogic
{
    public override bool IsAvailable
    {
        get
        {
            return true;
        }
    }

    public override CheckResult CanLinkRoute(RouteLogic route)
    {
        return new CheckResult() { m_Success = true, m_Message = string.Empty };
    }

    public override object LinkRoute(RouteLogic route)
    {
        return this;
    }
}
