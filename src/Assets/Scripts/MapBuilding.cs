/*
 * Map sprite that keeps a duplicate-free list of attached routes and exposes it as a new array
 * copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapBuilding : MapSprite
{
	private List<RouteView> _routes = new List<RouteView>();

	public RouteView[] m_routes
	{
		get { return _routes.ToArray(); }
	}

	public void AddRoute(RouteView route)
	{
		if (!_routes.Contains(route))
		{
			_routes.Add(route);
		}
	}
}
