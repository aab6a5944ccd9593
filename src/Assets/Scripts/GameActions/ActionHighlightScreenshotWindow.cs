/*
 * Once the screenshot window is shown, messages it to display two guides and schedules the timed
 * finish. The window is recognised by comparing its full type name as a string.
 */
using UnityEngine;

public class ActionHighlightScreenshotWindow : WindowAction
{
	private string m_WindowTypeName = "UIScreenshotWindow";

	private void Awake()
	{
		this.GlobalEvent = global::GlobalEvent.ShowWindow;
	}

	public override bool CheckEvent(GlobalEvent globalEvent, object context)
	{
		bool result;
		if (globalEvent == this.GlobalEvent && context.GetType().ToString() == this.m_WindowTypeName)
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
		// StartAction repeats the CheckEvent test. If the test fails, no messages are sent and no
		// finish is scheduled.
		bool flag = globalEvent != this.GlobalEvent || context.GetType().ToString() != this.m_WindowTypeName;
		if (!flag)
		{
			(context as MonoBehaviour).SendMessage("ShowFacebookGuide", SendMessageOptions.DontRequireReceiver);
			(context as MonoBehaviour).SendMessage("ShowSaveGuide", SendMessageOptions.DontRequireReceiver);
			// DontRequireReceiver means a window without one of these handlers is skipped silently
			// instead of logging an error.
			base.StartAutoFinish(5f);
		}
	}

	public override void Terminate()
	{
		base.Terminate();
	}
}
