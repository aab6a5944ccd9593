/*
 * Serializable record linking a route to a city by their ids.
 */
using System;

[Serializable]
public class MineCityRoute
{
    public int m_id;
    public int m_routeId;
    public int m_cityId;
}
