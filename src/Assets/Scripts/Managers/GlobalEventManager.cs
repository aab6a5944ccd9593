using System;
using System.Collections.Generic;

public class GlobalEventManager : BaseManager
{
    private Dictionary<GlobalEvent, List<Action<GlobalEvent, object>>> m_CallBacks = new Dictionary<GlobalEvent, List<Action<GlobalEvent, object>>>();
    private List<Action<GlobalEvent, object>> m_AllEventsCallBacks = new List<Action<GlobalEvent, object>>();

    public static GlobalEventManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<GlobalEventManager>() : null; }
    }

    public GlobalEvent LastGlobalEvent { get; private set; }

    public object LastEventContext { get; private set; }

    public void RegisterCallBack(GlobalEvent globalEvent, Action<GlobalEvent, object> callBack)
    {
        List<Action<GlobalEvent, object>> list;
        if (!m_CallBacks.TryGetValue(globalEvent, out list))
        {
            m_CallBacks[globalEvent] = list = new List<Action<GlobalEvent, object>>();
        }
        list.Add(callBack);
    }

    public void UnregisterCallBack(GlobalEvent globalEvent, Action<GlobalEvent, object> callBack)
    {
        List<Action<GlobalEvent, object>> list;
        if (m_CallBacks.TryGetValue(globalEvent, out list))
        {
            list.Remove(callBack);
        }
    }

    public void RegisterAllEventsCallBack(Action<GlobalEvent, object> callBack)
    {
        m_AllEventsCallBacks.Add(callBack);
    }

    public void UnregisterAllEventsCallBack(Action<GlobalEvent, object> callBack)
    {
        m_AllEventsCallBacks.Remove(callBack);
    }

    public void RiseEvent(GlobalEvent globalEvent, object context = null)
    {
        LastGlobalEvent = globalEvent;
        LastEventContext = context;
        List<Action<GlobalEvent, object>> list;
        if (m_CallBacks.TryGetValue(globalEvent, out list))
        {
            foreach (var callBack in list.ToArray())
            {
                callBack(globalEvent, context);
            }
        }
        foreach (var callBack in m_AllEventsCallBacks.ToArray())
        {
            callBack(globalEvent, context);
        }
    }
}
