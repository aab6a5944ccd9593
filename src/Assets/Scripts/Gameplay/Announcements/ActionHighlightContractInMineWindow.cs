/*
 * When a mine window is shown, asks it to show the guide for executing the configured contract,
 * then finishes after five seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionHighlightContractInMineWindow : WindowAction
{
    public int m_ContractItemId;
    public List<BaseGuide> m_GuideObjects = new List<BaseGuide>();

    private void Awake()
    {
        this.GlobalEvent = GlobalEvent.ShowWindow;
    }

    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        // Only ShowWindow events whose context is a UIMineWindow match; every other window is
        // ignored.
        if(globalEvent == this.GlobalEvent && context is UIMineWindow)
            return true;
        else
            return false;
    }
    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);

        UIMineWindow mine = context as UIMineWindow;
        if (mine != null)
            mine.ShowGuideExecuteContract(m_ContractItemId);

        this.StartAutoFinish(5f);
    }

    public override void Terminate()
    {
        base.Terminate();
    }
}
