/*
 * Shows a screen-space marker over a route: either a city arrow or a build-road shield, depending
 * on the route's state. Initialize stores the arrow direction, the name and the route, then picks
 * a world anchor point on the route. It also subscribes to the route's state changes so that
 * Refresh runs again whenever the state changes. Refresh chooses the visible element and sets the
 * route view's display mode from IsOn. Clicks on either arrow or on the shield are re-raised as
 * events that carry this shield. Update writes the countdown text, and LateUpdate moves the marker
 * from game-camera space into window-camera space.
 */
using UnityEngine;
using Drameren;

public class UICityShield : MonoBehaviour
{
    /// <summary>
    /// Left and Right choose which arrow becomes the current one; Disable hides both arrows.
    /// </summary>
    public enum ArrowDirection
    {
        Left,
        Right,
        Disable
    }

    public UIMineWindowCityArrow m_LeftArrow;
    public UIMineWindowCityArrow m_RightArrow;
    public UIMineWindowBuildRoadShield m_BuildRoadShield;

    /// <summary>
    /// Backs the IsOn property. When SetCurrentArrow gets Disable it hides both arrows but leaves
    /// this field as it was, so IsOn still reads the last arrow that was chosen.
    /// </summary>
    private UIMineWindowCityArrow m_CurrentArrow;

    private ArrowDirection m_ArrowDirection;

    private string m_ArrowName;

    public RouteLogic Route { get; private set; }

    public event System.Action<UICityShield> OnCityButtonClicked;
    public event System.Action<UICityShield> OnRoadButtonClicked;

    public object Departure { get; set; }
    public object Destination { get; set; }

    public Camera WindowCamera { get; set; }
    public Camera GameCamera { get; set; }

    /// <summary>
    /// World-space anchor on the route. Initialize sets it, and LateUpdate projects it into window
    /// space every frame.
    /// </summary>
    public Vector3 Position { get; set; } 

    void Awake()
    {
        // Assigned before any use so that IsOn has an arrow to read even before Initialize runs.
        // All three visuals start hidden until Refresh picks one from the route state.
        m_CurrentArrow = m_LeftArrow;
        m_LeftArrow.gameObject.SetActive(false);
        m_RightArrow.gameObject.SetActive(false);
        m_BuildRoadShield.gameObject.SetActive(false);

        // Both arrows share one handler, so a click on either one raises OnCityButtonClicked with
        // this shield.
        m_LeftArrow.GetComponent<UIBaseButton>().OnButtonClick += OnCityButtonClick;
        m_RightArrow.GetComponent<UIBaseButton>().OnButtonClick += OnCityButtonClick;
        m_BuildRoadShield.GetComponent<UIBaseButton>().OnButtonClick += OnRoadButtonClick;
    }

    void OnDestroy()
    {
        m_LeftArrow.GetComponent<UIBaseButton>().OnButtonClick -= OnCityButtonClick;
        m_RightArrow.GetComponent<UIBaseButton>().OnButtonClick -= OnCityButtonClick;
        m_BuildRoadShield.GetComponent<UIBaseButton>().OnButtonClick -= OnRoadButtonClick;

        Route.StateChanged -= OnRouteStateChanged;
    }

    private void OnRoadButtonClick(UIBaseControl obj)
    {
        if (OnRoadButtonClicked != null)
        {
            OnRoadButtonClicked(this);
        }
    }

    private void OnCityButtonClick(UIBaseControl obj)
    {
        if (OnCityButtonClicked != null)
        {
            OnCityButtonClicked(this);
        }
    }

    /// <summary>
    /// Setting IsOn also pushes the new selection into the route view's display mode.
    /// </summary>
    public bool IsOn
    {
        get
        {
            return m_CurrentArrow.IsOn;
        }
        set
        {
            m_CurrentArrow.IsOn = value;
            RefreshRouteDiaplayMode();
        }
    }

    public void Initialize(ArrowDirection direction, string name, RouteLogic route)
    {
        m_ArrowName = name;
        m_ArrowDirection = direction;
        Route = route;
        // The first argument is 250 divided by the route length, a fixed distance written as a
        // fraction of the route; a route of length 1000 gives 0.25. The second argument is true
        // when the route's head node is not Departure, so Departure must be set before Initialize
        // is called.
        Position = Route.GetShieldPoint(250f / route.Length, Route.HeadNode != Departure);
        Route.StateChanged += OnRouteStateChanged;
        Refresh();
    }

    private void OnRouteStateChanged(RouteLogic arg1, RouteState arg2)
    {
        Refresh();

        // Entering Working also raises OnCityButtonClicked, just as if an arrow had been clicked.
        if (Route.State == RouteState.Working)
        {
            if (OnCityButtonClicked != null)
            {
                OnCityButtonClicked(this);
            }
        }
    }

    /// <summary>
    /// Working shows the chosen arrow labelled with the stored name and hides the shield. CanBuild
    /// shows the shield with a localized start label on blue. Building shows blue and Upgrading
    /// shows green, and Update fills the label for both. Any other state hides everything. Nothing
    /// happens while Route is null.
    /// </summary>
    public void Refresh()
    {
        if (Route != null)
        {
            if (Route.State == RouteState.Working)
            {
                SetCurrentArrow(m_ArrowDirection);
                m_BuildRoadShield.gameObject.SetActive(false);
                m_CurrentArrow.CityName = m_ArrowName;
            }
            else if (Route.State == RouteState.CanBuild)
            {
                SetCurrentArrow(ArrowDirection.Disable);
                m_BuildRoadShield.gameObject.SetActive(true);
                m_BuildRoadShield.m_ShieldLabel.text = LocMan.GetStr("start_build");
                m_BuildRoadShield.ShowBlueBackground();
            }
            else if (Route.State == RouteState.Building)
            {
                SetCurrentArrow(ArrowDirection.Disable);
                m_BuildRoadShield.gameObject.SetActive(true);
                m_BuildRoadShield.ShowBlueBackground();
            }
            else if (Route.State == RouteState.Upgrading)
            {
                SetCurrentArrow(ArrowDirection.Disable);
                m_BuildRoadShield.gameObject.SetActive(true);
                m_BuildRoadShield.ShowGreenBackground();
            }
            else
            {
                SetCurrentArrow(ArrowDirection.Disable);
                m_BuildRoadShield.gameObject.SetActive(false);
            }

            RefreshRouteDiaplayMode();
        }
    }

    private void RefreshRouteDiaplayMode()
    {
        // Finds the route's view by id; its display mode records whether the current arrow is on.
        var route = RouteManager.Instance.FindRouteView(Route.Id);
        if (IsOn)
        {
            route.DisplayMode = RouteDisplayMode.WindowSelected;
        }
        else
        {
            route.DisplayMode = RouteDisplayMode.WindowSelecting;
        }
    }

    /// <summary>
    /// Right and Left show only that arrow and make it current. Any other value hides both arrows.
    /// </summary>
    private void SetCurrentArrow(ArrowDirection direction)
    {
        if (direction == ArrowDirection.Right)
        {
            m_CurrentArrow = m_RightArrow;
            m_RightArrow.gameObject.SetActive(true);
            m_LeftArrow.gameObject.SetActive(false);
        }
        else if (direction == ArrowDirection.Left)
        {
            m_CurrentArrow = m_LeftArrow;
            m_LeftArrow.gameObject.SetActive(true);
            m_RightArrow.gameObject.SetActive(false);
        }
        else
        {
            m_LeftArrow.gameObject.SetActive(false);
            m_RightArrow.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (Route != null)
        {
            if (Route.State == RouteState.Building || Route.State == RouteState.Upgrading)
            {
                // Runs every frame while building or upgrading, so the remaining seconds,
                // formatted as hours, minutes and seconds, replace whatever text Refresh left on
                // the label.
                m_BuildRoadShield.m_ShieldLabel.text = Tools.GetHHMMSStime(System.TimeSpan.FromSeconds(Route.RemainingTime));
            }
        }
    }

    void LateUpdate()
    {
        if (GameCamera != null && WindowCamera != null)
        {
            // Projects Position through the game camera to a screen point, then back through the
            // window camera. The transform keeps its own z, so only x and y follow the route.
            Vector3 screenPoint = GameCamera.WorldToScreenPoint(Position);
            Vector3 windowSpacePos = WindowCamera.ScreenToWorldPoint(screenPoint);
            var newPos = new Vector3(windowSpacePos.x, windowSpacePos.y, transform.position.z);

            transform.position = newPos;
        }
    }
}
