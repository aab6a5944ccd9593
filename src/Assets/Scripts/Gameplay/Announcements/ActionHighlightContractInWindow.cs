/*
 * When one of the configured window types is shown, this action can first select a route in it. It
 * then asks the window to show the contract guide described by m_HighlightContractInWindowData and
 * finishes after five seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ActionHighlightContractInWindow : WindowAction
{
    /// <summary>
    /// Map which are limited by windows where you can select a route or a type of delivery
    /// </summary>
    public static List<string> MapQuarterList = new List<string> { "UIMapQuarterWindow", "UIMapQuarterWindowFewContracts", "UICollectionTransportWindow" };

    public int m_RouteId;
    public HighlightContractInWindowData m_HighlightContractInWindowData = new HighlightContractInWindowData();
    /// <summary>
    /// RouteType is used only when m_RouteId is 0, and -1 means no route type is selected.
    /// </summary>
    public int RouteType = -1;

    public List<string> m_WindowTypeNames = new List<string>();
    /// <summary>
    /// This property can only be set, and each assignment appends another window type name instead
    /// of replacing one, so several windows can match.
    /// </summary>
    public string m_WindowTypeName { set { m_WindowTypeNames.Add(value); } }

    private void Awake()
    {
        this.GlobalEvent = GlobalEvent.ShowWindow;
    }

    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        // Windows are matched by the context's runtime type name as given by GetType().ToString(),
        // which includes any namespace.
        if (globalEvent == this.GlobalEvent && m_WindowTypeNames.Contains(context.GetType().ToString()))
            return true;
        else
            return false;
    }

    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);
        
        // The same match is checked again here; on a mismatch the action only schedules its
        // finish.
        if (globalEvent != this.GlobalEvent || !m_WindowTypeNames.Contains(context.GetType().ToString()))
        {
            this.StartAutoFinish(5f);
            return;
        }

        // Select the route before the lesson or other action in this place
        if (m_RouteId != 0)
            (context as MonoBehaviour).SendMessage("SelectRoute", m_RouteId, SendMessageOptions.DontRequireReceiver);
        else if (RouteType != -1)
            (context as MonoBehaviour).SendMessage("SelectRouteByType", RouteType, SendMessageOptions.DontRequireReceiver);

        // Pointer Trajectory
        (context as MonoBehaviour).SendMessage("ShowContractGuide", m_HighlightContractInWindowData, SendMessageOptions.DontRequireReceiver);

        this.StartAutoFinish(5f);
    }

    public override void Terminate()
    {
        base.Terminate();
    }
}
