/*
 * Creates and looks up one instance's routes, each a child object found by the RouteView it
 * carries. The m_routes property caches the RouteView components of direct children. CreateRoutes,
 * DeleteAllRoutes and AddRoute clear that cache so the next read rescans, while a single
 * CreateRoute call leaves it as it was. CreateRoutes instantiates profile-filtered routes from
 * prefabs named by six-digit ids. AddRoute builds a route object from scratch, adding the logic
 * and companion component that match the profile's route type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Контейнер маршрутов. Маршруты (Route) создаются и хранятся здесь.
/// </summary>
public class RouteContainer : BaseContainer
{
    public const string PathToRoutePrefabs = "Prefabs/Routes/"; // путь к префабам маршрутов

    [SerializeField, HideInInspector]
    private int m_newRouteIndex = 0;

    [System.NonSerialized] private RouteView[] _routes;

    public RouteView[] m_routes
    {
        get
        {
            // The array is built once from direct children and reused until a method sets _routes
            // back to null.
            if (_routes == null)
            {
                List<RouteView> foundRoutes = new List<RouteView>();
                foreach (Transform child in transform)
                {
                    RouteView route = child.GetComponent<RouteView>();
                    if (route != null)
                    {
                        foundRoutes.Add(route);
                    }
                }
                _routes = foundRoutes.ToArray();
            }
            return _routes;
        }
    }

    public RouteView GetRoute(int routeId)
    {
        foreach (var route in m_routes)
        {
            // Children without a RouteLogic are skipped, and the first view whose profile id
            // matches is returned.
            RouteLogic logic = route.GetComponent<RouteLogic>();
            if (logic != null && logic.Profile.m_Id == routeId)
            {
                return route;
            }
        }
        return null;
    }

    public void DeleteAllRoutes()
    {
        // Clearing the cache means the next m_routes read rescans the children instead of
        // returning the deleted views.
        _routes = null;
        DeleteAllChildObjects();
    }

    public void CreateRoutes(int instanceItemId)
    {
        RouteProfileData routeProfiles = DynamicContentProvider.Load("GameData/MapObjectProfiles/RouteProfiles") as RouteProfileData;
        if (routeProfiles == null)
        {
            Debug.LogError("Cannot load RouteProfileData");
            return;
        }

        var routes = routeProfiles.m_ProfileList.Where(r => r.m_InstanceItemId == instanceItemId);
        foreach (var route in routes)
        {
            CreateRoute(route);
        }

        // Manually drop cached routes list
        _routes = null;
    }

    /// <summary>
    /// Создает (Instantiates) указанный маршрут
    /// </summary>
    /// <param name="profile">Профайл маршрута</param>
    public RouteLogic CreateRoute(RouteProfile profile)
    {
        int routeId = profile.m_Id;

        RouteLogic logic = null;

        // Example: route id 57 loads "Prefabs/Routes/000057"; if there is no prefab, null is
        // returned without a log.
        GameObject routeGroup = DynamicContentProvider.Load(PathToRoutePrefabs + routeId.ToString("D6")) as GameObject;

        if (routeGroup != null)
        {
            GameObject newRoute = GameObject.Instantiate(routeGroup) as GameObject;
            newRoute.transform.parent = transform;
            // The route prefab is placed at the container's origin.
            newRoute.transform.localPosition = Vector3.zero;

            logic = newRoute.GetComponent<RouteLogic>();
            if (logic == null)
            {
                Debug.LogError("Cannot get component RouteLogic");
                return null;
            }

            logic.Initialize(profile);
        }
        return logic;
    }

    public IEnumerable<T> GetRoutes<T>() where T : RouteView
    {
        List<T> result = new List<T>();
        foreach (var route in m_routes)
        {
            // Filtering uses the runtime type, and a new list is built on each call.
            if (route is T)
            {
                result.Add(route as T);
            }
        }
        return result;
    }

    public RouteLogic AddRoute(RouteProfile profile)
    {
        GameObject go = new GameObject();
        RouteLogic routeLogic = null;
        // Each case names the object after type and id, e.g. "Train (12)".
        switch (profile.m_Type)
        {
            case RouteType.TrainRoute:
            {
                go.name = string.Format("Train ({0})", profile.m_Id);
                routeLogic = go.AddComponent<TrainRouteLogic>();
                go.AddComponent<RouteTrain>();
                break;
            }
            case RouteType.WaterRoute:
            {
                go.name = string.Format("Water ({0})", profile.m_Id);
                routeLogic = go.AddComponent<WaterRouteLogic>();
                go.AddComponent<RouteWater>();
                break;
            }
            case RouteType.AirRoute:
            {
                go.name = string.Format("Air ({0})", profile.m_Id);
                routeLogic = go.AddComponent<AirRouteLogic>();
                go.AddComponent<RouteAir>();
                break;
            }
        }

        routeLogic.Initialize(profile);
        go.transform.parent = gameObject.transform;
        // When the head node is a MonoBehaviour, the route object moves to its position; otherwise
        // it stays at the world origin where it was created.
        if (routeLogic.HeadNode is MonoBehaviour)
        {
            go.transform.position = (routeLogic.HeadNode as MonoBehaviour).transform.position;
        }

        // Clears the cache so the new route appears in m_routes.
        RefreshRouteList();
        return routeLogic;
    }

    private void RefreshRouteList()
    {
        _routes = null;
    }
}
