/*
 * Android backend for the Facebook proxy: each protected operation is forwarded to a static method
 * of one Java class through Unity's AndroidJavaClass bridge. Create builds a GameObject named
 * "Facebook" and adds this component, and Awake then loads the Java class into the one field that
 * every operation shares. Every call is wrapped in its own try/catch that logs the exception
 * instead of passing it on. The two getters return a fallback value on failure, while the void
 * operations just return. The int userdata arguments are passed to the Java side unchanged.
 */
using System;
using UnityEngine;

public class FacebookProxyAndroid : FacebookProxyMobile
{
    /// <summary>
    /// Bridge to the Java class, loaded in Awake and used by every operation; it stays null if
    /// loading failed.
    /// </summary>
    private AndroidJavaClass m_JavaUnityExternal;

    /// <summary>
    /// Creates a fresh GameObject on each call, so callers should call this once and keep the
    /// returned instance.
    /// </summary>
    public static FacebookProxyAndroid Create()
    {
        GameObject singletonObject = new GameObject("Facebook");
        return singletonObject.AddComponent<FacebookProxyAndroid>();
    }

    protected override void Awake()
    {
        // Base setup runs first, then the Java class is bound, so anything the base Awake does
        // comes before any bridge call is possible.
        base.Awake();

        // load native java object
        try
        {
            // If this throws, the field stays null, so each later call throws inside its own try
            // block and follows its logged fallback path.
            m_JavaUnityExternal = new AndroidJavaClass("com.talritec.drameren.facebook.FacebookUnityExternal");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Returns an empty string when the Java call fails, so callers see the same value as for
    /// having no token.
    /// </summary>
    protected override string _GetAccessToken()
    {
        try
        {
            return m_JavaUnityExternal.CallStatic<string>("_FacebookGetAccessToken");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns Int32.MinValue as the failure value when the Java call fails.
    /// </summary>
    protected override int _GetSessionState()
    {
        try
        {
            return m_JavaUnityExternal.CallStatic<int>("_FacebookGetSessionState");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            return Int32.MinValue;
        }
    }

    protected override void _OpenSession()
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookOpenSession");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected override void _CloseSession()
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookCloseSession");
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// The seven arguments are passed by position, so their order must match the Java method's
    /// parameter list.
    /// </summary>
    protected override void _FeedDialog(string name, string caption, string description, string link, string picture,
                                        string to, int userdata)
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookFeedDialog", name, caption, description, link, picture, to, userdata);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected override void _RequestDialog(string title, string message, string data, string to, int userdata)
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookRequestDialog", title, message, data, to, userdata);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected override void _PublishAction(string actionName, string objectName, string objectUrl, int userdata)
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookPublishAction", actionName, objectName, objectUrl, userdata);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected override void _PublishPicture(string url, string message)
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookPublishPicture", url, message);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected override void _RequestMe(int userdata)
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookRequestMe", userdata);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected override void _RequestFriends(int userdata)
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookRequestFriends", userdata);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected override void _RequestInvitableFriends(int userdata)
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookRequestInvitableFriends", userdata);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Sends the event name, a float value to sum and parameters already serialized as a JSON
    /// string.
    /// </summary>
    protected override void _LogEvent(string name, float valueToSum, string parametersJson)
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookLogEvent", name, valueToSum, parametersJson);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// The recover flag and userdata are forwarded as they are; any result is not returned here.
    /// </summary>
    protected override void _CheckPermission(string permission, bool recover, int userdata)
    {
        try
        {
            m_JavaUnityExternal.CallStatic("_FacebookCheckPermission", permission, recover, userdata);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
