/*
 * Base push notification: an item id, message text and an overridable click action.
 */
using System;

[Serializable]
public class PushMessage
{
    public int m_itemID;
    public string m_message = string.Empty;


    public virtual void OnMessageClick() { }
}
