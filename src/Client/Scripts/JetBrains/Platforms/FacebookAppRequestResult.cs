using System.Collections.Generic;

// Contains results from app request
public struct FacebookAppRequestResult
{
    public string m_RequestId;         // Request ID to gent app request status
    public List<string> m_Receivers;   // Receiver Facebook IDs
    public string m_Error;             // Error message if request was unsuccessful

    /// <summary>
    /// True only when there is no error text and a request id is present, so Default reports
    /// failure until a request id is set.
    /// </summary>
    public bool Success
    {
        get { return string.IsNullOrEmpty(m_Error) && !string.IsNullOrEmpty(m_RequestId); }
    }

    public static FacebookAppRequestResult Default
    {
        // The receiver list starts empty rather than null, so callers can read its count without a
        // null check.
        get { return new FacebookAppRequestResult { m_Receivers = new List<string>(), m_RequestId = string.Empty, m_Error = string.Empty }; }
    }

    public override string ToString()
    {
        return string.Format("[FacebookAppRequestResult: m_RequestId={0} m_Receivers={1} m_Error={2}]", m_RequestId,
                             m_Receivers, m_Error);
    }
}
