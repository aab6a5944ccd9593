/*
 * Placeholder action that reacts to ShowGlobalMap and does nothing except schedule its own finish
 * after five seconds. It lets CreatingWindow events be skipped only when its event has been set to
 * ShowWindow.
 */
using UnityEngine;

public class ActionDummy : BaseAction
{
    public override bool CheckSkipEventCondition(GlobalEvent globalEvent, object context)
    {
        if (this.GlobalEvent == GlobalEvent.ShowWindow)
            return (globalEvent == GlobalEvent.CreatingWindow);
        return false;
    }
    private void Awake()
    {
        this.GlobalEvent = GlobalEvent.ShowGlobalMap;
    }

    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        if (globalEvent == this.GlobalEvent)
            return true;
        else
            return false;
    }
    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);
        this.StartAutoFinish(5f);
    }

    public override void Terminate()
    {
        base.Terminate();
    }
}
