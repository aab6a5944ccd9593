/*
 * Sends game.resume and unpacks the answer into four things: location sale windows, video offer
 * settings, ban records and a feedback-window flag. Both callbacks call the ServerCommand handler
 * first and then set every property to an empty list or false, so readers always get non-null
 * collections. The video offer and ban sections go through helpers that catch their own errors and
 * return false. A bad section in either one keeps its empty default without losing the locations
 * already read. Errors outside the helpers are logged and reset everything.
 */
using System;
using System.Collections.Generic;

public class GameResumeCommand : ServerCommand
{
	public List<LocationServerProfile> LocationServerProfiles { get; private set; }
	public List<FyberOfferParameters> VideoOffers { get; private set; }
	public List<PlayerBanRecord> PlayerBanRecords { get; private set; }

	public bool ShowFeedbackWindowToUser { get; private set; }

	#region ServerCommand

	public override string CommandName
	{
		get { return "game.resume"; }
	}

	#region Answer

	protected override void OnRequestFailed()
	{
		base.OnRequestFailed();

		LocationServerProfiles = new List<LocationServerProfile>();
		VideoOffers = new List<FyberOfferParameters>();
		PlayerBanRecords = new List<PlayerBanRecord>();
		ShowFeedbackWindowToUser = false;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		base.OnRequestSucceeded(commandResponse);

		try
		{
			// These defaults stay in place for any section that the helpers below fail to parse.
			LocationServerProfiles = new List<LocationServerProfile>();
			VideoOffers = new List<FyberOfferParameters>();
			PlayerBanRecords = new List<PlayerBanRecord>();
			ShowFeedbackWindowToUser = false;

			var status = Convert.ToInt32(commandResponse["status"]);
			if (status != 100)
				throw new Exception("Invalid command status "+status);

			#region Locations

			var locationServerProfilesList = new List<LocationServerProfile>(16);
			// Only the values of the map_instance_list dictionary are used; its keys are ignored.
			foreach (var rawLocationProfile in commandResponse.GetData("map_instance_list").Values)
			{
				var locationInfo = rawLocationProfile as Dictionary<string, object>;

				var locProfile = new LocationServerProfile();
				locProfile.m_ItemId = Convert.ToInt32(locationInfo["item_id"]);

				var rawStartSellTimestamp = locationInfo["start_sell_time"];
				var rawFinishSellTimestamp = locationInfo["end_sell_time"];
				// The two keys must be present, because the indexer throws if they are not, but
				// their values may be null. For example, start_sell_time null and end_sell_time
				// 1700 give m_StartTimestamp 0 and m_FinishTimestamp 1700.
				locProfile.m_StartTimestamp = rawStartSellTimestamp != null
					? Convert.ToInt64(rawStartSellTimestamp)
					: (long)0;
				locProfile.m_FinishTimestamp = rawFinishSellTimestamp != null
					? Convert.ToInt64(rawFinishSellTimestamp)
					: (long)0;

				locationServerProfilesList.Add(locProfile);
			}

			LocationServerProfiles = locationServerProfilesList;
			#endregion

			#region Game parameters

			// game_parameters is optional. When it is absent, the null fallback skips this block
			// and ShowFeedbackWindowToUser stays false.
			var gameParameters = commandResponse.GetData("game_parameters", (Dictionary<string, object>)null);
			if(gameParameters != null)
			{
				var rawValue = gameParameters.GetInt("show_feedback_window_to_user", 0);
				// Any nonzero value, such as 1 or 2, turns the flag on.
				ShowFeedbackWindowToUser = rawValue != 0;
			}
			#endregion

			List<FyberOfferParameters> offerParameters;
			// VideoOffers is replaced only when the helper parses the whole section. Otherwise the
			// empty list set above remains.
			if (TryExtractVideoOffersParameters(commandResponse, out offerParameters))
				VideoOffers = offerParameters;

			List<PlayerBanRecord> playerBanRecords;
			if (TryExtractPlayerBanRecords(commandResponse, out playerBanRecords))
				PlayerBanRecords = playerBanRecords;
		}
		catch (Exception exc)
		{
			UnityEngine.Debug.LogException(exc);

			LocationServerProfiles = new List<LocationServerProfile>();
			VideoOffers = new List<FyberOfferParameters>();
			PlayerBanRecords = new List<PlayerBanRecord>();
			ShowFeedbackWindowToUser = false;
		}
	}

	#endregion

	#endregion

	/// <summary>
	/// Builds one FyberOfferParameters for each video_offers element, mapping a nonzero is_enabled
	/// to true. A missing key or an unexpected type is logged, result is set to null and false is
	/// returned, so the caller keeps its own default.
	/// </summary>
	private bool TryExtractVideoOffersParameters(Dictionary<string, object> commandResponse,
		out List<FyberOfferParameters> result)
	{
		try
		{
			result = new List<FyberOfferParameters>();
			var nodes = (List<object>) commandResponse["video_offers"];
			foreach (var node in nodes)
			{
				var dict = (Dictionary<string, object>) node;

				var offerParamters = new FyberOfferParameters();
				offerParamters.m_Id = Convert.ToInt32(dict["offer_type"]);
				offerParamters.m_Enabled = Convert.ToInt32(dict["is_enabled"]) != 0;
				offerParamters.m_IntervalDuration = Convert.ToInt64(dict["interval_duration"]);
				offerParamters.m_MaxOffersCount = Convert.ToInt64(dict["offers_per_interval"]);

				result.Add(offerParamters);
			}
			return true;
		}
		catch (Exception exc)
		{
			UnityEngine.Debug.LogException(exc);
		}

		result = null;
		return false;
	}

	/// <summary>
	/// Reads ban_info into PlayerBanRecord entries, casting each reason_id straight to
	/// PlayerBanReason and pairing it with the ts timestamp. An int with no named enum value is
	/// still accepted by the cast.
	/// </summary>
	private bool TryExtractPlayerBanRecords(Dictionary<string, object> commandResponse,
		out List<PlayerBanRecord> result)
	{
		try
		{
			result = new List<PlayerBanRecord>();
			var nodes = (List<object>) commandResponse["ban_info"];

			// The foreach casts each element to a dictionary. A non-dictionary element therefore
			// throws InvalidCastException, and the whole list is dropped.
			foreach (Dictionary<string, object> node in nodes)
			{
				var banReason = (PlayerBanReason) Convert.ToInt32(node["reason_id"]);
				var timestamp = Convert.ToInt64(node["ts"]);

				result.Add(new PlayerBanRecord(banReason, timestamp));
			}

			return true;
		}
		catch (Exception exc)
		{
			UnityEngine.Debug.LogException(exc);
		}

		result = null;
		return false;
	}
}
