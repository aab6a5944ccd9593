using UnityEngine;

/// <summary>
/// Вид железной дороги: пока дорога строится, по ней идёт путеукладчик.
/// </summary>
public class RouteTrain : RouteView
{
    private TieLayer m_TieLayer;

    public override GameObject ServiceTransport
    {
        get { return m_TieLayer != null ? m_TieLayer.gameObject : null; }
    }

    protected override void Start()
    {
        base.Start();
        RefreshTieLayer();
    }

    protected override void OnRouteStateChanged(RouteLogic route, RouteState state)
    {
        base.OnRouteStateChanged(route, state);
        RefreshTieLayer();
    }

    private void RefreshTieLayer()
    {
        bool building = RouteLogic.State == RouteState.Building;
        if (building && m_TieLayer == null)
        {
            GameObject go = new GameObject("TieLayer");
            go.transform.parent = transform;
            m_TieLayer = go.AddComponent<TieLayer>();
            m_TieLayer.Bind(RouteLogic);
        }
        else if (!building && m_TieLayer != null)
        {
            m_TieLayer.Unbind();
            Destroy(m_TieLayer.gameObject);
            m_TieLayer = null;
        }
    }
}
