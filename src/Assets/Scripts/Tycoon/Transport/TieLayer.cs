using UnityEngine;

/// <summary>
/// Путеукладчик: ползёт по строящейся железной дороге по мере постройки.
/// </summary>
public class TieLayer : MonoBehaviour, ITestScriptEntity
{
    public RouteLogic Route { get; private set; }

    public void Bind(RouteLogic route)
    {
        Route = route;
        Builders.Add(this);
        UpdatePosition();
    }

    public void Unbind()
    {
        Builders.Remove(this);
        Route = null;
    }

    // The manager's list of this kind of builder.
    protected virtual System.Collections.IList Builders
    {
        get { return TransportManager.Instance.Tielayers; }
    }

    private void Update()
    {
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        if (Route == null)
        {
            return;
        }
        float duration = Route.GetBuildingDuration();
        float progress = duration > 0f ? 1f - Route.RemainingTime / duration : 1f;
        RoutePoint point = Route.GetPoint(progress, false);
        transform.position = new Vector3(point.m_Position.x, point.m_Position.y, transform.position.z);
        transform.localEulerAngles = new Vector3(0f, 0f, point.m_Angle);
    }

    private void OnClick()
    {
        CallEvent(ComponentId.Own, UIEventId.OnClick);
    }

    // A click on the builder offers to finish the route's building at once.
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0)
    {
        if (componentIdentifier != ComponentId.Own || Route == null)
        {
            return false;
        }
        WindowsManager.Instance.OpenWindow("UIRapidWindow", Route);
        return true;
    }
}
