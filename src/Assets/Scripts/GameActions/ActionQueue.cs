/*
 * Runs a list of actions one after another, driven by global events. StartQueue starts the first
 * action on the last event, and each later event either advances to the next action or ends the
 * queue. Only one queue is tracked at a time through the static queue field, and creating a new
 * queue cancels the old one. Every ending path destroys the queue's game object and reports to
 * QuestsAssistant: as ended after the last action, otherwise as canceled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionQueue : MonoBehaviour
{
	public static ActionQueue queue;

	private List<BaseAction> m_queue = new List<BaseAction>();

	private BaseAction m_CurrentAction;

	/// <summary>
	/// Position of m_CurrentAction within m_queue. The next candidate is always the one at this
	/// index plus one.
	/// </summary>
	private int m_CurrentActionIndex;

	public static ActionQueue CreateActionQueue()
	{
		bool flag = ActionQueue.queue != null;
		if (flag)
		{
			ActionQueue.queue.CancelQueue();
		}
		GameObject gameObject = new GameObject("ActionQueue");
		ActionQueue.queue = gameObject.AddComponent<ActionQueue>();
		return ActionQueue.queue;
	}

	public static void CancelActionQueue()
	{
		bool flag = ActionQueue.queue != null;
		if (flag)
		{
			ActionQueue.queue.CancelQueue();
		}
	}

	private void Awake()
	{
		GlobalEventManager.Instance.RegisterAllEventsCallBack(new Action<GlobalEvent, object>(this.ChangeState));
	}

	private void OnDestroy()
	{
		bool flag = GlobalEventManager.Instance != null;
		if (flag)
		{
			// A new delegate over the same instance method compares equal to the one registered in
			// Awake.
			GlobalEventManager.Instance.UnregisterAllEventsCallBack(new Action<GlobalEvent, object>(this.ChangeState));
		}
	}

	public void CancelQueue()
	{
		this.OnFinishedAction();
		QuestsAssistant.Instance.QueueCanceled();
	}

	public void AddAction(BaseAction action)
	{
		// Each action is renamed with its queue position and parented under the queue, so
		// destroying the queue destroys the action too. For example, a third action named
		// ActionHighlightZone becomes "2 - ActionHighlightZone".
		action.name = this.m_queue.Count.ToString() + " - " + action.name;
		action.transform.parent = base.transform;
		// An action that finishes on its own timer cancels the whole queue rather than advancing
		// it.
		action.OnFinished += new Action(this.HandleOnFinished);
		this.m_queue.Add(action);
	}

	private void HandleOnFinished()
	{
		this.OnFinishedAction();
		QuestsAssistant.Instance.QueueCanceled();
	}

	public void StartQueue()
	{
		// While a tutorial is active, the queue is neither started nor destroyed.
		bool flag = TutorialManager.Instance.ActiveTutorial != null;
		if (!flag)
		{
			QuestsAssistant.Instance.QueueStart();
			bool flag2 = this.m_queue.Count == 0;
			if (flag2)
			{
				this.OnFinishedAction();
				QuestsAssistant.Instance.QueueCanceled();
			}
			else
			{
				// The first action must accept the last global event. Otherwise the queue is
				// destroyed and m_CurrentAction stays null, so IndexOf gives -1 and nothing
				// starts.
				bool flag3 = !this.m_queue[0].CheckEvent(GlobalEventManager.Instance.LastGlobalEvent, GlobalEventManager.Instance.LastEventContext);
				if (flag3)
				{
					this.OnFinishedAction();
					QuestsAssistant.Instance.QueueCanceled();
				}
				else
				{
					this.m_CurrentAction = this.m_queue[0];
				}
				this.m_CurrentActionIndex = this.m_queue.IndexOf(this.m_CurrentAction);
				bool flag4 = this.m_CurrentAction != null;
				if (flag4)
				{
					this.m_CurrentAction.StartAction(GlobalEventManager.Instance.LastGlobalEvent, GlobalEventManager.Instance.LastEventContext);
				}
			}
		}
	}

	/// <summary>
	/// Called for every global event once a queue exists, and does nothing until StartQueue has set
	/// a current action. The current action is terminated before the next one is looked at. For
	/// example, if action 0 of three is running and action 1 accepts a ShowWindow, the index
	/// becomes 1 and action 1 starts with that event.
	/// </summary>
	public void ChangeState(GlobalEvent globalEvent, object context)
	{
		bool flag = this.m_CurrentAction == null;
		if (!flag)
		{
			// When the current action is the last one, the next event of any kind ends the queue
			// with QueueEnded. In that case Terminate is not called first.
			bool flag2 = this.m_CurrentActionIndex + 1 >= this.m_queue.Count;
			if (flag2)
			{
				this.OnFinishedAction();
				QuestsAssistant.Instance.QueueEnded();
			}
			else
			{
				bool flag3 = this.m_CurrentAction != null;
				if (flag3)
				{
					this.m_CurrentAction.Terminate();
				}
				// When the next action's skip condition holds, such as CreatingWindow for window
				// actions, the index stays put. The following event is then tried against the same
				// next action, while the current action remains terminated.
				bool flag4 = !this.m_queue[this.m_CurrentActionIndex + 1].CheckSkipEventCondition(globalEvent, context);
				if (flag4)
				{
					bool flag5 = this.m_queue[this.m_CurrentActionIndex + 1].CheckEvent(globalEvent, context);
					if (flag5)
					{
						this.m_CurrentActionIndex++;
						this.m_CurrentAction = this.m_queue[this.m_CurrentActionIndex];
						this.m_CurrentAction.StartAction(globalEvent, context);
					}
					else
					{
						this.OnFinishedAction();
						// An event that the next action neither skips nor accepts cancels the rest
						// of the queue.
						QuestsAssistant.Instance.QueueCanceled();
					}
				}
			}
		}
	}

	private void OnFinishedAction()
	{
		// The static field is cleared at once, because Destroy only takes effect later in the
		// frame, and CreateActionQueue and CancelActionQueue must not see a dying queue.
		ActionQueue.queue = null;
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
