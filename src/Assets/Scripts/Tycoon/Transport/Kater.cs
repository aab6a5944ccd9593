using UnityEngine;

/// The boat that sails along a water route while it is being built.
public class Kater : MonoBehaviour, ITestScriptEntity
{
	public RouteLogic Route { get; private set; }

	public void Bind(RouteLogic route)
	{
		Route = route;
		TransportManager.Instance.Katers.Add(this);
		UpdatePosition();
	}

	public void Unbind()
	{
		TransportManager.Instance.Katers.Remove(this);
		Route = null;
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
		RoutePoint point = Route.GetPoint(duration > 0f ? 1f - Route.RemainingTime / duration : 1f, false);
		transform.position = new Vector3(point.m_Position.x, point.m_Position.y, transform.position.z);
		transform.localEulerAngles = new Vector3(0f, 0f, point.m_Angle);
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
