using UnityEngine;

/// Points at a building zone of the city on screen (cityItemId 0: whichever city is shown) and clicks it.
public class PhaseClickCityQuarterZone : PhaseClick
{
    private int m_CityItemId;
    private int m_ZoneItemId;

    public PhaseClickCityQuarterZone(int cityItemId, int zoneItemId)
    {
        m_CityItemId = cityItemId;
        m_ZoneItemId = zoneItemId;
    }

    protected override GameObject FindTarget()
    {
        CityScreen cityScreen = CityScreenManager.Instance.m_cityScreen;
        if (cityScreen == null || cityScreen.m_cityLogic == null || (m_CityItemId != 0 && cityScreen.m_cityLogic.CityItemId != m_CityItemId))
        {
            return null;
        }
        BuildingZoneView view = cityScreen.GetBuildingZoneView(m_ZoneItemId);
        return view != null ? view.gameObject : null;
    }

    protected override Camera FindCamera()
    {
        return GameManager.Instance.m_CityCamera.m_CameraComponent;
    }

    protected override void StartAction()
    {
        GameObject target = FindTarget();
        if (target != null)
        {
            GameManager.Instance.m_CityCamera.StartFocusing(target.transform.position);
        }
    }
}
