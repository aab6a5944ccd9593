/*
 * Holds the id of a server pending reward the player has already taken, and turns it into and back
 * from a dictionary keyed "id" so the manager can save these ids.
 */
using System.Collections.Generic;

public class AcceptedServerPendingReward
{
    public AcceptedServerPendingReward(long id)
    {
        Id = id;
    }

    public long Id
    {
        get;
        private set;
    }

    public Dictionary<string, object> Store()
    {
        Dictionary<string, object> result = new Dictionary<string, object>();
        result.Add("id", Id);
        return result;
    }

    /// <summary>
    /// Any failure is logged and returned as false with a null result instead of thrown. Failures
    /// include null data, a missing "id" key, or a value that cannot convert to long.
    /// </summary>
    public static bool Restore(Dictionary<string, object> data, out AcceptedServerPendingReward result)
    {
        try
        {
            long id = System.Convert.ToInt64(data["id"]);
            result = new AcceptedServerPendingReward(id);
            return true;
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogException(ex);
            result = null;
            return false;
        }
    }

    public override string ToString()
    {
        return string.Format("[AcceptedServerPendingReward: Id={0}]", Id);
    }
}
