/*
 * City-screen action for one configured city: it shows five-second guides on the listed building
 * zones and hides them on Terminate.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///   <para>Только для города.</para>
/// </summary>
public class ActionHighlightBuildingZones : BaseAction
{
    public int m_cityId;
    public int[] m_buildingZoneIds;

    private List<BaseGuide> m_GuideObjects = new List<BaseGuide>();

    private void Awake()
    {
        this.GlobalEvent = GlobalEvent.ShowCityScreen;
    }

    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        // Only a ShowCityScreen event whose context is a CityScreen for m_cityId matches; other
        // cities and other contexts are rejected.
        if (globalEvent != this.GlobalEvent) return false;

        CityScreen cs = context as CityScreen;
        if (cs == null || cs.m_cityLogic.CityItemId != m_cityId)
            return false;

        return true;
    }
    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);

        CityScreen city = context as CityScreen;

        foreach (var zoneId in m_buildingZoneIds)
        {
            BuildingZoneView zone = city.GetBuildingZoneView(zoneId);
            // Zone IDs the city cannot resolve are skipped without error.
            if (zone != null)
                m_GuideObjects.Add(zone.ShowGuide(5f));
        }

        this.StartAutoFinish(5f);
    }

    public override void Terminate()
    {
        base.Terminate();

        foreach (var item in m_GuideObjects)
            if (item != null)
                item.HideGuide();
    }
}
