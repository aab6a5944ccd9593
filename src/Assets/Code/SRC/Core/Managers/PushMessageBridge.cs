/*
 * Push notification for a bridge or tunnel. The constructor takes the bridge's id and picks the
 * tunnel or bridge text. A click queues a delayed highlight of the bridge's world position.
 */
using System.Collections.Generic;
using UnityEngine;


public class PushMessageBridge : PushMessage
{
    Bridge my_bridge;


    public PushMessageBridge(Bridge bridge)
    {
        this.my_bridge = bridge;
        this.m_itemID = this.my_bridge.Id;

        if (!bridge.IsTunnel)
        {
            this.m_message = LocMan.GetStr("Message_Bridge");
        }
        else
        {
            this.m_message = LocMan.GetStr("Message_Tunnel");
        }
    }


    public override void OnMessageClick()
    {
        if (this.my_bridge != null)
        {
            DelayedActionController.Instance.SetDelayedAction(() =>
            {
                Guide.HighlightPlaces(new List<Vector3>{this.my_bridge.transform.position});
            });
        }
    }
}
