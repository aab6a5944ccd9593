/*
 * Tracks Facebook gift and ask requests between friends and enforces the daily limits on them.
 * Incoming app requests are parsed into incoming asks and incoming gifts; stale and duplicate
 * requests are deleted on Facebook. Accepting a request queues a server command, and its
 * completion deposits one gift item. Three per-day lists of user ids drive the limits: senders we
 * took gifts from, receivers we sent gifts to, and receivers we asked. They are persisted through
 * IStorable and cleared when the server-time day index changes, and most state changes raise
 * Change so listeners can redraw.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using MiniJSON;
using UnityEngine;
using Drameren;


public class GiftManager : BaseManager, IStorable
{
    /// <summary>
    /// Maximum age of an incoming request; RefreshIncomeRequests deletes anything created earlier
    /// than now minus this.
    /// </summary>
    private const long DEFAULT_REQUEST_LIFETIME = 259200L;            // 60L * 60 * 24 * 3
    /// <summary>
    /// The only item this manager deals with: each accepted gift deposits one of it, and both
    /// outgoing payloads name it as item_id.
    /// </summary>
    private const int DEFAULT_GIFT_ITEM_ID = 1395;
    /// <summary>
    /// Divisor that turns server seconds into a whole day index for the daily reset.
    /// </summary>
    private const long SECONDS_PER_DAY = 86400L;                    // 60L * 60 * 24
    /// <summary>
    /// Cap on entries in m_TodayIncomeGiftSenders; CanAcceptGiftFrom refuses once it is reached.
    /// </summary>
    private const int MAX_INCOME_GIFTS_PER_DAY = 10;

    /// <summary>
    /// Raised after most list changes; SendAskRequestCallback and OnServerTimerChange do not raise
    /// it.
    /// </summary>
    public event Action Change;

    /// <summary>
    /// Day index (server seconds / 86400) when the daily lists were last cleared; it is persisted
    /// so a restart on the same day keeps them.
    /// </summary>
    private long m_LastResetDay;
    /// <summary>
    /// The request lists are rebuilt at runtime and are not persisted; only the three daily id
    /// lists and the reset day are stored.
    /// </summary>
    private List<IncomeGiftRequest> m_IncomeGiftRequests = new List<IncomeGiftRequest >();
    private List<IncomeAskRequest> m_IncomeAskRequests = new List<IncomeAskRequest >();
    private List<AcceptedOutcomeAskRequest> m_AcceptedOutcomeAskRequests = new List<AcceptedOutcomeAskRequest>();
    /// <summary>
    /// Facebook user ids we accepted a gift from today; each successful acceptance adds one entry.
    /// </summary>
    private List<string> m_TodayIncomeGiftSenders = new List<string>();
    /// <summary>
    /// Ids we sent a gift to today, either through the send dialog or by answering their ask.
    /// </summary>
    private List<string> m_TodayOutcomeGiftReceivers = new List<string>();
    /// <summary>
    /// Ids we asked for a gift today; each one is greyed out in the ask selector.
    /// </summary>
    private List<string> m_TodayOutcomeAskReceivers = new List<string>();

   
    #region Public


    /// <summary>
    /// Writes the three daily lists and the reset day under the keys that Restore reads back.
    /// </summary>
    void IStorable.Store(Dictionary<string, object> data)
    {
        data["income_gift_senders"] = m_TodayIncomeGiftSenders;
        data["outcome_gift_receivers"] = m_TodayOutcomeGiftReceivers;
        data["outcome_ask_receivers"] = m_TodayOutcomeAskReceivers;
        data["last_reset_day"] = m_LastResetDay;
    }

    /// <summary>
    /// Appends restored ids to the current lists rather than replacing them. A missing
    /// last_reset_day yields 0, so the first positive server time clears everything. For example,
    /// server time 172800 gives day 2, which is not 0.
    /// </summary>
    bool IStorable.Restore(Dictionary<string, object> data)
    {
        foreach (var item in data.GetList("income_gift_senders"))
        {
            this.m_TodayIncomeGiftSenders.Add(item.ToString());
        }

        foreach (var item in data.GetList("outcome_gift_receivers"))
        {
            this.m_TodayOutcomeGiftReceivers.Add(item.ToString());
        }

        foreach (var item in data.GetList("outcome_ask_receivers"))
        {
            this.m_TodayOutcomeAskReceivers.Add(item.ToString());
        }

        this.m_LastResetDay = data.GetLong("last_reset_day", 0L);

        return true;
    }

    public static GiftManager Instance
    {
        get {
            return GameManager.Instance != null ? GameManager.Instance.GetManager<GiftManager>() : null;
        }
    }

    public List<IncomeGiftRequest> IncomeGiftRequests
    {
        get { return this.m_IncomeGiftRequests; }
    }

    public List<IncomeAskRequest> IncomeAskRequests
    {
        get { return this.m_IncomeAskRequests; }
    }

    public List<AcceptedOutcomeAskRequest> AcceptedOutcomeAskRequests
    {
        get { return this.m_AcceptedOutcomeAskRequests; }
    }

    public List<string> TodayIncomeGiftSenders
    {
        get
        {
            return m_TodayIncomeGiftSenders;
        }
    }

    public List<string> TodayOutcomeGiftReceivers
    {
        get
        {
            return m_TodayOutcomeGiftReceivers;
        }
    }

    public List<string> TodayOutcomeAskReceivers
    {
        get
        {
            return m_TodayOutcomeAskReceivers;
        }
    }

	/// <summary>
	/// Builds the incoming lists once before subscribing, so requests that are already loaded show
	/// up without waiting for a change event.
	/// </summary>
	public override void OnInstanceStart()
	{
		base.OnInstanceStart();

        this.RefreshIncomeRequests();

        FacebookManager.Instance.AppRequestsChangeEvent += OnFacebookAppRequestsChanged;
        LogicTimeManager.Instance.ServerTimeChange += OnServerTimerChange;
	}

    /// <summary>
    /// Ignores the passed time and reads ServerTime directly. Integer division gives the day index:
    /// 200000 / 86400 = 2. Time 0 or less is skipped, so the lists are not wiped before server time
    /// is known.
    /// </summary>
    private void OnServerTimerChange(double time)
    {
        var serverTime = LogicTimeManager.Instance.ServerTime;
        if (serverTime > 0)
        {
            var today = serverTime / SECONDS_PER_DAY;
            if (m_LastResetDay != today)
            {
                m_LastResetDay = today;
                m_TodayIncomeGiftSenders.Clear();
                m_TodayOutcomeGiftReceivers.Clear();
                m_TodayOutcomeAskReceivers.Clear();
            }
        }
    }

    #endregion Publi


    #region Do Process Requests

    private void OnFacebookAppRequestsChanged(List<FacebookAppRequest> requests)
    {
        this.RefreshIncomeRequests();
    }

    /// <summary>
    /// Отображает входящие запросы
    /// </summary>
    private void RefreshIncomeRequests()
    {
        this.m_IncomeAskRequests.Clear();
        this.m_IncomeGiftRequests.Clear();

        // Example: now 1000000 gives a cutoff of 740800, so a request created at 700000 is deleted
        // and one created at 800000 is kept.
        var minTimestamp = Tools.GetUnixTimeInSeconds() - DEFAULT_REQUEST_LIFETIME;
        foreach (var request in FacebookManager.Instance.AppRequests)
        {
            try
            {
                if (request.GetCreatedTimestamp() < minTimestamp)
                {
                    FacebookManager.Instance.DeleteGraphObject(request.Id);
                    continue;                    
                }

                IncomeAskRequest askRequest;
                if (IncomeAskRequest.TryParse(request, out askRequest))
                {
                    // The first ask similar to a given one is kept, and every later similar ask is
                    // deleted.
                    if (this.m_IncomeAskRequests.Any(arg => arg.SimilarTo(askRequest)))
                    {
                        FacebookManager.Instance.DeleteGraphObject(request.Id);
                        continue;
                    }

                    this.m_IncomeAskRequests.Add(askRequest);
                }
                else
                {
                    IncomeGiftRequest giftRequest;                    
                    if (IncomeGiftRequest.TryParse(request, out giftRequest))
                    {
                        // A gift that matches an accepted outcome ask is dropped, so the same gift
                        // cannot be claimed through both lists.
                        if (this.m_IncomeGiftRequests.Any(arg => giftRequest.SimilarTo(arg)) ||
                            this.m_AcceptedOutcomeAskRequests.Any(arg => giftRequest.SimilarTo(arg)))
                        {
                            FacebookManager.Instance.DeleteGraphObject(request.Id);
                            continue;
                        }

                        this.m_IncomeGiftRequests.Add(giftRequest);
                    }
                }
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        if (this.Change != null)
        {
            this.Change();
        }
    }

    /// <summary>
    /// Replaces the accepted outcome asks with the given list. Entries similar to an earlier entry
    /// or to an incoming gift are skipped. Together with the check in RefreshIncomeRequests, this
    /// keeps the two lists from holding the same gift, whichever refresh runs last.
    /// </summary>
    public void RefreshAcceptedRequests(List<AcceptedOutcomeAskRequest > requests)
    {
        this.m_AcceptedOutcomeAskRequests.Clear();
        foreach (var request in requests)
        {
            if (this.m_AcceptedOutcomeAskRequests.Any(arg => arg.SimilarTo(request)) ||
                this.m_IncomeGiftRequests.Any(arg => arg.SimilarTo(request)))
            {
                continue;
            }

            this.m_AcceptedOutcomeAskRequests.Add(request);
        }

        if (this.Change != null)
        {
            this.Change();
        }
    }

    #endregion Do Process Requests


    #region Gifts


    /// <summary>
    /// Lists people who gave us a gift today and have not yet received one back, each id once.
    /// Example: senders [a, b, a] with receivers [b] gives [a].
    /// </summary>
    public List<string > GetAnswerGiftReceivers()
    {
        var result = new List<string >(this.m_TodayIncomeGiftSenders.Count);
        foreach (var userId in this.m_TodayIncomeGiftSenders)
        {
            if (!result.Contains(userId) && !this.m_TodayOutcomeGiftReceivers.Contains(userId))
            {
                result.Add(userId);
            }
        }

        return result;
    }

    /// <summary>
    /// Runs three checks in order: this sender already counted today, the daily cap reached, and no
    /// inventory room for the gift item. The first check that fails returns false and, when
    /// verbose, shows its own message.
    /// </summary>
    public bool CanAcceptGiftFrom(string facebookUserId, bool verbose)
    {
        // проверяем, не принимали ли мы сегодня уже подарок от указанного
        if (m_TodayIncomeGiftSenders.Contains(facebookUserId))
        {
            if (verbose)
                UiUtility.ShowMessage(LocMan.GetStr("recieve_user_gift_back_tomorrow"));
            return false;        
        }

        // проверяем на сколько пользователю разрешено принимать подарки сегодня
        if (m_TodayIncomeGiftSenders.Count >= MAX_INCOME_GIFTS_PER_DAY)
        {
            if (verbose)
                UiUtility.ShowMessage(LocMan.GetStr("recieve_gift_back_tomorrow"));
            return false;
        }

        // проверяем можно ли добавить в инвентарь подарок
        var maxItemsToAdd = InventoryManager.AmountUntilInventoryOverload(DEFAULT_GIFT_ITEM_ID);
        if (maxItemsToAdd <= 0)
        {
            if (verbose)
            {
                // Reads the slot only to fill the message with its limit and item name; without a
                // slot the message uses 0 and an empty name.
                var slot = InventoryManager.Instance.GetSlot(DEFAULT_GIFT_ITEM_ID);
                if (slot != null)
                {
                    var limit = slot.AmountLimit;
                    var itemName = LocMan.GetStr(slot.Item.m_itemNameKey);
                    UiUtility.ShowMessage(LocMan.GetStrFormat("limit_of_items_reached", limit, itemName));
                }
                else
                {
                    UiUtility.ShowMessage(LocMan.GetStrFormat("limit_of_items_reached", 0, string.Empty));
                }
            }
            return false;
        }

        return true;
    }

    /// <summary>
    /// The only rule for sending is one gift per receiver per day.
    /// </summary>
    public bool CanSendGiftTo(string facebookUserId, bool verbose)
    {
        // проверяем, не отправляли ли мы сегодня подарки на указанный профиль
        if (m_TodayOutcomeGiftReceivers.Contains(facebookUserId))
        {
            if (verbose)
                UiUtility.ShowMessage(LocMan.GetStr("send_gift_back_tomorrow"));
            return false;
        }

        return true;
    }

    public int GetTodayRemainingAcceptableGiftsCount()
    {
        // Clamped so the result is never negative; 12 recorded senders gives max(0, -2) = 0.
        return Mathf.Max(0, MAX_INCOME_GIFTS_PER_DAY - this.m_TodayIncomeGiftSenders.Count);
    }


    #endregion Gifts


    #region Send gift request

    /// <summary>
    /// Stops when offline. The selector opens only after Facebook confirms the friends permission
    /// and at least one friend exists; otherwise nothing is shown.
    /// </summary>
    public void SendGiftRequest()
    {
        if (!Tools.CheckInternetConnection())
            return;

        FacebookManager.Instance.EnsureFriendsPermissionGranted((granted) =>
        {
            if (granted && FacebookManager.Instance.Friends.Count > 0)
            {
                OpenSendGiftFriendsSelectorWindow();
            }
        });
    }

    /// <summary>
    /// Splits friends into those not yet gifted today and those already gifted, sorts each group
    /// with FacebookUser's own ordering, and puts the available ones first. If nobody is available,
    /// a come-back-tomorrow message is shown instead of the window.
    /// </summary>
    private void OpenSendGiftFriendsSelectorWindow()
    {
        var sortedSourceFriends = FacebookManager.Instance.Friends;
        var sortedFriendsAvailable = new List<FacebookUser>(sortedSourceFriends.Count);
        var sortedFriendsUnavailable = new List<FacebookUser>(m_TodayOutcomeGiftReceivers.Count);        
        foreach (var friend in sortedSourceFriends)
        {
            if (m_TodayOutcomeGiftReceivers.Contains(friend.Id))
            {
                sortedFriendsUnavailable.Add(friend);
            }
            else
            {
                sortedFriendsAvailable.Add(friend);
            }
        }
        sortedFriendsAvailable.Sort();
        sortedFriendsUnavailable.Sort();

        var sortedFriends = new List<FacebookUser>(sortedFriendsAvailable.Count + sortedFriendsUnavailable.Count);
        sortedFriends.AddRange(sortedFriendsAvailable);
        sortedFriends.AddRange(sortedFriendsUnavailable);

        var hasAvailableFriends = sortedFriendsAvailable.Count > 0;
        if (hasAvailableFriends)
        {
            UISelectFriendsWindow.ContextData data = new UISelectFriendsWindow.ContextData();
            data.m_WindowCaptionText = LocMan.GetStr("send_gifts_header");
            data.m_WindowMessageText = LocMan.GetStr("send_gifts_body");
            data.m_ActionButtonText = LocMan.GetStr("call_friends_button_call");
            data.m_FacebookUsers = sortedFriends;
            // A new list, so receivers added later today do not alter what this open window
            // considers unavailable.
            data.m_UnavailableFacebookUserIds = new List<string>(m_TodayOutcomeGiftReceivers);
            data.m_Action = (receivers) =>
            {
                SendGiftRequest(receivers);
            };
            WindowsManager.Instance.OpenWindow("UISelectFriendsWindow", data, true, false);
        }
        else
        {
            UiUtility.ShowMessageLocalized("send_gifts_back_tomorrow");
        }
    }

    /// <summary>
    /// Отправляет запрос на отправку подарка всем игрокам, за исключением уже получавшим из них
    /// </summary>
    /// <param name="receivers"></param>
    public void SendGiftRequest(IEnumerable<string> receivers)
    {
        try
        {
            var 
                filteredReceivers = receivers.Where(arg => !m_TodayOutcomeGiftReceivers.Contains(arg)).ToList();
            if (filteredReceivers.Count > 0)
            {
                // формируем заголовок диалогового окна отправки запроса
                var title = LocMan.GetStr("fb_request_ask_title");
                var messageText = LocMan.GetStrFormat("request_recieve_gift_text", string.Empty);
                var data = this.CreateGiftRequestData();

                FacebookManager.Instance.OpenGameRequestDialog(
                    messageText,
                    title,
                    data,
                    filteredReceivers,                    
                    SendGiftRequestCallback);
            }
        }
        catch (Exception exception)
        { 
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Recipients are recorded only when the dialog returned a request id, so a cancelled dialog
    /// uses up nobody's daily slot; Change is raised either way.
    /// </summary>
    private void SendGiftRequestCallback(FacebookRequestDialogResponseResult result)
    {
        if (result != null && !string.IsNullOrEmpty(result.RequestId))
        {
            this.m_TodayOutcomeGiftReceivers.AddRange(result.Recipients);
        }

        if (this.Change != null)
        {
            this.Change();
        }
    }

    #endregion Send gift request


    #region Income gift request

    /// <summary>
    /// The request is removed from the list as soon as the command is queued, and the reward waits
    /// for the server. The request travels in command.Data so the completion handler can recover
    /// the sender. Change is raised even when the id was not found.
    /// </summary>
    public void AcceptIncomeGiftRequest(string requestId)
    {
        var request = this.m_IncomeGiftRequests.FirstOrDefault(arg => arg.FacebookRequestId == requestId);
        if (request != null && CanAcceptGiftFrom(request.FacebookUserId, true))
        {
            m_IncomeGiftRequests.Remove(request);

            var command = new AcceptIncomeRequestCommand(request.FacebookRequestId);
            command.Data = request;
            command.Completed += OnAcceptIncomeGiftRequestCommandCompleted;

            ServerCommandTransport.Instance.EnqueueCommand(command);
        }
        
        if (this.Change != null)
        {
            this.Change();
        } 
    }

    /// <summary>
    /// Checks CanAcceptGiftFrom again, silently, because other acceptances can complete after this
    /// command was queued. The sender is recorded and one gift item is deposited. On failure an
    /// error message is shown, and the request stays out of the list.
    /// </summary>
    private void OnAcceptIncomeGiftRequestCommandCompleted(ServerCommand sender)
    {
        var command = sender as AcceptIncomeRequestCommand;
        if (command.Succeeded)
        {
            IncomeGiftRequest request = command.Data as IncomeGiftRequest;
            if (request != null && CanAcceptGiftFrom(request.FacebookUserId, false))
            {
                // добавляем параметры удачного выполнения бонусного запроса
                m_TodayIncomeGiftSenders.Add(request.FacebookUserId);
                Tools.Deposit(new Pay()
                {
                    m_Items = new[] { 
                                new ItemPrice(DEFAULT_GIFT_ITEM_ID, 1)
                            }
                },
                GameTransactionContextType.gift
                );
            }
        }
        else
        {
            UiUtility.ShowMessage(LocMan.GetStr("accept_gift_error_default"));
        }

        if (this.Change != null)
        {
            this.Change();
        } 
    }

    /// <summary>
    /// Removes the request locally and deletes it on Facebook, so the next refresh will not bring
    /// it back.
    /// </summary>
    public void RejectIncomeGiftRequest(string requestId)
    {
        var request = this.m_IncomeGiftRequests.FirstOrDefault(arg => arg.FacebookRequestId == requestId);
        if (request != null)
        {
            this.m_IncomeGiftRequests.Remove(request);
            FacebookManager.Instance.DeleteGraphObject(request.FacebookRequestId);
        }
        
        if (this.Change != null)
        {
            this.Change();
        } 
    }

    /// <summary>
    /// Builds the gift payload as MiniJSON text, encodes it as UTF-8 and returns it in base64. Only
    /// the type value "gift" tells it apart from the ask payload.
    /// </summary>
    private string CreateGiftRequestData()
    {
        var data = new Dictionary<string, object>(8);
        data["type"] = "gift";
        data["from_uid"] = PlayerProfileManager.Instance.UserId;
        data["from_fb_uid"] = FacebookManager.Instance.Profile.Id;
        data["from_platform_id"] = (int)Tools.GetFacebookRequestPlatform();
        data["item_id"] = DEFAULT_GIFT_ITEM_ID;

        var serializedData = Json.Serialize(data);
        var bytes = Encoding.UTF8.GetBytes(serializedData);
        var base64 = Convert.ToBase64String(bytes);

        return base64; 
    }



    #endregion Income gift request


    #region Send ask request

    /// <summary>
    /// Follows the same path as SendGiftRequest, but the ask selector reads
    /// m_TodayOutcomeAskReceivers.
    /// </summary>
    public void SendAskRequest()
    {
        if (!Tools.CheckInternetConnection())
            return;

        FacebookManager.Instance.EnsureFriendsPermissionGranted((granted) =>
        {
            if (granted && FacebookManager.Instance.Friends.Count > 0)
            {
                OpenSendAskFriendsSelectorWindow();
            }
        });
    }

    /// <summary>
    /// Matches the gift selector except that availability comes from today's ask receivers, and it
    /// uses the ask captions and message.
    /// </summary>
    private void OpenSendAskFriendsSelectorWindow()
    {
        var sortedSourceFriends = FacebookManager.Instance.Friends;
        var sortedFriendsAvailable = new List<FacebookUser>(sortedSourceFriends.Count);
        var sortedFriendsUnavailable = new List<FacebookUser>(m_TodayOutcomeAskReceivers.Count);
        foreach (var friend in sortedSourceFriends)
        {
            if (m_TodayOutcomeAskReceivers.Contains(friend.Id))
            {
                sortedFriendsUnavailable.Add(friend);
            }
            else
            {
                sortedFriendsAvailable.Add(friend);
            }
        }
        sortedFriendsAvailable.Sort();
        sortedFriendsUnavailable.Sort();

        var sortedFriends = new List<FacebookUser>(sortedFriendsAvailable.Count + sortedFriendsUnavailable.Count);
        sortedFriends.AddRange(sortedFriendsAvailable);
        sortedFriends.AddRange(sortedFriendsUnavailable);

        var hasAvailableFriends = sortedFriendsAvailable.Count > 0;

        if (hasAvailableFriends)
        {
            UISelectFriendsWindow.ContextData data = new UISelectFriendsWindow.ContextData();
            data.m_WindowCaptionText = LocMan.GetStr("ask_for_gift_header");
            data.m_WindowMessageText = LocMan.GetStr("ask_for_gift_desc");
            data.m_ActionButtonText = LocMan.GetStr("call_friends_button_call");
            data.m_FacebookUsers = sortedFriends;
            data.m_UnavailableFacebookUserIds = new List<string>(m_TodayOutcomeAskReceivers);
            data.m_Action = (receivers) =>
            {
                SendAskRequest(receivers);
            };
            WindowsManager.Instance.OpenWindow("UISelectFriendsWindow", data, true, false);
        }
        else
        {
            UiUtility.ShowMessageLocalized("ask_for_gift_back_tomorrow");
        }
    }

    /// <summary>
    /// Отправляет запрос на отправку подарка всем игрокам, за исключением уже получавшим из них
    /// </summary>
    /// <param name="receivers"></param>
    public void SendAskRequest(IEnumerable<string> receivers)
    {
        try
        {
            var
                filteredReceivers = receivers.Where(arg => !m_TodayOutcomeAskReceivers.Contains(arg)).ToList();
            if (filteredReceivers.Count > 0)
            {
                // формируем заголовок диалогового окна отправки запроса
                var title = LocMan.GetStr("fb_request_ask_title");
                var messageText = LocMan.GetStrFormat("request_send_me_gift_text", string.Empty);
                var data = this.CreateAskRequestData();

                FacebookManager.Instance.OpenGameRequestDialog(
                    messageText,
                    title,
                    data,
                    filteredReceivers,
                    SendAskRequestCallback);
            }
        }
        catch (Exception exception)
        {
            Debug.LogException(exception);
        }
    }

    /// <summary>
    /// Records the recipients only when a request id came back, so they show as unavailable in the
    /// ask selector for the rest of the day.
    /// </summary>
    private void SendAskRequestCallback(FacebookRequestDialogResponseResult result)
    {
        if (result != null && !string.IsNullOrEmpty(result.RequestId))
        {
            this.m_TodayOutcomeAskReceivers.AddRange(result.Recipients);
        }
    }

    private string CreateAskRequestData()
    {
        var data = new Dictionary<string, object>(8);
        data["type"] = "ask";
        data["from_uid"] = PlayerProfileManager.Instance.UserId;
        data["from_fb_uid"] = FacebookManager.Instance.Profile.Id;
        data["from_platform_id"] = (int)Tools.GetFacebookRequestPlatform();
        data["item_id"] = DEFAULT_GIFT_ITEM_ID;

        var serializedData = Json.Serialize(data);
        var bytes = Encoding.UTF8.GetBytes(serializedData);
        var base64 = Convert.ToBase64String(bytes);

        return base64; 
    }

    #endregion Send ask request

    #region Income ask request

    /// <summary>
    /// Answering a friend's ask means sending them a gift, so CanSendGiftTo gates it. The receiver
    /// is recorded before the server command runs, and no completion handler is attached here.
    /// </summary>
    public void AcceptIncomeAskRequest(string requestId)
    {
        var request = this.m_IncomeAskRequests.FirstOrDefault(arg => arg.FacebookRequestId == requestId);
        if (request != null && CanSendGiftTo(request.FacebookUserId, true))
        {
            this.m_TodayOutcomeGiftReceivers.Add(request.FacebookUserId);
            this.m_IncomeAskRequests.Remove(request);

            var command = new AcceptIncomeRequestCommand(request.FacebookRequestId);
            ServerCommandTransport.Instance.EnqueueCommand(command);
        }
        
        if (this.Change != null)
        {
            this.Change();
        }
    }

    /// <summary>
    /// Removes the ask locally and deletes it on Facebook.
    /// </summary>
    public void RejectIncomeAskRequest(string requestId)
    {
        var request = this.m_IncomeAskRequests.FirstOrDefault(arg => arg.FacebookRequestId == requestId);
        if (request != null)
        {
            this.m_IncomeAskRequests.Remove(request);
            FacebookManager.Instance.DeleteGraphObject(request.FacebookRequestId);
        }
        
        if (this.Change != null)
        {
            this.Change();
        } 
    }

    #endregion Income ask request

    #region Accepted outcome ask request

    /// <summary>
    /// These entries are matched by Id rather than FacebookRequestId. Acceptance is gated by the
    /// same daily receive rules as incoming gifts. The entry is removed before ApplyWishCommand is
    /// queued, and the reward waits for its completion.
    /// </summary>
    public void AcceptOutcomeAskRequest(string requestId)
    {
        var request = this.m_AcceptedOutcomeAskRequests.FirstOrDefault(arg => arg.Id == requestId);
        if (request != null && CanAcceptGiftFrom(request.FacebookUserId, true))
        {
            m_AcceptedOutcomeAskRequests.Remove(request);

            var command = new ApplyWishCommand(request.Id);
            command.Data = request;
            command.Completed += OnApplyWishCommandCompleted;

            ServerCommandTransport.Instance.EnqueueCommand(command);
        }
        
        if (this.Change != null)
        {
            this.Change();
        } 
    }

    /// <summary>
    /// On success, records the sender and deposits one gift item; on failure, shows the default
    /// error and the entry is not restored.
    /// </summary>
    private void OnApplyWishCommandCompleted(ServerCommand sender)
    {
        var command = sender as ApplyWishCommand;
        if (command.Succeeded)
        {
            var request = command.Data as AcceptedOutcomeAskRequest;

            this.m_TodayIncomeGiftSenders.Add(request.FacebookUserId);
            Tools.Deposit(new Pay()
            {
                m_Items = new[] { 
                            new ItemPrice(DEFAULT_GIFT_ITEM_ID, 1)
                        }
            },
            GameTransactionContextType.gift
            );
        }
        else
        {
            UiUtility.ShowMessage(LocMan.GetStr("accept_gift_error_default"));
        }

        if (this.Change != null)
        {
            this.Change();
        } 
    }

    /// <summary>
    /// Removes the entry locally only; unlike the incoming rejections, nothing is deleted on
    /// Facebook.
    /// </summary>
    public void RejectOutcomeAskRequest(string requestId)
    {
        var request = this.m_AcceptedOutcomeAskRequests.FirstOrDefault(arg => arg.Id == requestId);
        if (request != null)
        {
            m_AcceptedOutcomeAskRequests.Remove(request);
        }
        
        if (this.Change != null)
        {
            this.Change();
        } 
    }

    #endregion Accepted outcome ask request
}
