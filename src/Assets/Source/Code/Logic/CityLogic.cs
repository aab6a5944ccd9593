/*
 * A map city that acts as a route node. It counts as available when it has no map zone or its zone
 * is open. Route checks and route linking go to the transport quarters of the bound
 * CityScreenLogic, with train or water quarters chosen by the route's type. In play mode,
 * Initialize sets up the route list, the item data and the zone subscription, binds the city
 * screen and registers with RouteManager. Only after that do the availability, linking and mine
 * lookups have data to work on.
 */
using System;
using System.Collections.Generic;

using System.Linq;

using LorvoRiaUtils.Enumerations;

using Drameren;

using UnityEngine;

/// <summary>
/// Представляет город.
/// </summary>
public class CityLogic : MapObjectLogic, IUnique, IRouteNode, ITestScriptEntity
{
    /// <summary>
    /// Raised from OnMapZoneOpened each time the zone fires OpenedStateChange; the handler does not
    /// check which way the zone's state changed.
    /// </summary>
    public event Action OnBecomeAvailable;

    public CityItem ItemData { get; private set; }

    public List<RouteLogic> Routes { get; private set; }

    /// <summary>
    /// Зона карты, в которой находится город
    /// </summary>
    public GlobalMapZone MapZone { get; private set; }

    public CityProfile CityProfile { get; private set; }

    /// <summary>
    /// Доступен ли город
    /// </summary>
    public virtual bool IsAvailable
    {
        get
        {
            if (MapZone == null || MapZone.Opened) // если зона города не определена или она открыта
                return true;

            return false;
        }
    }

    /// <summary>
    /// Построен ли город
    /// </summary>
    public virtual bool IsBuilt
    {
        get
        {
            // The base city always reports itself as built; subclasses may override this.
            return true;
        }
    }

    public virtual int TileId
    {
        // Read from the base Profile rather than CityProfile, so it works for any profile type
        // passed to Initialize.
        get { return Profile.m_TileId; }
    }

    public virtual string Name
    {
        get { return LocMan.GetStr(ItemData.m_itemNameKey); }
    }

    /// <summary>
    /// Quarters are tried in order and the first successful result is returned as is. If none
    /// succeeds, the first failure carrying an m_FixAction is returned. Otherwise a failure with
    /// the type-specific message is returned. A route that is neither train nor water leaves both
    /// quarters and errorMessage null, so the result falls back to "default_error".
    /// </summary>
    public virtual CheckResult CanLinkRoute(RouteLogic route)
    {
        if (!IsAvailable) // если город недоступен для подключения
            return new CheckResult() { m_Success = false, m_Message = LocMan.GetStrFormat("city_not_available", LocMan.GetStr(ItemData.m_itemNameKey)) };

        IEnumerable<BaseQuarterLogic> quarters = null;
        string errorMessage = null;

        if (route is TrainRouteLogic)
        {
            quarters = CityScreenLogic.GetQuarters().Where(q => q.m_item.m_type == QuarterItem.QuarterType.TransportTrain); // выбираем транспортные кварталы для поездов
            errorMessage = LocMan.GetStrFormat("no_transport_train_quarters_in_city", LocMan.GetStr(ItemData.m_itemNameKey));
        }
        else if (route is WaterRouteLogic)
        {
            quarters = CityScreenLogic.GetQuarters().Where(q => q.m_item.m_type == QuarterItem.QuarterType.TransportWater);
            errorMessage = LocMan.GetStrFormat("no_transport_water_quarters_in_city", LocMan.GetStr(ItemData.m_itemNameKey));
        }

        if (quarters != null)
        {
            // Keeps only the first fixable failure, so a quarter's repair suggestion is shown in
            // place of the generic "no quarters" message.
            CheckResult fixedAction = null;

            foreach (BaseQuarterLogic quarter in quarters)
            {
                CheckResult result = quarter.CanLinkRoute(route);
                if (result.m_Success) // Если квартал может подключить маршрут
                    return result;

                // Найдём первое исправимое действие
                if (fixedAction == null && result.m_FixAction != null)
                    fixedAction = result;
            }

            // Если в одном из кварталов есть исправимое действие, то вернём его
            if (fixedAction != null)
                return fixedAction;
        }

        // Не найдено ни одного подходящего квартала
        return new CheckResult() { m_Success = false, m_Message = errorMessage ?? LocMan.GetStr("default_error") };
    }

    /// <summary>
    /// Returns object rather than a quarter type so that an override can return some other linking
    /// object.
    /// </summary>
    public virtual object LinkRoute(RouteLogic route)
    {
        BaseQuarterLogic quarter = null;

        if (route is TrainRouteLogic)
        {
            // Reads the Quarters property, whereas CanLinkRoute calls GetQuarters(). The (bool)
            // cast uses CheckResult's conversion operator, so only a quarter whose check passes
            // can be chosen.
            quarter = CityScreenLogic.Quarters.FirstOrDefault(q => q.m_item.m_type == QuarterItem.QuarterType.TransportTrain && (bool)q.CanLinkRoute(route));
        }
        else if (route is WaterRouteLogic)
        {
            quarter = CityScreenLogic.Quarters.FirstOrDefault(q => q.m_item.m_type == QuarterItem.QuarterType.TransportWater && (bool)q.CanLinkRoute(route));
        }

        if (quarter != null)
            quarter.LinkRoute(route);

        return quarter;  //Возвращает квартал, который соединил маршрут, или null
    }

    public CityScreenLogic CityScreenLogic
    {
        get
        {
            return m_CityScreenLogic;
        }
    }

    private CityScreenLogic m_CityScreenLogic;

    public override void Initialize(MapObjectProfile profile)
    {
        base.Initialize(profile);

        // Becomes null if the profile is not a CityProfile.
        CityProfile = profile as CityProfile;

        // Outside play mode only the profile is stored. Routes, ItemData, MapZone and the screen
        // binding stay unset.
        if (!Application.isPlaying)
            return;

        Routes = new List<RouteLogic>();

        ItemData = (PrefabData<ItemManager>.Instance.GetItem(CityProfile.m_ItemId) as CityItem);

        IEnumerable<GlobalMapZone> zones = GlobalMapZoneManager.Instance.Zones;
        // Takes the first zone whose item lists this city's item id and subscribes to it once; the
        // break keeps any later zone that also lists it from replacing it.
        foreach (GlobalMapZone zone in zones)
        {
            if (zone.Item != null && zone.Item.m_cityItemIds.Contains(CityProfile.m_ItemId)) // если зона содержит этот город
            {
                MapZone = zone;
                MapZone.OpenedStateChange += OnMapZoneOpened;
                break;
            }
        }

        // May be null when the screen manager has no city for this item id; binding then does not
        // happen.
        m_CityScreenLogic = CityScreenManager.Instance.GetCity(CityProfile.m_ItemId);
        if (m_CityScreenLogic != null)
            m_CityScreenLogic.BindCityLogic(this);

        // Registered last, so the route manager receives a node whose routes list, zone and screen
        // link are already set.
        RouteManager.Instance.RegisterNode(this);
    }

    private void OnMapZoneOpened(GlobalMapZone zone)
    {
        if (OnBecomeAvailable != null)
            OnBecomeAvailable();
    }

    /// <summary>
    /// Each route adds at most one mine, with the head end checked first. A route joining two mines
    /// adds only its head, and a mine reached by two routes appears twice.
    /// </summary>
    public IEnumerable<MineLogic> GetConnectedMines()
    {
        List<MineLogic> mines = new List<MineLogic>();
        foreach (RouteLogic route in Routes)
        {
            if (route.HeadNode as MineLogic != null)
                mines.Add(route.HeadNode as MineLogic); // Добавляем шахту, если это она
            else if (route.TailNode as MineLogic != null)
                mines.Add(route.TailNode as MineLogic);
        }

        return mines;
    }

    /// <summary>
    /// Вызов события
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        // Only ComponentId.Own is handled: the event's string value is sent as a Unity message to
        // this object's GameObject.
        if (componentIdentifier == ComponentId.Own)
        {
            gameObject.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        return false;
    }

    /// <summary>
    /// Explicit interface implementation that returns the base Id, not the city item id.
    /// </summary>
    int IUnique.Id
    {
        get
        {
            return Id;
        }
    }
}
