/*
 * Sends fb_user_request.get and splits the answer into ask requests from data_list and mine help
 * requests from manager_list. Every request is stamped with one local Unix time, taken before
 * parsing starts. Each entry is parsed in its own try block, so a malformed entry is logged and
 * skipped while the others are kept. A status other than 100 gives Succeeded false with empty
 * lists. A failure outside the entries resets both lists and the flag.
 */
using System;
using System.Collections.Generic;

public class GetAcceptedOutcomeRequestsCommand : ServerCommand
{
	public GetAcceptedOutcomeRequestsCommand()
	{
	}

	public bool Succeeded { get; private set; }

	public List<AcceptedOutcomeMineHelpRequest> MineHelpRequests { get; private set; }
	public List<AcceptedOutcomeAskRequest> AskRequests { get; private set; }

	public override string CommandName
	{
		get { return "fb_user_request.get"; }
	}

	protected override void OnRequestFailed()
	{
		Succeeded = false;
		MineHelpRequests = new List<AcceptedOutcomeMineHelpRequest>();
		AskRequests = new List<AcceptedOutcomeAskRequest>();
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		try
		{
			// This is an unboxing cast, so the status must be boxed as a long. A boxed int would
			// throw InvalidCastException and jump to the outer catch.
			Succeeded = ((long) commandResponse["status"] == 100);

			MineHelpRequests = new List<AcceptedOutcomeMineHelpRequest>();
			AskRequests = new List<AcceptedOutcomeAskRequest>();

			if (Succeeded)
			{
				// The time is read once, so every request parsed in this call carries the same
				// value.
				long currentTime = Drameren.Tools.GetUnixTimeInSeconds();

				var rawAskRequestsList = commandResponse.GetList("data_list");
				foreach (var rawRequest in rawAskRequestsList)
				{
					try
					{
						var rawRequestDict = (Dictionary<string, object>) rawRequest;
						var id = Convert.ToString(rawRequestDict["id"]);
						var resourceItemId = Convert.ToInt32(rawRequestDict["item_id"]);
						var fromFacebookId = Convert.ToString(rawRequestDict["from_fb_id"]);

						AskRequests.Add(new AcceptedOutcomeAskRequest(id, resourceItemId, fromFacebookId, currentTime));
					}
					catch (Exception exc)
					{
						UnityEngine.Debug.LogException(exc);
					}
				}

				// This loop mirrors the one above but reads object_id as the mine item id.
				var mineHelpRequestsList = commandResponse.GetList("manager_list");
				foreach (var rawRequest in mineHelpRequestsList)
				{
					try
					{
						var rawRequestDict = (Dictionary<string, object>) rawRequest;
						var id = Convert.ToString(rawRequestDict["id"]);
						var mineItemId = Convert.ToInt32(rawRequestDict["object_id"]);
						var fromFacebookId = Convert.ToString(rawRequestDict["from_fb_id"]);

						MineHelpRequests.Add(new AcceptedOutcomeMineHelpRequest(id, mineItemId, fromFacebookId,
							currentTime));
					}
					catch (Exception exc)
					{
						UnityEngine.Debug.LogException(exc);
					}
				}
			}
		}
		catch (Exception exc)
		{
			UnityEngine.Debug.LogException(exc);

			Succeeded = false;
			MineHelpRequests = new List<AcceptedOutcomeMineHelpRequest>();
			AskRequests = new List<AcceptedOutcomeAskRequest>();
		}
	}
}
