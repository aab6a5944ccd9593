using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// The player's Facebook session (through the device's Facebook bridge), friends, game requests and sharing.
public class FacebookManager : BaseManager, IStatisticsService
{
	public const bool AVAILABLE_ON_CURRENT_PLATFORM = true;

	private const string GRAPH_URL = "https://graph.facebook.com/";
	private const string FRIENDS_PERMISSION = "user_friends";

	private FacebookProxyMobile m_Proxy;
	private bool m_Online;
	private readonly Dictionary<string, FacebookUser> m_Users = new Dictionary<string, FacebookUser>();

	public event Action<bool> OnlineChangeEvent;
	public event Action<bool> PlayerSharingEnabledChangeEvent;
	public event Action<List<FacebookAppRequest>> AppRequestsChangeEvent;

	public static FacebookManager Instance
	{
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<FacebookManager>() : null; }
	}

	public bool Online
	{
		get { return m_Online; }
	}

	/// Switched off by the game while sharing would disturb (tutorials).
	public bool AppSharingEnabled { get; set; }

	/// The player can share once signed in.
	public bool PlayerSharingEnabled
	{
		get { return m_Online; }
	}

	public FacebookUser Profile { get; private set; }

	public FacebookUser Me
	{
		get { return Profile; }
	}

	public List<FacebookUser> Friends { get; private set; }

	public List<FacebookAppRequest> AppRequests { get; private set; }

	public override void Init()
	{
		base.Init();
		AppSharingEnabled = true;
		Friends = new List<FacebookUser>();
		AppRequests = new List<FacebookAppRequest>();
		m_Proxy = FacebookProxyAndroid.Create();
		m_Proxy.SessionStateChanged += RefreshOnline;
	}

	public override void OnInstanceStart()
	{
		base.OnInstanceStart();
		RefreshOnline();
	}

	public override void OnPause(bool paused)
	{
		base.OnPause(paused);
		if (!paused)
		{
			RefreshOnline();
			if (m_Online)
				RefreshAppRequests();
		}
	}

	public void LogIn()
	{
		if (!m_Online)
			m_Proxy.OpenSession();
	}

	public void Connect()
	{
		LogIn();
	}

	public void Disconnect()
	{
		m_Proxy.CloseSession();
		RefreshOnline();
	}

	private void RefreshOnline()
	{
		bool online = m_Proxy.IsSessionOpened;
		if (online == m_Online)
			return;

		m_Online = online;
		m_Users.Clear();
		Friends = new List<FacebookUser>();
		Profile = null;
		SetAppRequests(new List<FacebookAppRequest>());
		if (online)
		{
			m_Proxy.RequestMe(result => Profile = FacebookUser.Parse(MiniJSON.Json.Deserialize(result.m_Result) as Dictionary<string, object>));
			RefreshFriends(null);
			RefreshAppRequests();
		}

		if (OnlineChangeEvent != null)
			OnlineChangeEvent(online);
		if (PlayerSharingEnabledChangeEvent != null)
			PlayerSharingEnabledChangeEvent(PlayerSharingEnabled);
	}

	private void RefreshFriends(Action callback)
	{
		m_Proxy.RequestFriends(result =>
		{
			var answer = MiniJSON.Json.Deserialize(result.m_Result) as Dictionary<string, object>;
			if (answer != null)
				Friends = ParseList(answer, FacebookUser.Parse);
			if (callback != null)
				callback();
		});
	}

	public void EnsureFriendsPermissionGranted(Action<bool> callback)
	{
		if (!m_Online)
		{
			callback(false);
			return;
		}

		m_Proxy.CheckPermission(FRIENDS_PERMISSION, true, result =>
		{
			if (string.IsNullOrEmpty(result.m_Error))
				RefreshFriends(() => callback(true));
			else
				callback(false);
		});
	}

	public void GetUser(string facebookUserId, Action<FacebookUser> callback)
	{
		FacebookUser user = Friends.FirstOrDefault(arg => arg.Id == facebookUserId);
		if (user == null)
			m_Users.TryGetValue(facebookUserId, out user);

		if (user != null || !m_Online)
		{
			callback(user);
			return;
		}

		StartCoroutine(GraphRequest(facebookUserId + "?fields=id,name,picture", null, answer =>
		{
			FacebookUser loaded = FacebookUser.Parse(answer);
			if (loaded != null)
				m_Users[loaded.Id] = loaded;
			callback(loaded);
		}));
	}

	public void RequestUser(string facebookUserId, Action<FacebookUser> callback)
	{
		GetUser(facebookUserId, callback);
	}

	private void RefreshAppRequests()
	{
		StartCoroutine(GraphRequest("me/apprequests?fields=id,data,from,created_time", null, answer =>
		{
			if (answer != null && m_Online)
				SetAppRequests(ParseList(answer, FacebookAppRequest.Parse));
		}));
	}

	private void SetAppRequests(List<FacebookAppRequest> requests)
	{
		AppRequests = requests;
		if (AppRequestsChangeEvent != null)
			AppRequestsChangeEvent(AppRequests);
	}

	public void DeleteGraphObject(string id)
	{
		// a new list: callers delete while going through the old one
		AppRequests = AppRequests.Where(arg => arg.Id != id).ToList();
		if (m_Online)
		{
			var form = new WWWForm();
			form.AddField("method", "delete");
			StartCoroutine(GraphRequest(id, form, null));
		}
	}

	public void OpenGameRequestDialog(string message, string title, string data, List<string> recipients, Action<FacebookRequestDialogResponseResult> callback)
	{
		if (!m_Online)
		{
			if (callback != null)
				callback(null);
			return;
		}

		m_Proxy.RequestDialog(title, message, data, string.Join(",", recipients.ToArray()), result =>
		{
			if (callback != null)
				callback(string.IsNullOrEmpty(result.m_Error) ? FacebookRequestDialogResponseResult.Parse(result.m_Result) : null);
		});
	}

	/// Publishes the story when the player and the game allow it; a story the player asked for signs in first.
	public void ShareGraphStory(FacebookGraphStory story, bool userInitiated = false)
	{
		if (!m_Online)
		{
			if (userInitiated)
				LogIn();
			return;
		}

		if (AppSharingEnabled && PlayerSharingEnabled)
			m_Proxy.PublishAction(story.ActionName, story.ObjectName, story.ObjectUrl, null);
	}

	public void SharePhoto(string path)
	{
		if (m_Online)
			m_Proxy.PublishPicture(path, string.Empty);
	}

	/// Logs the purchases as Facebook app events.
	public void Report(List<StatisticsReport> reports, StatisticsServiceReportCallback callback)
	{
		if (m_Online)
		{
			foreach (var purchase in reports.OfType<InAppPurchaseStatisticsReport>())
				m_Proxy.LogEvent("fb_mobile_purchase", purchase.ProductPrice, new Dictionary<string, object> { { "fb_currency", purchase.CurrencyCode } });
		}
		if (callback != null)
			callback(m_Online);
	}

	private IEnumerator GraphRequest(string path, WWWForm form, Action<Dictionary<string, object>> callback)
	{
		string url = GRAPH_URL + path + (path.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(m_Proxy.AccessToken ?? string.Empty);
		WWW www = form != null ? new WWW(url, form) : new WWW(url);
		yield return www;

		Dictionary<string, object> answer = null;
		if (string.IsNullOrEmpty(www.error))
			answer = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;
		else
			Debug.LogWarning("FacebookManager: graph request failed: " + www.error);

		if (callback != null)
			callback(answer);
	}

	private static List<T> ParseList<T>(Dictionary<string, object> answer, Func<Dictionary<string, object>, T> parse) where T : class
	{
		return answer.GetList("data").Select(arg => parse(arg as Dictionary<string, object> ?? new Dictionary<string, object>())).Where(arg => arg != null).ToList();
	}
}
