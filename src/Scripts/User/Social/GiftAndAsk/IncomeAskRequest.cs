/*
 * Turns an incoming Facebook app request into an ask for an item. The request's Data must be
 * Base64 of UTF-8 JSON whose object has type "ask" and an item_id. The request id, sender id and
 * name, and creation timestamp are copied alongside. Parse throws on any problem, while TryParse
 * catches every exception, logs its message and returns false with a null result.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class IncomeAskRequest
{
    public IncomeAskRequest(int itemId, string facebookRequestId, string facebookUserId, string facebookUserName, long createdTime)
    {
        ItemId = itemId;
        FacebookRequestId = facebookRequestId;
        FacebookUserId = facebookUserId;
        FacebookUserName = facebookUserName;
        CreatedTime = createdTime;
    }

    public int ItemId
    {
        get;
        set;
    }

    public string FacebookRequestId
    {
        get;
        set;
    }

    public string FacebookUserId
    {
        get;
        set;
    }

    public string FacebookUserName
    {
        get;
        set;
    }

    public long CreatedTime
    {
        get;
        set;
    }

    public static bool TryParse(FacebookAppRequest appRequest, out IncomeAskRequest result)
    {
        try
        {
            result = Parse(appRequest);
            return true;
        }
        catch (Exception e)
        {
            Debug.Log(e.Message);

            result = null;
            return false;
        }
    }

    public static IncomeAskRequest Parse(FacebookAppRequest facebookRequest)
    {
        if (facebookRequest == null)
        {
            throw new ArgumentNullException();
        }
        // Checked before decoding; invalid Base64 makes Convert throw a FormatException, which
        // TryParse also absorbs.
        if (String.IsNullOrEmpty(facebookRequest.Data))
        {
            throw new Exception("No data found");
        }

        // decode data
        byte[] dataDecoded = Convert.FromBase64String(facebookRequest.Data);
        string dataString = System.Text.Encoding.UTF8.GetString(dataDecoded, 0, dataDecoded.Length);

        // A null result from the deserializer is reported below; a JSON value that is not an
        // object fails the cast instead.
        var data = (Dictionary<string, object>)MiniJSON.Json.Deserialize(dataString);
        if (data == null)
        {
            throw new Exception("Data parse error");
        }

        // A missing key throws KeyNotFoundException; for example, {"type":"ask","item_id":12}
        // gives ItemId 12.
        string type = Convert.ToString(data["type"]);
        if (type != "ask")
        {
            throw new Exception("Invalid type");
        }

        int itemId = Convert.ToInt32(data["item_id"]);

        IncomeAskRequest result = new IncomeAskRequest(itemId,
                                                       facebookRequest.Id,
                                                       facebookRequest.FromUser.Id,
                                                       facebookRequest.FromUser.Name,
                                                       facebookRequest.GetCreatedTimestamp());

        return result;
    }

    /// <summary>
    /// The same item from the same sender counts as similar; request id, name and time are ignored.
    /// </summary>
    public bool SimilarTo(IncomeAskRequest other)
    {
        return ItemId == other.ItemId && FacebookUserId == other.FacebookUserId;
    }

    public override string ToString()
    {
        return string.Format("[IncomeAskRequest: ItemId={0} FacebookRequestId={1} FacebookUserId={2} FacebookUserName={3} CreatedTime={4}]",
                             ItemId,
                             FacebookRequestId,
                             FacebookUserId,
                             FacebookUserName,
                             CreatedTime);
    }
}
