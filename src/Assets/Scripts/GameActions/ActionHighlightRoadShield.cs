/*
 * When route selection is activated, points a guide pointer at the selection panel of each
 * configured route and turns the map camera toward the nearest route. A route without a selection
 * panel gets neither a pointer nor a camera candidate. Every pointer shown is kept in
 * m_GuideObjects so that Terminate can hide it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionHighlightRoadShield : BaseAction
{
	public RouteLogic[] Routes;

	public List<UIHighlightPointer.Pointer> m_GuideObjects = new List<UIHighlightPointer.Pointer>();

	private void Awake()
	{
		this.GlobalEvent = global::GlobalEvent.ActivateSelectionRoute;
	}

	public override bool CheckEvent(GlobalEvent globalEvent, object context)
	{
		bool result;
		if (globalEvent == this.GlobalEvent)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public override void StartAction(GlobalEvent globalEvent, object context)
	{
		base.StartAction(globalEvent, context);
		List<Vector3> list = new List<Vector3>();
		GUIManager.Instance.m_Pointer.RemoveAllPointers();
		foreach (RouteLogic route in this.Routes)
		{
			RouteView component = route.GetComponent<RouteView>();
			bool flag = component.SelectingPanel != null;
			if (flag)
			{
				// The pointer is offset 100 units along Y from the panel and placed through the
				// interface camera, unlike map-object pointers, which use the game camera.
				this.m_GuideObjects.Add(GUIManager.Instance.m_Pointer.ShowPointer(component.SelectingPanel.transform, new Vector3(0f, 100f), GUIManager.Instance.m_InterfaceCamera, this, 5f));
				// The camera candidate is the route point at parameter 0.5, not the panel's
				// position.
				list.Add(route.GetPoint(0.5f, false).m_Position);
			}
		}
		// Same nearest-by-squared-distance choice as for highlighted objects. With no candidates,
		// the camera focuses on its own position.
		float num = float.MaxValue;
		Vector3 position = GameManager.Instance.m_MapCamera.transform.position;
		Vector3 startFocusAt = position;
		foreach (Vector3 vector in list)
		{
			float sqrMagnitude = (vector - position).sqrMagnitude;
			bool flag2 = sqrMagnitude < num;
			if (flag2)
			{
				num = sqrMagnitude;
				startFocusAt = vector;
			}
		}
		GameManager.Instance.m_MapCamera.StartFocusing(startFocusAt);
		base.StartAutoFinish(5f);
	}

	public override void Terminate()
	{
		base.Terminate();
		foreach (UIHighlightPointer.Pointer pointer in this.m_GuideObjects)
		{
			GUIManager.Instance.m_Pointer.HideSelectedPointer(pointer);
		}
	}
}
