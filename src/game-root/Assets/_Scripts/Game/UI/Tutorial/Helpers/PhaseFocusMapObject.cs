/// <summary>
/// Focuses the tutorial on a train route on the map. The target is the middle segment of the
/// route's segment array. Before the click, the map camera pans to the point halfway along the
/// route, and the click does nothing of its own. Button and focus size, arrow style and both
/// viewport offsets are fixed at construction; the defaults are sizes of 10, a downward arrow and
/// zero offsets.
/// </summary>
public class PhaseFocusMapRoutes : PhaseClick {
    private int m_RouteId;
    private float m_ButtonSize;

    private float m_FocusSize;

    private TutorialArrowStyle m_ArrowStyle;
    
    private UnityEngine.Vector2 m_ArrowOffset;
    private UnityEngine.Vector2 m_FocusOffset;
    public PhaseFocusMapRoutes(
        int routeId, 
        float buttonSize = 10f, 
        float focusSize = 10f, 
        TutorialArrowStyle arrowStyle = TutorialArrowStyle.Down, 
        UnityEngine.Vector2 arrowOffset = default(UnityEngine.Vector2), 
        UnityEngine.Vector2 focusOffset = default(UnityEngine.Vector2))  {
        this.m_RouteId = routeId;
        this.m_ButtonSize = buttonSize;
        this.m_FocusSize = focusSize;
        this.m_ArrowStyle = arrowStyle;
        this.m_ArrowOffset = arrowOffset;
        this.m_FocusOffset = focusOffset;
    }
    protected override UnityEngine.GameObject FindTarget() {
        TrainRouteLogic route = RouteManager.Instance.GetRoute(m_RouteId) as TrainRouteLogic;
        if (route != null && route.Segments != null && route.Segments.Length > 0) {
            // Integer division picks the middle. With 5 segments this is index 2; with 4 segments
            // it is also index 2, the later of the two central segments.
            int middle = route.Segments.Length / 2;
            return route.Segments[middle].gameObject;
        }
        return null;
    }
    protected override void StartAction() {
        // Unlike FindTarget, this path accepts any route kind, not only train routes, because it
        // only needs GetPoint.
        RouteLogic route = RouteManager.Instance.GetRoute(m_RouteId);
        if (route != null) {
            RoutePoint point = route.GetPoint(0.5f, false);
            GameManager.Instance.m_MapCamera.StartFocusing(point.m_Position);
        }
    }
    protected override void ClickAction() {
    }
    protected override UnityEngine.Camera FindCamera() {
        return GameManager.Instance.m_MapCamera.m_CameraComponent;
    }
    protected override float GetButtonSize() {
        return m_ButtonSize;
    }
    protected override float GetFocusSize() {
        return m_FocusSize;
    }
    protected override TutorialArrowStyle GetArrowStyle() {
        return m_ArrowStyle;
    }
    protected override UnityEngine.Vector2 GetArrowViewportOffset() {
        return m_ArrowOffset;
    }
    protected override UnityEngine.Vector2 GetFocusViewportOffset() {
        return m_FocusOffset;
    }
}
