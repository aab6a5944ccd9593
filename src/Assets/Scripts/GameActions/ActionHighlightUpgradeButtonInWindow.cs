/*
 * When any window is shown, messages it to show an upgrade guide pointer. If quarter ids are
 * configured, they are passed along with the message. CheckEvent accepts every ShowWindow
 * regardless of the window's type.
 */
using UnityEngine;

public class ActionHighlightUpgradeButtonInWindow : WindowAction
{
	public int[] m_QuarterIDs;

	public string m_WindowTypeName;

	private void Awake()
	{
		this.GlobalEvent = global::GlobalEvent.ShowWindow;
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
		bool flag = globalEvent != this.GlobalEvent;
		if (!flag)
		{
			// A non-empty m_QuarterIDs sends ShowUpgradeGuidePointerIDs with the array. An empty
			// one sends ShowUpgradeGuidePointer with no argument. The array itself must be
			// non-null.
			bool flag2 = this.m_QuarterIDs.Length > 0;
			if (flag2)
			{
				(context as MonoBehaviour).SendMessage("ShowUpgradeGuidePointerIDs", this.m_QuarterIDs, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				(context as MonoBehaviour).SendMessage("ShowUpgradeGuidePointer", SendMessageOptions.DontRequireReceiver);
			}
			base.StartAutoFinish(5f);
		}
	}

	public override void Terminate()
	{
		base.Terminate();
	}
}
