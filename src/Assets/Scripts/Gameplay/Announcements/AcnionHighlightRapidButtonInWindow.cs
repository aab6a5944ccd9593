/*
 * Window-guide action for ShowWindow events: it asks the shown window to display its rapid-pay
 * guide for the configured item IDs, then finishes itself after five seconds.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
///   <para>Guide to Rapid Pay in All Windows</para>
/// </summary>
public class AcnionHighlightRapidButtonInWindow : WindowAction
{
    public List<int> ItemIDs = new List<int>();

    private void Awake()
    {
        this.GlobalEvent = GlobalEvent.ShowWindow;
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

        // A mismatched event skips the guide but still schedules the finish. Otherwise the IDs
        // reach the window's ShowRapidGuide as an int array, and DontRequireReceiver means a
        // window without that method raises no error.
        if (this.GlobalEvent != globalEvent)
        {
            this.StartAutoFinish(5f);
            return;
        }

        (context as MonoBehaviour).SendMessage("ShowRapidGuide", ItemIDs.ToArray(), SendMessageOptions.DontRequireReceiver);

        this.StartAutoFinish(5f);
    }

    public override void Terminate()
    {
        base.Terminate();
    }
}
