using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Вид маршрута на карте: отрезки пути, режим показа и табличка выбора.
/// </summary>
public class RouteView : MonoBehaviour
{
    public const string SelectingPanelPath = "Prefabs/GUI/UIRouteSelectingPanel";

    public float m_RouteDisplayLayer;

    private RouteLogic m_Logic;
    private RouteDisplayMode m_DisplayMode = RouteDisplayMode.Normal;
    private Transform[] m_Segments;

    public RouteLogic RouteLogic
    {
        get { return m_Logic ?? (m_Logic = GetComponent<RouteLogic>()); }
    }

    public UIRouteSelectingPanel SelectingPanel { get; private set; }

    public virtual GameObject ServiceTransport
    {
        get { return null; }
    }

    public RouteDisplayMode DisplayMode
    {
        get { return m_DisplayMode; }
        set
        {
            m_DisplayMode = value;
            Refresh();
        }
    }

    public Transform[] Segments
    {
        get
        {
            if (m_Segments == null && RouteLogic != null && RouteLogic.RouteProfile != null)
            {
                IList<Vector3> points = RouteLogic.Points;
                m_Segments = new Transform[points.Count - 1];
                for (int i = 1; i < points.Count; i++)
                {
                    GameObject segment = new GameObject("Segment " + i);
                    segment.transform.parent = transform;
                    segment.transform.position = (points[i - 1] + points[i]) / 2f;
                    m_Segments[i - 1] = segment.transform;
                }
            }
            return m_Segments ?? new Transform[0];
        }
    }

    protected virtual void Start()
    {
        RouteManager.Instance.RegisterRouteView(this);
        RouteLogic.StateChanged += OnRouteStateChanged;
        CreateSelectingPanel();
        Refresh();
    }

    protected virtual void OnDestroy()
    {
        if (m_Logic != null)
        {
            m_Logic.StateChanged -= OnRouteStateChanged;
        }
        if (SelectingPanel != null)
        {
            Destroy(SelectingPanel.gameObject);
        }
    }

    protected virtual void OnRouteStateChanged(RouteLogic route, RouteState state)
    {
        Refresh();
    }

    public void Refresh()
    {
        if (RouteLogic == null)
        {
            return;
        }
        bool selecting = m_DisplayMode == RouteDisplayMode.MapSelecting || m_DisplayMode == RouteDisplayMode.MapSelected;
        if (SelectingPanel != null)
        {
            SelectingPanel.gameObject.SetActive(selecting);
            SelectingPanel.m_RouteDisplayLayer = m_RouteDisplayLayer;
            if (selecting)
            {
                SelectingPanel.Refresh();
            }
        }
    }

    private void CreateSelectingPanel()
    {
        GameObject prefab = DynamicContentProvider.Load(SelectingPanelPath) as GameObject;
        if (prefab == null)
        {
            return;
        }
        GameObject panel = Instantiate(prefab) as GameObject;
        GameObject layer = GUIManager.Instance.GetLayer(InterfaceLayer.InfoLayer);
        panel.transform.parent = layer != null ? layer.transform : transform;
        SelectingPanel = panel.GetComponent<UIRouteSelectingPanel>();
        if (SelectingPanel == null)
        {
            return;
        }
        GameObject anchor = new GameObject("Selecting Panel Anchor");
        anchor.transform.parent = transform;
        anchor.transform.position = RouteLogic.GetShieldPoint(0.5f, false);
        SelectingPanel.WorldAnchor = anchor.transform;
        SelectingPanel.Bind(RouteLogic);
        SelectingPanel.OnButtonClick += OnSelectingPanelClick;
    }

    private void OnSelectingPanelClick(UIRouteSelectingPanel panel)
    {
        RouteManager.Instance.ProcessRouteSelection(RouteLogic);
    }
}
