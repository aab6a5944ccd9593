/*
 * Sends a configured series of messages to a shown window after a short delay. The target can be
 * limited to certain window types by full type name. StartAction repeats the event and type
 * checks, then hands off to a coroutine that sends each message with every configured argument.
 * The five-second finish is scheduled only after the messages have been sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ActionSendMessageToWindow : WindowAction
{
	public object m_Argument;

	public int m_ItemID;

	public List<string> m_Messages = new List<string>();

	public List<int> m_ItemIDs = new List<int>();

	public List<string> m_WindowTypeNames = new List<string>();

	public static List<string> WindowsListBuild = new List<string>
	{
		"UIMineBuildWindow",
		"UIRouteBuildWindow",
		"UIMapBuildingBuildWindow"
	};

	public static List<string> WindowsListRapid = new List<string>
	{
		"UIRapidCollectionTransportWindow",
		"UIRapidContractWindow",
		"UIRapidWindow"
	};

	public static List<string> WindowsListUpgrade = new List<string>
	{
		"UICityAdminView",
		"UIContractQuarterWindow",
		"UIMineWindow",
		"UIResidentialWindow",
		"UIResidentialWindowEx",
		"UITransportQuarterWindow",
		"UICityWarehouseView",
		"UIMineUpgradeWindow",
		"UIAirTransportQuarterWindow"
	};

	private void Awake()
	{
		this.GlobalEvent = global::GlobalEvent.ShowWindow;
	}

	public override bool CheckEvent(GlobalEvent globalEvent, object context)
	{
		bool result;
		if (globalEvent == this.GlobalEvent)
		{
			// An empty m_WindowTypeNames accepts any shown window. A non-empty one requires the
			// context's full type name to be listed.
			if (this.m_WindowTypeNames.Count > 0)
			{
				bool flag = this.m_WindowTypeNames.Contains(context.GetType().ToString());
				if (flag)
				{
					result = true;
					return result;
				}
			}
			else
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
		bool flag = globalEvent != this.GlobalEvent;
		if (flag)
		{
			base.StartAutoFinish(5f);
		}
		else
		{
			// A window of an unlisted type receives nothing, but the finish is still scheduled.
			bool flag2 = this.m_WindowTypeNames.Count > 0 && !this.m_WindowTypeNames.Contains(context.GetType().ToString());
			if (flag2)
			{
				base.StartAutoFinish(5f);
			}
			else
			{
				base.StartCoroutine(this.DelayStartAction(context));
			}
		}
	}

	private IEnumerator DelayStartAction(object context)
	{
		// Messages go out no sooner than 0.3 seconds after the event, and then only after the end
		// of a frame.
		yield return new WaitForSeconds(0.3f);
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < this.m_Messages.Count; i++)
		{
			// Each message is sent once for every argument that is set: m_ItemID when non-zero,
			// m_ItemIDs as an int array when non-empty, and m_Argument when non-null. For example,
			// m_ItemID 5 plus a non-null m_Argument sends each message twice, and with no argument
			// set nothing is sent.
			if (this.m_ItemID != 0)
			{
				(context as MonoBehaviour).SendMessage(this.m_Messages[i], this.m_ItemID, SendMessageOptions.DontRequireReceiver);
			}
			if (this.m_ItemIDs.Count != 0)
			{
				(context as MonoBehaviour).SendMessage(this.m_Messages[i], this.m_ItemIDs.ToArray(), SendMessageOptions.DontRequireReceiver);
			}
			if (this.m_Argument != null)
			{
				(context as MonoBehaviour).SendMessage(this.m_Messages[i], this.m_Argument, SendMessageOptions.DontRequireReceiver);
			}
		}
		// The finish timer starts only after all messages are sent, so the action lasts about 5.3
		// seconds from its start.
		base.StartAutoFinish(5f);
		yield break;
	}
}
