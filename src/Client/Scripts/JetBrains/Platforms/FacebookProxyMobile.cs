using System;
using System.Collections.Generic;
using UnityEngine;

/// The Facebook SDK bridge of a device: the native side is called through the _Methods and answers
/// with UnitySendMessage to this object (OnSessionStateChanged, OnRequestCompleted, OnDialogCompleted).
public abstract class FacebookProxyMobile : MonoBehaviour
{
    private const int SESSION_STATE_OPENED = 3;
    private const int SESSION_STATE_OPENED_TOKEN_UPDATED = 4;

    private static int LAST_USERDATA = 0;
    private readonly Dictionary<int, Action<FacebookRequestResult>> m_RequestCallbacks = new Dictionary<int, Action<FacebookRequestResult>>();
    private readonly Dictionary<int, Action<FacebookDialogResult>> m_DialogCallbacks = new Dictionary<int, Action<FacebookDialogResult>>();

    public event Action SessionStateChanged;

    protected virtual void Awake()
    {
    }

    public bool IsSessionOpened
    {
        get
        {
            int state = _GetSessionState();
            return (state == SESSION_STATE_OPENED || state == SESSION_STATE_OPENED_TOKEN_UPDATED) && !string.IsNullOrEmpty(AccessToken);
        }
    }

    public string AccessToken
    {
        get { return _GetAccessToken(); }
    }

    public void OpenSession() { _OpenSession(); }

    public void CloseSession() { _CloseSession(); }

    public void RequestMe(Action<FacebookRequestResult> callback) { _RequestMe(Push(m_RequestCallbacks, callback)); }

    public void RequestFriends(Action<FacebookRequestResult> callback) { _RequestFriends(Push(m_RequestCallbacks, callback)); }

    public void CheckPermission(string permission, bool recover, Action<FacebookRequestResult> callback)
    {
        _CheckPermission(permission, recover, Push(m_RequestCallbacks, callback));
    }

    public void PublishAction(string actionName, string objectName, string objectUrl, Action<FacebookRequestResult> callback)
    {
        _PublishAction(actionName, objectName, objectUrl, Push(m_RequestCallbacks, callback));
    }

    public void RequestDialog(string title, string message, string data, string to, Action<FacebookDialogResult> callback)
    {
        _RequestDialog(title, message, data, to, Push(m_DialogCallbacks, callback));
    }

    public void PublishPicture(string url, string message) { _PublishPicture(url, message); }

    public void LogEvent(string name, float valueToSum, Dictionary<string, object> parameters)
    {
        _LogEvent(name, valueToSum, MiniJSON.Json.Serialize(parameters));
    }

    private static int Push<T>(Dictionary<int, T> callbacks, T callback)
    {
        int userdata = ++LAST_USERDATA;
        if (callback != null)
            callbacks[userdata] = callback;
        return userdata;
    }

    #region Native answers

    public void OnSessionStateChanged(string state)
    {
        if (SessionStateChanged != null)
            SessionStateChanged();
    }

    public void OnRequestCompleted(string message)
    {
        int userdata;
        string result, error;
        Action<FacebookRequestResult> callback;
        if (ParseAnswer(message, out userdata, out result, out error) && m_RequestCallbacks.TryGetValue(userdata, out callback))
        {
            m_RequestCallbacks.Remove(userdata);
            callback(new FacebookRequestResult(result, error));
        }
    }

    public void OnDialogCompleted(string message)
    {
        int userdata;
        string result, error;
        Action<FacebookDialogResult> callback;
        if (ParseAnswer(message, out userdata, out result, out error) && m_DialogCallbacks.TryGetValue(userdata, out callback))
        {
            m_DialogCallbacks.Remove(userdata);
            callback(new FacebookDialogResult(result, error));
        }
    }

    private static bool ParseAnswer(string message, out int userdata, out string result, out string error)
    {
        var answer = MiniJSON.Json.Deserialize(message) as Dictionary<string, object>;
        userdata = answer != null ? answer.GetInt("userdata", 0) : 0;
        result = answer != null ? answer.GetString("result", string.Empty) : string.Empty;
        error = answer != null ? answer.GetString("error", string.Empty) : "invalid answer";
        return answer != null;
    }

    #endregion

    protected abstract string _GetAccessToken();
    protected abstract int _GetSessionState();
    protected abstract void _OpenSession();
    protected abstract void _CloseSession();
    protected abstract void _FeedDialog(string name, string caption, string description, string link, string picture, string to, int userdata);
    protected abstract void _RequestDialog(string title, string message, string data, string to, int userdata);
    protected abstract void _PublishAction(string actionName, string objectName, string objectUrl, int userdata);
    protected abstract void _PublishPicture(string url, string message);
    protected abstract void _RequestMe(int userdata);
    protected abstract void _RequestFriends(int userdata);
    protected abstract void _RequestInvitableFriends(int userdata);
    protected abstract void _LogEvent(string name, float valueToSum, string parametersJson);
    protected abstract void _CheckPermission(string permission, bool recover, int userdata);
}
