using System.Collections.Generic;

/// Stored state of CheaterDetector: the last known server time and the device time at that moment.
public class CheaterDetectorSave
{
    private const string KEY_SERVER_TS = "server_ts";
    private const string KEY_LOCAL_TS = "local_ts";

    public long m_ServerTime;
    public long m_LocalTime;

    public CheaterDetectorSave(long serverTime, long localTime)
    {
        m_ServerTime = serverTime;
        m_LocalTime = localTime;
    }

    public Dictionary<string, object> ToJsonObject()
    {
        return new Dictionary<string, object> { { KEY_SERVER_TS, m_ServerTime }, { KEY_LOCAL_TS, m_LocalTime } };
    }

    public static CheaterDetectorSave ParseJsonObject(Dictionary<string, object> jsonObject)
    {
        return new CheaterDetectorSave(jsonObject.GetLong(KEY_SERVER_TS, 0L), jsonObject.GetLong(KEY_LOCAL_TS, 0L));
    }
}
