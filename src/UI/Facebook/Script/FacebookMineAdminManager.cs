/*
 * Tracks which friends administer which of the player's mines, the friends' incoming requests for
 * help with their mines, and the friends who accepted the player's own requests. Incoming requests
 * are rebuilt from the Facebook app requests: those older than three days and repeats are deleted
 * on Facebook. Accepted requests come from the caller and are filtered, and the rejected ones go
 * back to the server in one command. Retaining a mine moves the chosen friends into occupations,
 * pays the item cost and ends the mine's wait. Only occupations are saved, and most changes raise
 * Change so that views can re-read the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drameren;

public class FacebookMineAdminManager : BaseManager, IStorable
{
	/// <summary>
	/// Restore treats data with no "format" key as the legacy format.
	/// </summary>
	private const int STORED_DATA_FORMAT_LEGACY = 0;
	private const int STORED_DATA_FORMAT_V1 = 1;

	/// <summary>
	/// Legacy admin state value that Restore keeps; entries with any other state are skipped.
	/// </summary>
	private const int LEGACY_ADMIN_STATE_ACCEPTED = 2;

	/// <summary>
	/// 3 × 24 × 3600 = 259200 seconds; a request created earlier than now minus this is deleted
	/// during refresh.
	/// </summary>
	private const long REQUEST_LIFETIME = 3*24L*3600L; // 3 дня

	/// <summary>
	/// Each occupation pairs a mine id with a friend's Facebook id; this is the only list that
	/// Store writes.
	/// </summary>
	private List<MineAdministratorOccupation> m_Occupations = new List<MineAdministratorOccupation>();

	private List<IncomeMineHelpRequest> m_IncomeRequests = new List<IncomeMineHelpRequest>();
	private List<AcceptedOutcomeMineHelpRequest> m_AcceptedOutcomeRequests = new List<AcceptedOutcomeMineHelpRequest>();

	/// <summary>
	/// Resolved through GameManager on every access rather than cached.
	/// </summary>
	public static FacebookMineAdminManager Instance { get { return GameManager.Instance.GetManager<FacebookMineAdminManager>(); }}

	public List<MineAdministratorOccupation> Occupations { get { return m_Occupations; } }

	public List<IncomeMineHelpRequest> IncomeRequests { get { return m_IncomeRequests; } }
	public List<AcceptedOutcomeMineHelpRequest> AcceptedOutcomeRequests { get { return m_AcceptedOutcomeRequests; } }

	/// Friends' requests to administer their mines, as friend items.
	public List<FacebookMineAdmin> FriendRequests
	{
		// A new list is built on each read, so changes to it do not affect the manager's state.
		get { return m_IncomeRequests.Select(arg => new FacebookMineAdmin { m_FacebookId = arg.FacebookUserId, m_MineId = arg.MineId, m_State = FacebookMineAdmin.State.Requested }).ToList(); }
	}

	/// Friends who accepted the player's requests to administer a mine, as friend items.
	public List<FacebookMineAdmin> FriendAccepted
	{
		get { return m_AcceptedOutcomeRequests.Select(arg => new FacebookMineAdmin { m_FacebookId = arg.FacebookUserId, m_MineId = arg.MineId, m_State = FacebookMineAdmin.State.Accepted }).ToList(); }
	}

	public event Action Change;

	public override void OnInstanceStart()
	{
		base.OnInstanceStart();

		// Builds the lists once at start, then subscribes so that later changes to Facebook app
		// requests rebuild the incoming list.
		RefreshIncomeRequests();
		RefreshOccupations();

		FacebookManager.Instance.AppRequestsChangeEvent += OnFacebookAppRequestsChanged;
	}

	public override void OnPause(bool paused)
	{
		base.OnPause(paused);

		// Runs only on resume, because mine states may have changed while the game was paused.
		if (!paused)
		{
			RefreshOccupations();
		}
	}

	private void OnFacebookAppRequestsChanged(List<FacebookAppRequest> requests)
	{
		RefreshIncomeRequests();
	}

	private void RefreshOccupations()
	{
		// Walks backwards so that RemoveAt does not shift the next element out of the loop.
		for (int i = m_Occupations.Count - 1; i >= 0; --i)
		{
			MineAdministratorOccupation occupation = m_Occupations[i];
			MineLogic mine = MineManager.Instance.GetMine(occupation.m_MineId);
			
			// An occupation whose mine cannot be found is kept as it is.
			if (mine != null)
			{
				// if it's Developing hun then remove admin
				if (mine.State == MineState.NeedDevelop || 
				    mine.State == MineState.WaitingForBuilding ||
				    mine.State == MineState.Building || 
				    mine.State == MineState.BuildingCompleted || 
				    mine.State == MineState.WaitForBuildRoute)
				{
					m_Occupations.RemoveAt(i);
				}
			}
		}
	}

	public void RefreshIncomeRequests()
	{
		IncomeMineHelpRequest request;

		// Rebuilt from scratch on each call, from the current Facebook app requests.
		m_IncomeRequests.Clear();

		// Example: at now = 1000000, minimalTime = 740800, and any request created before it is
		// deleted.
		long minimalTime = Tools.GetUnixTimeInSeconds() - REQUEST_LIFETIME;

		foreach (FacebookAppRequest facebookRequest in FacebookManager.Instance.AppRequests)
		{
			// Each request has its own try, so one bad request is logged and the loop goes on.
			try
			{
				if (facebookRequest.GetCreatedTimestamp() < minimalTime)
				{
					FacebookManager.Instance.DeleteGraphObject(facebookRequest.Id);
				}
				else
				{
					// A request that fails TryParse is neither kept nor deleted.
					if (IncomeMineHelpRequest.TryParse(facebookRequest, out request))
					{
						// remove similar and old facebook requests
						if (m_IncomeRequests.Any(arg => arg.SimilarTo(request)))
						{
							// The first request seen wins, and each later similar one is deleted
							// on Facebook.
							FacebookManager.Instance.DeleteGraphObject(facebookRequest.Id);
						}
						else
						{
							m_IncomeRequests.Add(request);
						}
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		if (Change != null)
		{
			Change();
		}
	}
	
	public void RefreshAcceptedOutcomeRequests(List<AcceptedOutcomeMineHelpRequest> requests)
	{
		// The list is rebuilt from the given requests; the ids of rejected requests are collected
		// and reported together.
		m_AcceptedOutcomeRequests.Clear();
		
		List<string> invalidRequestIds = new List<string>();
		
		foreach (var request in requests)
		{
			// remove duplicates
			if (m_AcceptedOutcomeRequests.Any(arg => arg.SimilarTo(request)))
			{
				invalidRequestIds.Add(request.Id);
				continue;
			}
			
			// remove requests for mines not in wait-admin state
			MineLogic mine = MineManager.Instance.GetMine(request.MineId);
			// A request whose mine cannot be found passes this check.
			if (mine != null && mine.State != MineState.WaitAdministrator)
			{
				invalidRequestIds.Add(request.Id);
				continue;
			}
			
			// remove requests of already accepted friends
			if (Occupations.Any(arg => arg.m_FacebookUserId == request.FacebookUserId))
			{
				invalidRequestIds.Add(request.Id);
				continue;
			}
			
			m_AcceptedOutcomeRequests.Add(request);
		}
		
		// One server command removes every rejected request; none is sent when nothing was
		// rejected.
		if (invalidRequestIds.Count > 0)
		{
			var command = new RemoveManagerRequestsCommand(invalidRequestIds);
			ServerCommandTransport.Instance.EnqueueCommand(command);
		}
		
		if (Change != null)
		{
			Change();
		}
	}

	/// <summary>
	/// Exceptions raised while building the payload or opening the dialog are logged, not rethrown.
	/// </summary>
	public void SendHelpRequest(int mineId, string[] recipientFacebookIds)
	{
		try
		{
			string message = LocMan.GetStr("call_friends_message");
			string title = LocMan.GetStr("call_friends_title");

			List<string> recipients = recipientFacebookIds.ToList();
			string requestData = CreateFacebookHelpRequestData(PlayerProfileManager.Instance.UserId, FacebookManager.Instance.Profile.Id, mineId);

			FacebookManager.Instance.OpenGameRequestDialog(message, title, requestData, recipients, null);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}

	string CreateFacebookHelpRequestData(string fromUserId, string fromFacebookUserId, int mineId)
	{
		// The sender's ids, platform, mine id and type are turned into a JSON object, then into
		// UTF-8 bytes, then into a Base64 string.
		var data = new Dictionary<string, object>(3);

		data["from_uid"] = fromUserId;
		data["from_fb_uid"] = fromFacebookUserId;
		data["from_platform_id"] = (int) Tools.GetFacebookRequestPlatform();
		data["mine_id"] = mineId;
		data["type"] = "mine";

		string serializedData = MiniJSON.Json.Serialize(data);
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(serializedData);
		string base64String = Convert.ToBase64String(bytes);

		return base64String;
	}

	/// <summary>
	/// Does nothing for an unknown id; otherwise the request leaves the local list before the
	/// server answers the command.
	/// </summary>
	public void AcceptIncomeRequest(string id)
	{
		IncomeMineHelpRequest request = m_IncomeRequests.FirstOrDefault(arg => arg.FacebookRequestId == id);

		if (request != null)
		{
			IncomeRequests.Remove(request);

			AcceptIncomeRequestCommand command = new AcceptIncomeRequestCommand(request.FacebookRequestId);

			ServerCommandTransport.Instance.EnqueueCommand(command);

			if (Change != null)
			{
				Change();
			}
		}
	}

	/// <summary>
	/// The Facebook request is deleted directly, and no server command is sent.
	/// </summary>
	public void RejectIncomeRequest(string id)
	{
		IncomeMineHelpRequest request = m_IncomeRequests.FirstOrDefault(arg => arg.FacebookRequestId == id);
		
		if (request != null)
		{
			IncomeRequests.Remove(request);

			FacebookManager.Instance.DeleteGraphObject(request.FacebookRequestId);
			
			if (Change != null)
			{
				Change();
			}
		}
	}

	public void AcceptRequestFromFriend(FacebookMineAdmin friend)
	{
		IncomeMineHelpRequest request = FindIncomeRequest(friend);
		if (request != null)
		{
			AcceptIncomeRequest(request.FacebookRequestId);
		}
	}

	public void DeclineRequestFromFriend(FacebookMineAdmin friend)
	{
		IncomeMineHelpRequest request = FindIncomeRequest(friend);
		if (request != null)
		{
			RejectIncomeRequest(request.FacebookRequestId);
		}
	}

	private IncomeMineHelpRequest FindIncomeRequest(FacebookMineAdmin friend)
	{
		// Matches on both the friend's Facebook id and the mine id; the first match is returned.
		return m_IncomeRequests.FirstOrDefault(arg => arg.FacebookUserId == friend.m_FacebookId && arg.MineId == friend.m_MineId);
	}

	/// Loads the Facebook user's picture and hands it to the callback when it arrives.
	public void GetFacebookUserImage(string facebookUserId, Action<Texture2D> callback)
	{
		AsyncTexture texture = GUIManager.Instance.WwwTextureController.GetTexture(FacebookUser.GetPictureUrl(facebookUserId));
		texture.OnTextureChange += sender => callback(sender.Texture);
		texture.Retain();
		if (texture.Texture != null)
		{
			callback(texture.Texture);
		}
	}

	/// <summary>
	/// With administrators, the ids of their accepted requests for this mine go into
	/// ApplyManagerCommand, and friends with no matching request are left out. RetainMine then runs
	/// only after the command succeeds. With no administrators, the mine is retained at once and
	/// Change is not raised.
	/// </summary>
	public void StartRetainingMine(RetainMineAdminProfile profile)
	{
		if (profile.m_AdministratorFacebookUserIds.Count > 0)
		{
			List<string> requestIds = new List<string>(profile.m_AdministratorFacebookUserIds.Count);

			foreach (string facebookUserId in profile.m_AdministratorFacebookUserIds)
			{
				AcceptedOutcomeMineHelpRequest request = m_AcceptedOutcomeRequests.FirstOrDefault(arg => arg.MineId == profile.m_MineId && arg.FacebookUserId == facebookUserId);

				if (request != null)
				{
					requestIds.Add(request.Id);
				}
			}
			
			ApplyManagerCommand command1 = new ApplyManagerCommand(requestIds);
			
			// The profile rides on the command so that the completion handler can retain the right
			// mine.
			command1.Data = profile;
			command1.Completed += OnApplyManagerCommandCompleted;
			ServerCommandTransport.Instance.EnqueueCommand(command1);
		}
		else
		{
			RetainMine(profile);
		}
	}

	/// <summary>
	/// On failure an error message is shown, and nothing changes locally; Change is raised in both
	/// cases.
	/// </summary>
	private void OnApplyManagerCommandCompleted(ServerCommand sender)
	{
		var command = sender as ApplyManagerCommand;

		if (command.Succeeded)
		{
			RetainMineAdminProfile profile1 = command.Data as RetainMineAdminProfile;
			RetainMine(profile1);
		}
		else
		{
			UiUtility.ShowMessage(LocMan.GetStr("accept_manager_error_default"));
		}

		if (Change != null)
		{
			Change();
		}
	}

	/// <summary>
	/// Clears this mine's requests and occupations, then removes each chosen friend's requests and
	/// occupations on other mines before adding one for this mine. Example: if friend F held mine 5
	/// and is retained for mine 7, the (5, F) occupation is replaced by (7, F).
	/// </summary>
	void RetainMine(RetainMineAdminProfile profile)
	{
		// remove all requests and occupation for accepted administrator's mine and its administrators
		m_AcceptedOutcomeRequests.RemoveAll(arg => arg.MineId == profile.m_MineId);
		m_Occupations.RemoveAll(arg => arg.m_MineId == profile.m_MineId);


		foreach (string facebookUserId in profile.m_AdministratorFacebookUserIds)
		{
			m_AcceptedOutcomeRequests.RemoveAll(arg => arg.FacebookUserId == facebookUserId);
			m_Occupations.RemoveAll(arg => arg.m_FacebookUserId == facebookUserId);

			MineAdministratorOccupation occupation = new MineAdministratorOccupation(profile.m_MineId, facebookUserId);
			m_Occupations.Add(occupation);
		}

		// Items are withdrawn only for a positive amount.
		if (profile.m_AdministratorItemsAmount > 0)
		{
			Pay administratorPay = new Pay()
			{
				m_Items = new List<ItemPrice>() { new ItemPrice(profile.m_AdministratorItemId, profile.m_AdministratorItemsAmount)}
			};
			
			Drameren.Tools.Withdraw(administratorPay, GameTransactionContextType.mine, profile.m_MineId);
		}
		
		MineLogic mine = MineManager.Instance.GetMine(profile.m_MineId);
		if (mine != null)
		{
			mine.FinishWaitingForAdministrator();
		}
	}

	public void ReleaseMine(int mineId)
	{
		// Every occupation for the mine is dropped, whichever friend held it.
		m_Occupations.RemoveAll(arg => arg.m_MineId == mineId);

		if (Change != null)
		{
			Change();
		}
	}

	public void Store(Dictionary<string, object> data)
	{
		List<object> occupations = new List<object>(m_Occupations.Count);
		
		for (int i = 0; i < m_Occupations.Count; ++i)
		{
			occupations.Add(m_Occupations[i].Store());
		}
		
		// Always written as format V1, so later restores take the V1 path.
		data["format"] = STORED_DATA_FORMAT_V1;
		data["occupations"] = occupations;
	}
	
	/// <summary>
	/// The occupation list is replaced entirely, and the method returns true whatever it read.
	/// </summary>
	public bool Restore(Dictionary<string, object> data)
	{
		int format = data.GetInt("format", STORED_DATA_FORMAT_LEGACY);
		List<MineAdministratorOccupation> occupations;
		
		if (format == STORED_DATA_FORMAT_V1)
		{
			ExtractV1StoredData(data, out occupations);
		}
		else
		{
			ExtractLegacyStoredData(data, out occupations);
		}
		
		m_Occupations = occupations;
		return true;
	}
	
	private void ExtractV1StoredData(Dictionary<string, object> data, out List<MineAdministratorOccupation> occupations)
	{
		occupations = new List<MineAdministratorOccupation>();
		
		var serializedOccupations = data.GetList("occupations");
		
		foreach (var serializedOccupation in serializedOccupations)
		{
			// Entries that are not dictionaries, or whose Restore fails, are dropped.
			var dataObject = serializedOccupation as Dictionary<string, object>;
			
			if (dataObject != null)
			{
				var occupation = new MineAdministratorOccupation();

				if (occupation.Restore(dataObject))
				{
					occupations.Add(occupation);
				}
			}
		}
	}
	
	private void ExtractLegacyStoredData(Dictionary<string, object> data, out List<MineAdministratorOccupation> occupations)
	{
		occupations = new List<MineAdministratorOccupation>();
		
		if (data.ContainsKey("FriendsMineAdmins") && data["FriendsMineAdmins"] is List<object>)
		{
			List<object> serializedAdmins = data["FriendsMineAdmins"] as List<object>;
			
			foreach (object serializedAdmin in serializedAdmins)
			{
				// Missing keys or bad casts raise here, and that entry is logged and skipped.
				try
				{
					Dictionary<string, object> admin = (Dictionary<string, object>) serializedAdmin;
					string facebookUserId = Convert.ToString(admin["fb_user_id"]);
					int mineId = Convert.ToInt32(admin["mine_id"]);
					int adminState = Convert.ToInt32(admin["state"]);

					// skip not accepted administrators
					if (adminState != LEGACY_ADMIN_STATE_ACCEPTED)
					{
						continue;
					}
					
					// skip busy friends
					if (Occupations.Any(element => element.m_FacebookUserId == facebookUserId))
					{
						continue;
					}
					
					MineAdministratorOccupation occupation = new MineAdministratorOccupation(mineId, facebookUserId);
					occupations.Add(occupation);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
