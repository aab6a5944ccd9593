/*
 * Groups several actions into a single queue step. The group accepts an event if any child accepts
 * it, starts every child on that event, and terminates them all together. Any child finishing
 * raises the group's own OnFinished.
 */
using System;
using System.Collections.Generic;

public class MultiActions : BaseAction
{
    private BaseAction m_activeAction;

    private List<BaseAction> m_actions = new List<BaseAction>();

    /// <summary>
    /// A CreatingWindow event is skipped only when the group's GlobalEvent is ShowWindow; otherwise
    /// nothing is skipped. This class never sets GlobalEvent itself.
    /// </summary>
    public override bool CheckSkipEventCondition(GlobalEvent globalEvent, object context)
    {
        bool result;
        if (this.GlobalEvent == global::GlobalEvent.ShowWindow)
        {
            result = (globalEvent == global::GlobalEvent.CreatingWindow);
        }
        else
        {
            result = false;
        }
        return result;
    }

    public void AddAction(BaseAction action)
    {
        // Children are numbered and parented under the group, so they share its lifetime.
        action.name = this.m_actions.Count.ToString() + " - " + action.name;
        action.transform.parent = base.transform;
        action.OnFinished += new Action(this.OnActionFinshed);
        this.m_actions.Add(action);
    }

    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        base.CheckEvent(globalEvent, context);
        foreach (BaseAction current in this.m_actions)
        {
            bool flag = current.CheckEvent(globalEvent, context);
            if (flag)
            {
                return true;
            }
        }
        return false;
    }

    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);
        foreach (BaseAction current in this.m_actions)
        {
            // Every child is started, including children whose CheckEvent rejected this event.
            current.StartAction(globalEvent, context);
        }
        base.StartAutoFinish(5f);
    }

    public override void Terminate()
    {
        base.Terminate();
        foreach (BaseAction current in this.m_actions)
        {
            current.Terminate();
        }
    }

    /// <summary>
    /// Passes a child's finish upward. Inside an ActionQueue, the first child to finish therefore
    /// cancels the queue.
    /// </summary>
    private void OnActionFinshed()
    {
        base.InvokeOnFinished();
    }
}
