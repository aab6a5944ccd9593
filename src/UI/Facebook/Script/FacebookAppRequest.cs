using System;
using System.Collections.Generic;
using System.Globalization;

/// A game request that a friend sent to the player (Graph API "apprequests").
public class FacebookAppRequest
{
	public string Id { get; private set; }

	/// The base64 JSON the sender put into the request.
	public string Data { get; private set; }

	public FacebookUser FromUser { get; private set; }

	public string CreatedTime { get; private set; }

	public long GetCreatedTimestamp()
	{
		var time = DateTime.ParseExact(CreatedTime.Substring(0, 19), "yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture,
			DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
		return Drameren.Tools.GetUnixTimeInSeconds(time);
	}

	public static FacebookAppRequest Parse(Dictionary<string, object> json)
	{
		var fromUser = FacebookUser.Parse(json.GetData("from", null));
		if (fromUser == null)
			return null;
		return new FacebookAppRequest
		{
			Id = json.GetString("id"),
			Data = json.GetString("data", string.Empty),
			FromUser = fromUser,
			CreatedTime = json.GetString("created_time", string.Empty)
		};
	}
}
