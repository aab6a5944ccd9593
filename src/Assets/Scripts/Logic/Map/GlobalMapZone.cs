using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Зона глобальной карты: закрыта, пока её не откроют (за деньги или предметом) рядом с уже открытой зоной.
/// </summary>
public class GlobalMapZone : MonoBehaviour, ITestScriptEntity
{
    public int m_itemId;
    public bool m_OpenedByDefault;
    public List<GlobalMapZone> m_Neighbours = new List<GlobalMapZone>();
    public ZoneBaloon m_baloon;
    public Transform m_balloonPosition;

    private AreaItem m_Item;
    private bool m_Initialized;

    public event Action<GlobalMapZone> OpenedStateChange;

    public bool Opened { get; private set; }

    public AreaItem Item
    {
        get { return m_Item ?? (m_Item = PrefabData<ItemManager>.Instance.GetItem(m_itemId) as AreaItem); }
    }

    public void Initialize(bool opened)
    {
        Opened = opened || m_OpenedByDefault;
        if (!m_Initialized && m_baloon != null)
        {
            m_baloon.OnClicked += OnBaloonClicked;
        }
        m_Initialized = true;
    }

    public bool AnyNeighbourZoneOpened()
    {
        return m_Neighbours.Count == 0 || m_Neighbours.Any(n => n != null && n.Opened);
    }

    public bool CanOpen(bool showMessage)
    {
        string error = null;
        if (Opened)
            error = "zone_already_opened";
        else if (!AnyNeighbourZoneOpened())
            error = "zone_no_opened_neighbour";
        else if (Item != null && PlayerProfileManager.Instance.PlayerLevel < Item.PlayerLevel)
            error = "player_req_level";
        if (error != null && showMessage)
        {
            UiUtility.ShowServiceMessage(LocMan.GetStrFormat(error, Item != null ? Item.PlayerLevel : 0));
        }
        return error == null;
    }

    public void Open()
    {
        if (Opened)
        {
            return;
        }
        Opened = true;
        RefreshBaloon();
        foreach (GlobalMapZone neighbour in m_Neighbours.Where(n => n != null))
        {
            neighbour.RefreshBaloon();
        }
        if (OpenedStateChange != null)
        {
            OpenedStateChange(this);
        }
    }

    public bool OpenInstant()
    {
        if (!CanOpen(false))
        {
            return false;
        }
        Open();
        return true;
    }

    // шарик над закрытой зоной виден, когда рядом есть открытая зона
    public void RefreshBaloon()
    {
        if (m_baloon == null)
        {
            return;
        }
        bool show = !Opened && AnyNeighbourZoneOpened();
        int level = Item != null ? Item.PlayerLevel : 0;
        m_baloon.ShowBaloon(show, true, LocMan.GetStrFormat("basic_level", level.ToString()), PlayerProfileManager.Instance.PlayerLevel < level);
    }

    private void OnBaloonClicked()
    {
        if (!Opened && !RouteManager.Instance.SelectionModeActive)
        {
            WindowsManager.Instance.OpenWindow("UIOpenZoneWindowEx", new UIOpenZoneWindowEx.ContextData { m_Zone = this });
        }
    }

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0)
    {
        if (componentIdentifier != ComponentId.Own)
        {
            return false;
        }
        OnBaloonClicked();
        return true;
    }

    public void ShowGuide()
    {
        BaseGuide guide = GetComponent<BaseGuide>();
        if (guide != null)
        {
            guide.ShowGuide();
        }
    }

    public void HideGuide()
    {
        BaseGuide guide = GetComponent<BaseGuide>();
        if (guide != null)
        {
            guide.HideGuide();
        }
    }
}
