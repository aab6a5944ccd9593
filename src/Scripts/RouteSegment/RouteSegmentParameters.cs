/*
 * Serializable per-level settings for a route segment: normal and rapid prices in game money, real
 * money and items, a contract time factor and a build duration. GetPrice and GetRapidPrice each
 * pack the matching fields into a new Pay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Drameren;

[Serializable]
public class RouteSegmentParameters : IComparable< RouteSegmentParameters >
{
    public int m_Level;
    public int m_GameMoneyPrice;
    public int m_RealMoneyPrice;

    public int m_RapidGameMoneyPrice;
    public int m_RapidRealMoneyPrice;

    public float m_ContractTimeFactor = 1.0f;

    public float m_BuildingDuration = 1.0f * 60.0f;

    public List<ItemPrice> m_ItemsPrice = new List<ItemPrice>();
    public List<ItemPrice> m_RapidItemsPrice = new List<ItemPrice>();

    public Pay GetPrice()
    {
        return
           new Pay() {
                m_GameMoney = m_GameMoneyPrice,
                m_RealMoney = m_RealMoneyPrice,
                m_Items = m_ItemsPrice
           };
    }

    public Pay GetRapidPrice()
    {
        return
           new Pay() {
                m_GameMoney = m_RapidGameMoneyPrice,
                m_RealMoney = m_RapidRealMoneyPrice,
                m_Items = m_RapidItemsPrice
           };
    }

    public int CompareTo(RouteSegmentParameters other)
    {
        // Returns the difference of the levels, so sorting puts segments in ascending level order.
        return m_Level - other.m_Level;
    }
}
