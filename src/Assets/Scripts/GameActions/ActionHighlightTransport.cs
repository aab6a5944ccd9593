/*
 * On the global map, clears earlier pointers, points at the first segment of the configured
 * transport's view, and focuses the map camera there. Without a transport nothing is shown, but
 * the five-second finish is still scheduled.
 */
using UnityEngine;

public class ActionHighlightTransport : BaseAction
{
	public TransportLogic m_Transport;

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
		bool flag = this.m_Transport != null;
		if (flag)
		{
			GUIManager.Instance.m_Pointer.RemoveAllPointers();
			// Only Segments[0] is used, so the transport view needs at least one segment.
			GUIManager.Instance.m_Pointer.ShowPointer(this.m_Transport.View.Segments[0].transform, Vector3.zero, GUIManager.Instance.m_GameCamera, this, 5f);
			GameManager.Instance.m_MapCamera.StartFocusing(this.m_Transport.View.Segments[0].transform.position);
		}
		base.StartAutoFinish(5f);
	}

	public override void Terminate()
	{
		base.Terminate();
	}
}
