/*
 * Serializes the logic time state (a shared timestamp, per-location timestamps and the cheat
 * detector's save) to a dictionary tree and reads it back. Writing always produces format 1.
 * Reading checks the "version" key: 1 goes to the format 1 parser, and any other value, including
 * a missing key, goes to the format 0 parser, which converts date strings to Unix seconds.
 * TryParseJsonObject wraps parsing so that bad data is logged and returns false instead of
 * throwing.
 */
using System.Collections.Generic;
using Drameren;

public class LogicTimeManagerSave
{
    private const int FORMAT_VERSION_0 = 0;
    private const int FORMAT_VERSION_1 = 1;

    private const string KEY_FORMAT_VERSION = "version";
    private const string KEY_SHARED_TS = "shared_ts";
    private const string KEY_LOCATIONS_TS = "loc_ts";
    private const string KEY_CHEAT = "cheater";


    public long m_SharedTimestamp;
    public List<LocationTimestampInfo> m_LocationTimestamps;
    public CheaterDetectorSave m_CheatSave;


    public LogicTimeManagerSave(long sharedTimestamp, List<LocationTimestampInfo> locationTimestamps, CheaterDetectorSave cheat)
    {
        m_SharedTimestamp = sharedTimestamp;
        m_LocationTimestamps = locationTimestamps;
        m_CheatSave = cheat;
    }


    /// <summary>
    /// Both the location list and the cheat save must be non-null here. Each entry serializes
    /// itself, and version 1 is written so the result reads back through ParseJsonObject1.
    /// </summary>
    public Dictionary<string, object> ToJsonObject()
    {
        int timestampsCount = this.m_LocationTimestamps.Count;
        List<object> timestamps = new List<object>(timestampsCount);
        for (int i = 0; i < timestampsCount; ++i)
        {
            var locationTimeStamp = this.m_LocationTimestamps[i];
            timestamps.Add(locationTimeStamp.ToJsonObject());
        }
        object cheatJson = this.m_CheatSave.ToJsonObject();
        var json = new Dictionary<string, object>
        {
            { KEY_FORMAT_VERSION, FORMAT_VERSION_1 },
            { KEY_SHARED_TS, this.m_SharedTimestamp },
            { KEY_LOCATIONS_TS, timestamps },
            { KEY_CHEAT, cheatJson }
        };
        return json;
    }


    /// <summary>
    /// Any exception from parsing, such as a missing key, a failed cast or an unparsable date, is
    /// logged as a warning and becomes a false result with a null value.
    /// </summary>
    public static bool TryParseJsonObject(Dictionary<string, object> jsonObject, out LogicTimeManagerSave value)
    {
        try
        {
            value = ParseJsonObject(jsonObject);
            return true;
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogWarning(ex);
            value = null;
            return false;
        }
    }

    public static LogicTimeManagerSave ParseJsonObject(Dictionary<string, object> jsonObject)
    {
        // A missing version key yields 0, so data without the key is read as format 0.
        int version = IStorableExtensions.GetInt(jsonObject, KEY_FORMAT_VERSION, 0);
        switch (version)
        {
            case FORMAT_VERSION_1:
                return ParseJsonObject1(jsonObject);
            default:
                return ParseJsonObject0(jsonObject);
        }
    }


    private static LogicTimeManagerSave ParseJsonObject0(Dictionary<string, object> jsonObject)
    {
        // Format 0 stores the shared time under "saved_time" as a date string, and location times
        // as a map from location id string to date string; the cheat data uses the same key as
        // format 1.
        string sharedTimestampString = System.Convert.ToString(jsonObject["saved_time"]);
        var oldStyleMap = jsonObject.GetData("location_timestamps");
        var oldStyleCheatData = jsonObject.GetData(KEY_CHEAT);

        // Dates parse with the invariant culture, so the result does not depend on the device
        // locale.
        System.DateTime sharedTimestampDate = System.DateTime.Parse(sharedTimestampString, System.Globalization.CultureInfo.InvariantCulture);
        long sharedTimestamp = Tools.GetUnixTimeInSeconds(sharedTimestampDate);

        List<LocationTimestampInfo> locationTimestamps = new List<LocationTimestampInfo>();
        foreach (var tsEntry in oldStyleMap)
        {
            // A non-numeric location key throws FormatException, which TryParseJsonObject catches.
            int locationId = int.Parse(tsEntry.Key);
            var ts = System.DateTime.Parse(tsEntry.Value.ToString(), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None);
            long timestamp = Tools.GetUnixTimeInSeconds(ts);
            locationTimestamps.Add(new LocationTimestampInfo(locationId, timestamp));
        }

        CheaterDetectorSave cheatSave = CheaterDetectorSave.ParseJsonObject(oldStyleCheatData);

        return new LogicTimeManagerSave(sharedTimestamp, locationTimestamps, cheatSave);
    }


    private static LogicTimeManagerSave ParseJsonObject1(Dictionary<string, object> jsonObject)
    {
        // Convert.ToInt64 accepts the boxed numeric type the deserializer produced, such as int or
        // long.
        long sharedTs = System.Convert.ToInt64(jsonObject[KEY_SHARED_TS]);

        // These casts throw InvalidCastException if the tree holds other collection types.
        var jsonLocationTs = (List<object>)jsonObject[KEY_LOCATIONS_TS];
        var jsonCheat = (Dictionary<string, object>)jsonObject[KEY_CHEAT];

        var locationTimestamps = new List<LocationTimestampInfo>();
        foreach (object obj in jsonLocationTs)
        {
            var locationTimestampObject = (Dictionary<string, object>)obj;
            var locTs = LocationTimestampInfo.ParseJsonObject(locationTimestampObject);
            locationTimestamps.Add(locTs);
        }

        CheaterDetectorSave cheatSave = CheaterDetectorSave.ParseJsonObject(jsonCheat);

        return new LogicTimeManagerSave(sharedTs, locationTimestamps, cheatSave);
    }
}
