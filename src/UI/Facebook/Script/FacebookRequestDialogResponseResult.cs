using System.Collections.Generic;

/// The answer of the game request dialog: the request's id and who received it.
public class FacebookRequestDialogResponseResult
{
	public string RequestId { get; private set; }

	public List<string> Recipients { get; private set; }

	public static FacebookRequestDialogResponseResult Parse(string json)
	{
		var answer = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
		if (answer == null)
			return null;

		var result = new FacebookRequestDialogResponseResult { RequestId = answer.GetString("request", null), Recipients = new List<string>() };
		foreach (var recipient in answer.GetList("to"))
			result.Recipients.Add(System.Convert.ToString(recipient));
		return result;
	}
}
