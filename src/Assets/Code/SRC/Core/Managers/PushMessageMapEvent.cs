/*
 * Push notification for a map event. Its id comes from the event's item, and a click queues a
 * highlight 150 units above the first segment of the event's transport view, which must have at
 * least one segment.
 */
using System.Collections.Generic;
using UnityEngine;

public class PushMessageMapEvent : PushMessage
{
    MapEvent my_event;


    public PushMessageMapEvent(MapEvent mapEvent)
    {
        this.my_event = mapEvent;
        this.m_itemID = mapEvent.ItemData.m_itemId;
        this.m_message = LocMan.GetStr("Message_Map_Event");
    }


    public override void OnMessageClick()
    {
        if (this.my_event != null)
        {
            DelayedActionController.Instance.SetDelayedAction(() =>
            {
                Guide.HighlightPlaces(new List<Vector3>{this.my_event.Transport.View.Segments[0].transform.position + new Vector3(0, 150, 0)});
            });
        }
    }
}
