using System.Collections.Generic;

/// Stored state of CheaterDetector: the last known server time and the device time at that moment.
public class CheaterDetectorSave
{
    private const string KEY_SERVER_TS = "server_ts";
    private const string KEY_LOCAL_TS = "local_ts";
    private const string KEY_TOTAL_CHEAT_TIME = "total_cheat_time";

    public long m_ServerTime;
    public long m_LocalTime;
    public long m_TotalCheatTime;

    public CheaterDetectorSave(long serverTime, long localTime, long totalCheatTime = 0L)
    {
        m_ServerTime = serverTime;
        m_LocalTime = localTime;
        m_TotalCheatTime = totalCheatTime;
    }

    public Dictionary<string, object> ToJsonObject()
    {
        return new Dictionary<string, object> { { KEY_SERVER_TS, m_ServerTime }, { KEY_LOCAL_TS, m_LocalTime }, { KEY_TOTAL_CHEAT_TIME, m_TotalCheatTime } };
    }

    public static CheaterDetectorSave ParseJsonObject(Dictionary<string, object> jsonObject)
    {
        return new CheaterDetectorSave(jsonObject.GetLong(KEY_SERVER_TS, 0L), jsonObject.GetLong(KEY_LOCAL_TS, 0L), jsonObject.GetLong(KEY_TOTAL_CHEAT_TIME, 0L));
    }
}
