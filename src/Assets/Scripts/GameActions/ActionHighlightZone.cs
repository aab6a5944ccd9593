/*
 * On the global map, restarts the configured zone's guide and focuses the map camera on the zone.
 * A missing zone shows nothing but still finishes after five seconds.
 */
using UnityEngine;

public class ActionHighlightZone : BaseAction
{
	public GlobalMapZone m_Area;

	private void Awake()
	{
		this.GlobalEvent = global::GlobalEvent.ShowGlobalMap;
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
		bool flag = this.m_Area != null;
		if (flag)
		{
			// Hiding before showing restarts a guide that may already be visible.
			this.m_Area.HideGuide();
			this.m_Area.ShowGuide();
			Vector3 destination;
			// Focus prefers the zone's balloon-position transform and falls back to the zone's own
			// position when none is set.
			bool flag2 = this.m_Area.m_balloonPosition != null;
			if (flag2)
			{
				destination = this.m_Area.m_balloonPosition.position;
			}
			else
			{
				destination = this.m_Area.transform.position;
			}
			GameManager.Instance.m_MapCamera.StartFocusing(destination);
		}
		base.StartAutoFinish(5f);
	}

	public override void Terminate()
	{
		base.Terminate();
	}
}
