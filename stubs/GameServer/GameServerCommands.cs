// Stand-in for the game's own server (not rebuilt): the answers to the server commands (ServerCommand's "command",
// "user_id", "data"), computed from what the server keeps per user and from its data file (GameServerData.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class GameServerStandIn
	{
		const int STATUS_OK = 100;
		const int STATUS_REFUSED = 403;
		const int STATUS_NOT_FOUND = 404;
		const int DAILY_BONUS_REWARD = 2;
		const long DAY = 24 * 3600, WEEK = 7 * DAY;
		// Unix time 0 was a Thursday: the first week (number 0) began on Monday 4 days later.
		const long FIRST_MONDAY = 4 * DAY;

		// What the server keeps.
		sealed class ServerState
		{
			public Dictionary<string, UserRecord> Users = new Dictionary<string, UserRecord>();
			public long LastRewardId;
			public long MetricReports;
		}

		sealed class UserRecord
		{
			public string Profile, MiniProfile, SharedUserId, FacebookUserId;
			public int Level, Exp, Silver, Gold;
			public long ProfileTime;
			public string LastDailyBonusDate;
			public int DailyBonusDay;
			public List<JsonObject> PendingRewards = new List<JsonObject>();
			public List<int> UsedOffers = new List<int>();
			public List<string> UsedPromocodes = new List<string>();
			public List<JsonObject> Feedback = new List<JsonObject>();
			// reputation collected per week number and city item id
			public Dictionary<long, Dictionary<int, long>> Scores = new Dictionary<long, Dictionary<int, long>>();
		}

		UserRecord User(string userId)
		{
			if (!m_State.Users.TryGetValue(userId, out UserRecord user))
			{
				m_State.Users[userId] = user = new UserRecord();
			}
			return user;
		}

		static JsonObject Status(int status)
		{
			return new JsonObject { ["status"] = status };
		}

		// The answer to one command, null for a command the server does not know.
		JsonObject AnswerCommand(string command, string userId, JsonObject data)
		{
			switch (command)
			{
				case "user.save_profile": return SaveProfile(userId, data);
				case "user.load_profile": return LoadProfile(data);
				case "user.get_mini_profile": return GetMiniProfile(data);
				case "game.resume": return Resume(userId);
				case "user.daily_bonus": return DailyBonus(userId);
				case "user.pending_rewards": return PendingRewards(userId, data);
				case "bank.service_list": return new JsonObject { ["status"] = STATUS_OK, ["data"] = m_Data["bank_services"].DeepClone() };
				// the stores here are unpaid: no transaction is valid
				case "bank.validate_transaction": return Status(STATUS_REFUSED);
				case "offer.get_list": return Offers(userId);
				case "offer.apply": return ApplyOffer(userId, data);
				case "server.city_reputation": return CityReputation();
				case "server.city_reputation_event": return Status(STATUS_OK);
				case "reputation_event.save": return SaveReputation(userId, data);
				case "reputation_event.get_rating": return Rating(data);
				// friends' requests come only through a Facebook sign-in: the server holds none
				case "fb_user_request.get": return new JsonObject { ["status"] = STATUS_OK, ["data_list"] = new JsonArray(), ["manager_list"] = new JsonArray() };
				case "fb_user_request.remove_manager": return Status(STATUS_OK);
				case "fb_user_request.apply_manager":
				case "fb_user_request.apply_wish":
				case "fb_user_request.accept": return Status(STATUS_NOT_FOUND);
				case "promocode.redeem": return RedeemPromocode(userId, data);
				case "user.feedback":
					User(userId).Feedback.Add(new JsonObject { ["rating"] = data["rating"]?.DeepClone(), ["comment"] = data["comment"]?.DeepClone(), ["ts"] = Now });
					return Status(STATUS_OK);
			}
			return null;
		}

		#region Profiles

		JsonObject SaveProfile(string userId, JsonObject data)
		{
			UserRecord user = User(userId);
			user.Profile = (string)data["profile"];
			user.MiniProfile = (string)data["mini_profile"] ?? user.MiniProfile;
			user.Level = (int)data["level"];
			user.Exp = (int)data["exp"];
			user.ProfileTime = Now;
			JsonNode player = JsonNode.Parse(Decompress(user.Profile))["PlayerProfileManager"]?["player_data"];
			if (player != null)
			{
				user.Silver = (int)player["money_game"];
				user.Gold = (int)player["money_real"];
				user.SharedUserId = (string)player["shared_user_id"];
				user.FacebookUserId = (string)player["facebook_user_id"];
			}
			return Status(STATUS_OK);
		}

		// The profile saved under the user id, else under the shared or Facebook account; none for an unknown user.
		JsonObject LoadProfile(JsonObject data)
		{
			string userId = (string)data["profile_user_id"] ?? "", shared = (string)data["shared_user_id"], facebook = (string)data["facebook_user_id"];
			KeyValuePair<string, UserRecord> found = m_State.Users.FirstOrDefault(pair => pair.Value.Profile != null && (pair.Key == userId
				|| !string.IsNullOrEmpty(shared) && pair.Value.SharedUserId == shared || !string.IsNullOrEmpty(facebook) && pair.Value.FacebookUserId == facebook));
			if (found.Value == null)
			{
				return Status(STATUS_OK);
			}
			UserRecord user = found.Value;
			return new JsonObject { ["status"] = STATUS_OK, ["profile"] = user.Profile, ["user_id"] = found.Key, ["exp"] = user.Exp, ["silver"] = user.Silver, ["gold"] = user.Gold, ["ts"] = user.ProfileTime };
		}

		JsonObject GetMiniProfile(JsonObject data)
		{
			string playerId = (string)data["player_user_id"] ?? "";
			if (!m_State.Users.TryGetValue(playerId, out UserRecord user) || user.MiniProfile == null)
			{
				return Status(STATUS_NOT_FOUND);
			}
			return new JsonObject { ["status"] = STATUS_OK, ["profile"] = user.MiniProfile };
		}

		// base64 of raw deflate, as the game sends its profiles
		static string Decompress(string base64)
		{
			using (var input = new DeflateStream(new MemoryStream(Convert.FromBase64String(base64)), CompressionMode.Decompress))
			using (var reader = new StreamReader(input, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		#endregion

		#region Game resume

		// The event locations' sale windows from the data: each repeats every life time from its first sale.
		JsonObject Resume(string userId)
		{
			long now = Now;
			var locations = new JsonObject();
			foreach (JsonNode location in m_Data["map_instance_list"].AsArray())
			{
				long first = (long)location["first_sale_time"], lifeTime = (long)location["life_time"];
				long start = first + Math.Max(0, now - first) / lifeTime * lifeTime;
				locations[location["item_id"].ToString()] = new JsonObject { ["item_id"] = location["item_id"].DeepClone(), ["start_sell_time"] = start, ["end_sell_time"] = start + lifeTime };
			}
			UserRecord user = User(userId);
			bool askFeedback = user.Feedback.Count == 0 && user.Level >= (int)m_Data["feedback_from_level"];
			return new JsonObject
			{
				["status"] = STATUS_OK,
				["map_instance_list"] = locations,
				["game_parameters"] = new JsonObject { ["show_feedback_window_to_user"] = askFeedback ? 1 : 0 },
				// no video offers (the Fyber stand-in has none) and the server bans nobody
				["video_offers"] = new JsonArray(),
				["ban_info"] = new JsonArray()
			};
		}

		#endregion

		#region Daily bonus and pending rewards

		// Once a day: the next day of the bonus days when the last bonus was yesterday, else the first.
		JsonObject DailyBonus(string userId)
		{
			UserRecord user = User(userId);
			DateTime today = DateTime.UtcNow.Date;
			if (user.LastDailyBonusDate == today.ToString("yyyy-MM-dd"))
			{
				return Status(STATUS_OK);
			}
			JsonArray days = m_Data["daily_bonus_days"].AsArray();
			user.DailyBonusDay = user.LastDailyBonusDate == today.AddDays(-1).ToString("yyyy-MM-dd") ? user.DailyBonusDay % days.Count + 1 : 1;
			user.LastDailyBonusDate = today.ToString("yyyy-MM-dd");
			JsonNode day = days.First(d => (int)d["day"] == user.DailyBonusDay);
			user.PendingRewards.Add(new JsonObject
			{
				["id"] = ++m_State.LastRewardId,
				["reward_type"] = DAILY_BONUS_REWARD,
				["money_game"] = day["money_game"].DeepClone(),
				["money_real"] = day["money_real"].DeepClone(),
				["exp"] = day["exp"].DeepClone(),
				["items"] = day["items"].DeepClone(),
				["meta"] = new JsonObject { ["day"] = user.DailyBonusDay, ["days"] = days.DeepClone() }
			});
			return Status(STATUS_OK);
		}

		// Forgets the accepted rewards and gives the rest.
		JsonObject PendingRewards(string userId, JsonObject data)
		{
			UserRecord user = User(userId);
			var accepted = (data["accepted_ids"]?.AsArray() ?? new JsonArray()).Select(id => (long)id).ToList();
			user.PendingRewards.RemoveAll(reward => accepted.Contains((long)reward["id"]));
			return new JsonObject { ["status"] = STATUS_OK, ["rewards"] = new JsonArray(user.PendingRewards.Select(reward => reward.DeepClone()).ToArray()) };
		}

		JsonObject RedeemPromocode(string userId, JsonObject data)
		{
			UserRecord user = User(userId);
			string code = ((string)data["promocode"] ?? "").ToUpperInvariant();
			JsonNode reward = m_Data["promocodes"][code];
			if (reward == null || user.UsedPromocodes.Contains(code))
			{
				return Status(STATUS_NOT_FOUND);
			}
			user.UsedPromocodes.Add(code);
			JsonObject given = reward.DeepClone().AsObject();
			given["id"] = ++m_State.LastRewardId;
			return new JsonObject { ["status"] = STATUS_OK, ["reward"] = given };
		}

		#endregion

		#region Offers

		// The offers of the data, each running in periods of its own, but the one-time offers the user took.
		JsonObject Offers(string userId)
		{
			UserRecord user = User(userId);
			long now = Now;
			var offers = new JsonArray();
			foreach (JsonNode offer in m_Data["offers"].AsArray().Where(o => !user.UsedOffers.Contains((int)o["id"])))
			{
				JsonObject listed = offer.DeepClone().AsObject();
				long period = (long)offer["period"];
				listed.Remove("period");
				listed["left_time"] = period - now % period;
				listed["end_time"] = now + period - now % period;
				offers.Add(listed);
			}
			return new JsonObject { ["status"] = STATUS_OK, ["data"] = offers };
		}

		JsonObject ApplyOffer(string userId, JsonObject data)
		{
			int id = (int)data["offer_id"];
			JsonNode offer = m_Data["offers"].AsArray().FirstOrDefault(o => (int)o["id"] == id);
			if (offer == null)
			{
				return Status(STATUS_NOT_FOUND);
			}
			if ((int)offer["close_on_execute"] != 0)
			{
				User(userId).UsedOffers.Add(id);
			}
			return Status(STATUS_OK);
		}

		#endregion

		#region City reputation and the weekly reputation event

		// Each city's bonus resource for the current period (periods from midnight UTC).
		JsonObject CityReputation()
		{
			long period = (long)m_Data["city_reputation"]["period"];
			return new JsonObject { ["status"] = STATUS_OK, ["data"] = m_Data["city_reputation"]["cities"].DeepClone(), ["left_time"] = period - Now % period };
		}

		static long Week(long time)
		{
			return (time - FIRST_MONDAY) / WEEK;
		}

		JsonObject SaveReputation(string userId, JsonObject data)
		{
			UserRecord user = User(userId);
			long week = Week(Now);
			if (!user.Scores.TryGetValue(week, out Dictionary<int, long> scores))
			{
				user.Scores[week] = scores = new Dictionary<int, long>();
			}
			foreach (KeyValuePair<string, JsonNode> city in data["cities"].AsObject())
			{
				int cityId = int.Parse(city.Key);
				scores[cityId] = scores.GetValueOrDefault(cityId) + (long)city.Value;
			}
			return Status(STATUS_OK);
		}

		// The week's times and, per asked city, the leaderboards of this and the last week and the rewards.
		JsonObject Rating(JsonObject data)
		{
			long now = Now, week = Week(now), start = FIRST_MONDAY + week * WEEK;
			JsonNode leaderboard = m_Data["leaderboard"];
			var cities = new JsonArray();
			foreach (int cityId in (data["city_ids"]?.AsArray() ?? new JsonArray()).Select(id => (int)id))
			{
				var rewards = new JsonArray(leaderboard["rewards"].AsArray().Select(reward =>
				{
					JsonObject cityReward = reward.DeepClone().AsObject();
					cityReward["CityID"] = cityId;
					return (JsonNode)cityReward;
				}).ToArray());
				List<string> lastWeek = Top(cityId, week - 1);
				cities.Add(new JsonObject
				{
					["CityID"] = cityId,
					["RemainingUpdateTime"] = leaderboard["update_time"].DeepClone(),
					["TopDataList"] = TopList(cityId, week, Top(cityId, week), lastWeek),
					["TopDataListPastWeek"] = TopList(cityId, week - 1, lastWeek, null),
					["TopDataFriendsList"] = new JsonArray(),
					["RewardList"] = rewards,
					["OldRewardList"] = rewards.DeepClone()
				});
			}
			return new JsonObject
			{
				["status"] = STATUS_OK,
				["current_week"] = week,
				["previous_week"] = week - 1,
				["start_time"] = start,
				["end_time"] = start + WEEK,
				["left_time"] = start + WEEK - now,
				["cities"] = cities
			};
		}

		// The user ids with a score in the city that week, best first.
		List<string> Top(int cityId, long week)
		{
			return m_State.Users.Where(pair => Score(pair.Value, cityId, week) > 0).OrderByDescending(pair => Score(pair.Value, cityId, week))
				.Take((int)m_Data["leaderboard"]["top_size"]).Select(pair => pair.Key).ToList();
		}

		static long Score(UserRecord user, int cityId, long week)
		{
			return user.Scores.TryGetValue(week, out Dictionary<int, long> scores) ? scores.GetValueOrDefault(cityId) : 0;
		}

		// The rows of a top list; Diff: the places gained since the week before.
		JsonArray TopList(int cityId, long week, List<string> top, List<string> before)
		{
			var rows = new JsonArray();
			for (int place = 0; place < top.Count; place++)
			{
				UserRecord user = m_State.Users[top[place]];
				JsonNode mini = user.MiniProfile != null ? JsonNode.Parse(Decompress(user.MiniProfile)) : null;
				int placeBefore = before != null ? before.IndexOf(top[place]) : -1;
				rows.Add(new JsonObject
				{
					["UserID"] = top[place],
					["Score"] = Score(user, cityId, week),
					["Diff"] = placeBefore >= 0 ? placeBefore - place : 0,
					["SharedUserID"] = user.SharedUserId ?? "",
					["FacebookUserID"] = user.FacebookUserId ?? "",
					["Nickname"] = (string)mini?["player_name"] ?? "",
					["FromPlatformID"] = mini?["social_network_type"]?.DeepClone() ?? 0
				});
			}
			return rows;
		}

		#endregion
	}
}
