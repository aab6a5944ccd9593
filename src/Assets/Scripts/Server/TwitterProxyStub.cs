using System;
using UnityEngine;

/// Twitter off-device: no account, so access is never granted.
public class TwitterProxyStub : ITwitterProxy
{
    public event Action<bool> AccessChanged;

    public bool Access { get { return false; } }

    public string Username { get { return null; } }

    public void RequestAccess()
    {
        Debug.Log("TwitterProxyStub::RequestAccess");
        if (AccessChanged != null)
            AccessChanged(false);
    }

    public void Send(string message)
    {
        Debug.Log("TwitterProxyStub::Send message=" + message);
    }
}
