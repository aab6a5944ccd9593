/*
 * While a window is being created, swaps the context in its pending profile for m_WindowContext,
 * so the window opens with the configured context. Matching compares the profile's m_Name with
 * m_WindowTypeName. This is not a WindowAction, so the queue can start it on CreatingWindow.
 */
using UnityEngine;

public class ActionSendContexToWindow : BaseAction
{
	public object m_WindowContext;

	public string m_WindowTypeName;

	private void Awake()
	{
		this.GlobalEvent = global::GlobalEvent.CreatingWindow;
	}

	public override bool CheckEvent(GlobalEvent globalEvent, object context)
	{
		bool result;
		if (context != null)
		{
			PendingWindowProfile pendingWindowProfile = context as PendingWindowProfile;
			if (pendingWindowProfile != null && globalEvent == this.GlobalEvent && pendingWindowProfile.m_Name == this.m_WindowTypeName)
			{
				result = true;
				return result;
			}
		}
		result = false;
		return result;
	}

	public override void StartAction(GlobalEvent globalEvent, object context)
	{
		base.StartAction(globalEvent, context);
		// Without an m_WindowContext, the profile is left untouched and the action only schedules
		// its finish.
		bool flag = globalEvent == this.GlobalEvent && context != null && this.m_WindowContext != null;
		if (flag)
		{
			PendingWindowProfile pendingWindowProfile = context as PendingWindowProfile;
			bool flag2 = pendingWindowProfile != null && pendingWindowProfile.m_Name == this.m_WindowTypeName;
			if (flag2)
			{
				// The previous context is kept only so the warning log can record both sides of
				// the swap.
				object context2 = pendingWindowProfile.m_Context;
				pendingWindowProfile.m_Context = this.m_WindowContext;
				Debug.LogWarningFormat("WINDOW CONTEXT REPLACED Window={0} OriginalContext={1} ReplacementContext={2}", new object[]
				{
					pendingWindowProfile.m_Name,
					context2,
					this.m_WindowContext
				});
			}
		}
		base.StartAutoFinish(5f);
	}
}
