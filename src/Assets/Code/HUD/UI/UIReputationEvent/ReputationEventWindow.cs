/*
 * Shows the reputation event leaderboard for the city passed to OnOpened. It has current-week,
 * past-week and friends tabs, a header with the local player's own place and score, and a refresh
 * button gated by the data's expiration time. Data comes from ReputationEventManager as a
 * ReputationEventCityData: RefreshWeekObject picks the list for the active tab, FillEventData
 * creates one UIReputationEventWindowSlot per entry, and the move-content component decides which
 * slots are visible. Each slot's RefreshSlot event passes ReputationEventItem rows between a pool
 * and the visible slots, so rows are reused rather than created for every entry. Refresh
 * re-fetches the data and rebuilds; it runs on the button, on a data update for this city, or when
 * the event timer reaches zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using Facebook.MiniJSON;
using Drameren;

public class ReputationEventWindow : UIBaseWindow
{
  [SerializeField]
  private UIGrid m_CurrentWeekReputationItemsGrid;
  [SerializeField]
  private UIDraggablePanel m_CurrentWeekDraggablePanel;
  [SerializeField]
  private UIBaseButton m_RefreshButton;
  [SerializeField]
  private UIBaseButton m_CloseButton;
  [SerializeField]
  private UIBaseButton m_ScrollUpButton;
  [SerializeField]
  private UIBaseButton m_ScrollDownButton;
  [SerializeField]
  private UIBaseButton m_LoginButton;
  [SerializeField]
  private UISprite m_LoginSprite;
  [SerializeField]
  private BoxCollider m_CurrentWeekScrollCollider;
  [SerializeField]
  private UILabel m_PlayerNameLabel;
  [SerializeField]
  private UILabel m_WindowLabel;
  [SerializeField]
  private UILabel m_PlayerScore;
  [SerializeField]
  private UILabel m_PlayerPlace;
  [SerializeField]
  private UILabel m_TimeLeft;
  [SerializeField]
  private UILabel m_DonHaveSharedID;
  [SerializeField]
  private UILabel m_CheaterLabel;

  [SerializeField]
  private GameObject m_PrefabItem;

  [SerializeField]
  private GameObject m_PlayerCrownObject;
  [SerializeField]
  private GameObject m_PlayerScoreObject;
  [SerializeField]
  private GameObject m_PlayerNotInTopObject;
  [SerializeField]
  private GameObject m_PlayerInfoObject;

  [SerializeField]
  private UICheckbox m_CurrentWeekCheckBox;
  [SerializeField]
  private UICheckbox m_PastWeekCheckBox;
  [SerializeField]
  private UICheckbox m_FriendsCheckBox;
  [SerializeField]
  private UICheckbox m_RefreshCheckBox;
  [SerializeField]
  private UIAsyncImage m_FBUserImage;

  private WindowState m_WindowState = WindowState.CurrentWeek;

  [SerializeField]
  private UnityEngine.GameObject m_RefreshTimeObject;
  [SerializeField]
  private UILabel m_RefreshTimeLabel;
  [SerializeField]
  private UILabel m_RefreshLabel;
  
  [SerializeField]
  private UnityEngine.GameObject m_TimerObject;
  [SerializeField]
  private UnityEngine.GameObject m_PlayerObject;
  [SerializeField]
  private UnityEngine.Vector3 m_PlayerBasePos;
  [SerializeField]
  private UnityEngine.Vector3 m_PlayerFriendPos;
  [SerializeField]
  private UnityEngine.GameObject m_ScoreObject;

  [SerializeField]
  private UILabel m_PlayerInfoLabel;
  [SerializeField]
  private UIReputationEventWindowMoveContent m_UIReputationEventWindowMoveContent;
  [SerializeField]
  private Transform m_PoolTransgorm;

  /// <summary>
  /// The list shown by the active tab; each row reads the entry at its m_DataItemPosition, so this
  /// must be set before slots are created.
  /// </summary>
  private List<ReputationEventPlayerData> m_CurrentReputationList;
  private CityLogic m_City;
  private ReputationEventCityData m_CityReputationData;
  
  /// <summary>
  /// Items waiting for reuse, inactive and parented under m_PoolTransgorm; RefreshSlot moves items
  /// here from m_ReputationEventItemPoolActive and PullReputationEventItem moves them back.
  /// </summary>
  private List<ReputationEventItem> m_ReputationEventItemPool = new List<ReputationEventItem>();
  private List<ReputationEventItem> m_ReputationEventItemPoolActive = new List<ReputationEventItem>();
  private List<ReputationEventItem> m_EventItems = new List<ReputationEventItem>();

  private enum WindowRefreshState
  {
    CanRefresh,
    CantRefresh,
    DontHaveData,
    None
  }

  /// <summary>
  /// Starts as None, which no computed state equals, so the first UpdateRefreshButton call always
  /// applies the widget states.
  /// </summary>
  private WindowRefreshState m_WindowRefreshState = WindowRefreshState.None;

  private enum WindowState
  {
    CurrentWeek,
    PastWeek,
    Friends
  }

  private void UpdateRefreshButton()
  {
    // Without city data the state stays DontHaveData, which the switch below displays the same way
    // as CanRefresh.
    var new_refresh_state = WindowRefreshState.DontHaveData;
    
    if (m_CityReputationData != null)
    {
      long current_time = Drameren.Tools.GetUnixTimeInSeconds(System.DateTime.UtcNow);
      
      // Seconds until the data expires, clamped at 0; e.g. expiration 1000 and now 940 give 60, so
      // refreshing is blocked and the label counts down from 60 seconds.
      float time_left = Mathf.Max(m_CityReputationData.m_ExpirationTime - current_time, 0);
      
      if (time_left == 0)
      {
        new_refresh_state = WindowRefreshState.CanRefresh;
      }
      else
      {
        new_refresh_state = WindowRefreshState.CantRefresh;
        m_RefreshTimeLabel.text = Drameren.Tools.GetHHMMSStime(time_left);
      }
    }
    
    // Widgets are toggled only when the state changes, while the countdown label above is
    // rewritten on every call, which Update makes each frame.
    if (m_WindowRefreshState != new_refresh_state)
    {
      m_WindowRefreshState = new_refresh_state;
      
      switch (m_WindowRefreshState)
      {
        case WindowRefreshState.CanRefresh:
          // This checkbox is also the gate that OnRefreshButtonClick reads before refreshing.
          m_RefreshCheckBox.isChecked = true;
          m_RefreshLabel.gameObject.SetActive(true);
          m_RefreshTimeObject.SetActive(false);
          break;
          
          case WindowRefreshState.CantRefresh:
          m_RefreshCheckBox.isChecked = false;
          m_RefreshLabel.gameObject.SetActive(false);
          m_RefreshTimeObject.SetActive(true);
          break;
        
        default:
          m_RefreshCheckBox.isChecked = true;
          m_RefreshTimeObject.SetActive(false);
          m_RefreshLabel.gameObject.SetActive(true);
          break;
      }
    }
  }

  protected override void OnOpened(object context)
  {
    // The context must be the CityLogic whose event is shown; anything else closes the window at
    // once.
    m_City = context as CityLogic;
    
    if (m_City == null)
    {
      Close();
      return;
    }
    
    // The branches are checked in order. A player already in the event sees their info, a player
    // with neither a shared nor a Facebook ID sees the login prompt, and only after that are the
    // time-cheating ban and the general ban checked, each with its own message.
    if (ReputationEventManager.Instance.m_PlayerInvolvedInEvent())
    {
      m_PlayerInfoObject.SetActive(true);
      m_LoginButton.gameObject.SetActive(false);
      m_DonHaveSharedID.gameObject.SetActive(false);
      m_CheaterLabel.gameObject.SetActive(false);
    }
    else if (!PlayerProfileManager.Instance.IsSharedOrFacebookUserIdDefined())
    {
      m_PlayerInfoObject.SetActive(false);
      
      bool dontHaveSharedIDState = false;
      bool loginButtonState = false;
      bool cheaterLabelState = false;
      
      dontHaveSharedIDState = true;
      loginButtonState =  true;
      
      string cheaterLabelText = string.Empty;
      string dontHaveSharedIDText = LocMan.GetStr("reputation_event_window_label_7");
      string loginString = "fb_button";
      
      m_DonHaveSharedID.gameObject.SetActive(dontHaveSharedIDState);
      m_LoginButton.gameObject.SetActive(loginButtonState);
      m_CheaterLabel.gameObject.SetActive(cheaterLabelState);
      
      m_CheaterLabel.text = cheaterLabelText;
      m_DonHaveSharedID.text = dontHaveSharedIDText;
      m_LoginSprite.spriteName = loginString;
    }
    else if (PlayerProfileManager.Instance.IsBannedForTimeCheating())
    {
      m_PlayerInfoObject.SetActive(false);
      m_DonHaveSharedID.gameObject.SetActive(false);
      m_LoginButton.gameObject.SetActive(false);
      
      m_CheaterLabel.gameObject.SetActive(true);
      m_CheaterLabel.text = LocMan.GetStr("reputation_event_window_label_8");      
    }
    else if (PlayerProfileManager.Instance.BanInfo.IsBanned())
    {
      m_PlayerInfoObject.SetActive(false);
      m_DonHaveSharedID.gameObject.SetActive(false);
      m_LoginButton.gameObject.SetActive(false);
      
      m_CheaterLabel.gameObject.SetActive(true);
      m_CheaterLabel.text = LocMan.GetStr("reputation_event_window_label_8_2");      
    }
    else
    {
      m_LoginButton.gameObject.SetActive(false);
      m_DonHaveSharedID.gameObject.SetActive(false);
      m_PlayerInfoObject.SetActive(false);
      m_CheaterLabel.gameObject.SetActive(false);
    }
    
    m_WindowLabel.text = LocMan.GetStrFormat("reputation_event_window_label_1", LocMan.GetStr(m_City.ItemData.m_itemNameKey));
    m_PlayerCrownObject.SetActive(false);
    m_PlayerScoreObject.SetActive(false);
    m_PlayerNameLabel.text = PlayerProfileManager.Instance.UserName;
    PlayerPictureExtension.DisplayPlayerPicture(m_FBUserImage, PlayerProfileManager.Instance.UserFacebookId, PlayerProfileManager.Instance.SharedUserId);
    
    // These two handlers are removed again in OnClosed.
    ReputationEventManager.Instance.OnRemainingEventTimeChange += HandleOnRemainingEventTimeChange;
    ReputationEventManager.Instance.OnEventDataUpdatedChange += HandleOnEventDataUpdatedChange;

    // Clears any rows left under the grid before the slot list is built.
    Drameren.Tools.DestroyAllChildren(m_CurrentWeekReputationItemsGrid.transform);
    
    m_CityReputationData = ReputationEventManager.Instance.GetPlayerDataByCityID(m_City.ItemData.m_itemId);
    
    UpdateRefreshButton();
    

    m_CloseButton.OnButtonClick += OnCloseClick;
    m_RefreshButton.OnButtonClick += OnRefreshButtonClick;
    m_ScrollUpButton.OnButtonClick += OnScrollUp;
    m_ScrollDownButton.OnButtonClick += OnScrollDown;
    m_LoginButton.OnButtonClick += OnLoginButtonClick;
    m_CurrentWeekCheckBox.OnCheckboxClick += OnCurrenWeekCheckboxClick;
    m_PastWeekCheckBox.OnCheckboxClick += OnPastWeekCheckboxClick;
    m_FriendsCheckBox.OnCheckboxClick += OnFriendsCheckboxClick;
    
    // Rows are built by RefreshWeekObject after the current frame ends, not inside OnOpened.
    StartCoroutine(CreateEventItems());
  }
  
  IEnumerator CreateEventItems()
  {
    yield return new WaitForEndOfFrame();
    RefreshWeekObject();
  }

  private void CreateSlot(int index)
  {
    var slot = new UIReputationEventWindowSlot();
    // The window handles the slot's RefreshSlot event, so the item pool stays owned by the window.
    slot.RefreshSlot += RefreshSlot;
    slot.SetIndex(index);
    m_UIReputationEventWindowMoveContent.InstantAddComponent(slot);
  }

  private void RefreshSlot(UIReputationEventWindowSlot slot)
  {
    // Any item the slot holds goes back to the pool first; the Contains check keeps an item that
    // is already pooled from being added a second time.
    if (slot.m_ReputationEventItem != null)
    {
      if (!m_ReputationEventItemPool.Contains(slot.m_ReputationEventItem))
      {
        slot.m_ReputationEventItem.gameObject.SetActive(false);
        slot.m_ReputationEventItem.transform.SetParent(m_PoolTransgorm);
        m_ReputationEventItemPoolActive.Remove(slot.m_ReputationEventItem);
        m_ReputationEventItemPool.Add(slot.m_ReputationEventItem);
      }
      slot.m_ReputationEventItem = null;
    }
    
    // A visible slot gets a pooled or new item whose data position is the slot's global index, so
    // slot 0 shows the first entry of the current list.
    if (slot.Visible)
    {
      slot.SetContent(PullReputationEventItem());
      slot.m_ReputationEventItem.m_DataItemPosition = slot.m_GlobalIndex;
      InitReputationItem(slot.m_ReputationEventItem);
    }
  }

  private ReputationEventItem PullReputationEventItem()
  {
    // Reuses the first pooled item when one exists and instantiates from m_PrefabItem only when
    // the pool is empty; either way the item is activated and tracked as active.
    ReputationEventItem item = null;
    if (m_ReputationEventItemPool.Count > 0)
    {
      item = m_ReputationEventItemPool[0];
      m_ReputationEventItemPool.RemoveAt(0);
    }
    else
    {
      item = CreateReputationEventItem();
    }
    item.gameObject.SetActive(true);
    m_ReputationEventItemPoolActive.Add(item);
    return item;
  }

  private ReputationEventItem CreateReputationEventItem()
  {
    // New items start under the pool transform and need a ReputationEventItem component on the
    // prefab, since GetComponent returns null otherwise.
    var newItem = Drameren.Tools.Instantiate(m_PrefabItem, m_PoolTransgorm.gameObject).GetComponent<ReputationEventItem>();
    return newItem;
  }

  void OnLoginButtonClick(UIBaseControl c)
  {
    FacebookManager.Instance.LogIn();
  }
  
  void OnFriendsCheckboxClick(UICheckbox arg1, bool state)
  {
    // Only checking a box switches tabs; an unchecked callback is ignored, and RefreshWeekObject
    // itself sets all three boxes so that one stays checked.
    if (state == true)
    {
      m_WindowState = WindowState.Friends;
      RefreshWeekObject();
    }
  }

  void OnPastWeekCheckboxClick(UICheckbox arg1, bool state)
  {
    if (state == true)
    {
      m_WindowState = WindowState.PastWeek;
      RefreshWeekObject();
    }
  }

  void OnCurrenWeekCheckboxClick(UICheckbox arg1, bool state)
  {
    if (state == true)
    {
      m_WindowState = WindowState.CurrentWeek;
      RefreshWeekObject();
    }
  }

  private void OnRefreshButtonClick(UIBaseControl c)
  {
    // Both a connection and the checkbox state set by UpdateRefreshButton are required, so the
    // button does nothing while the countdown runs.
    if (Drameren.Tools.CheckInternetConnection() && m_RefreshCheckBox.isChecked == true)
    {
      Refresh();
    }
  }

  private void OnCloseClick(UIBaseControl obj)
  {
    Close();
  }

  protected override void OnClosed()
  {
    ReputationEventManager.Instance.OnRemainingEventTimeChange -= HandleOnRemainingEventTimeChange;
    ReputationEventManager.Instance.OnEventDataUpdatedChange -= HandleOnEventDataUpdatedChange;
    base.OnClosed();
  }

  void HandleOnEventDataUpdatedChange(int City_ID)
  {
    if (m_City != null)
    {
      // Updates for other cities are ignored.
      if (City_ID == m_City.ItemData.m_itemId)
        Refresh();
    }
  }

  void Update()
  {
    UpdateRefreshButton();
  }
  
  void HandleOnRemainingEventTimeChange (float time)
  {
    m_TimeLeft.text = Drameren.Tools.GetTimeFormat2(TimeSpan.FromSeconds(time));
    
    // When the remaining time reaches zero or less, the window re-fetches the data and rebuilds
    // the lists.
    if (time <= 0f)
    {
      Refresh();
    }
  }
  
  private void InitReputationItem(ReputationEventItem eventItem)
  {
    if (eventItem == null)
      return;
    // Without city data the row is hidden rather than filled.
    if (m_CityReputationData == null)
    {
      eventItem.gameObject.SetActive(false);
      return;
    }

    ReputationEventRevardData reward = null;
    ReputationEventPlayerData info = null;
    bool show_diff = true;
    switch (m_WindowState)
    {

      case WindowState.CurrentWeek:
        // The data position is zero-based and places are one-based: position 0 gives place 1, the
        // gold row, and the reward for place 1.
        info = m_CurrentReputationList.ElementAtOrDefault(eventItem.m_DataItemPosition);
        reward = m_CityReputationData.GetRewardByPlace(eventItem.m_DataItemPosition + 1);
        break;
      
      // Friends rows get no reward and keep the rank-change indicator.
      case WindowState.Friends:
        info = m_CurrentReputationList.ElementAtOrDefault(eventItem.m_DataItemPosition);
        break;
      
      // Past-week rows use the old reward table and hide the rank-change indicator.
      case WindowState.PastWeek:
        info = m_CurrentReputationList.ElementAtOrDefault(eventItem.m_DataItemPosition);
        reward = m_CityReputationData.GetOldRewardByPlace(eventItem.m_DataItemPosition + 1);
        show_diff = false;
        break;
    }

    // ElementAtOrDefault returns null past the end of the list, which hides the row instead of
    // throwing.
    if (info == null)
    {
      eventItem.gameObject.SetActive(false);
    }
    else
    {
      eventItem.Init(info, m_City.ItemData.m_itemId, eventItem.m_DataItemPosition + 1, show_diff);
      // AddReward runs after Init so the reward button reflects this row's reward rather than the
      // item's previous one.
      eventItem.AddReward(reward);
      eventItem.gameObject.SetActive(true);
    }
  }

  private void FillEventData()
  {
    // Drops all existing slots, creates one per entry in the current list, then returns to the top
    // and recomputes visibility; e.g. 25 entries give 25 slots, of which indices 0 to 9 are
    // visible at the top.
    m_UIReputationEventWindowMoveContent.PushAllSlots();
    for (int i = 0; i < m_CurrentReputationList.Count; i++)
    {
      CreateSlot(i);
    }
    m_UIReputationEventWindowMoveContent.ResetPosition();
  }
  
  private void RefreshWeekObject()
  {
    // Each tab takes its list from the city data, or hides the rows when there is none, then
    // updates the player header and checks only its own checkbox.
    switch (m_WindowState)
    {
      case WindowState.CurrentWeek:
        
        if (m_CityReputationData != null)
        {         
          m_CurrentReputationList = m_CityReputationData.m_TopDataList;
          FillEventData();
        }
        else
        {
          HideEventData();
        }

        UpdatePlayerInfoTopList();
        
        m_CurrentWeekCheckBox.isChecked = true;
        m_PastWeekCheckBox.isChecked = false;
        m_FriendsCheckBox.isChecked = false;
        break;
      
      case WindowState.Friends:
        
        if (m_CityReputationData != null)
        {         
          m_CurrentReputationList = m_CityReputationData.m_TopFriendsList;
          FillEventData();
        }
        else
        {
          HideEventData();
        }
        
        UpdatePlayerInfoFriendList();
        
        m_CurrentWeekCheckBox.isChecked = false;
        m_PastWeekCheckBox.isChecked = false;
        m_FriendsCheckBox.isChecked = true;
        break;
      
      case WindowState.PastWeek:
        
        if (m_CityReputationData != null)
        {         
          m_CurrentReputationList = m_CityReputationData.m_TopDataListPastWeek;
          FillEventData();
        }
        else
        {
          HideEventData();
        }
        
        UpdatePlayerInfoPastList();
        
        m_CurrentWeekCheckBox.isChecked = false;
        m_PastWeekCheckBox.isChecked = true;
        m_FriendsCheckBox.isChecked = false;
        break;
    }
    
    m_CurrentWeekReputationItemsGrid.Reposition();
  }
  
  private void HideEventData()
  {
    foreach (var item in m_EventItems)
    {
      item.gameObject.SetActive(false);
    }
  }

  public void Refresh()
  {
    // Refresh reads m_City, so it relies on OnOpened having stored a city.
    m_CityReputationData = ReputationEventManager.Instance.GetPlayerDataByCityID(m_City.ItemData.m_itemId);
    UpdateRefreshButton();
    RefreshWeekObject();
  }
  
  void UpdatePlayerInfoFriendList()
  {
    m_PlayerInfoLabel.text = LocMan.GetStr("reputation_event_window_label_friends");
    
    m_PlayerObject.transform.localPosition = m_PlayerFriendPos;
    m_TimerObject.SetActive(false);

    // The player's place is their one-based index in the friends list, and the last matching entry
    // wins; e.g. a match at index 4 shows place 5. Places 1 to 100 show the score block, with a
    // crown for place 1; anything else shows the not-in-top block.
    long current_player_score = 0;
    
    if (m_CityReputationData != null)
    {
      string user_id = PlayerProfileManager.Instance.UserId;

      long current_player_place = 0;
      
      for (int i = 0; i < m_CityReputationData.m_TopFriendsList.Count; i++)
      {
        if (m_CityReputationData.m_TopFriendsList[i].m_UserID == user_id)
        {
          current_player_place = i + 1;
          current_player_score = m_CityReputationData.m_TopFriendsList[i].m_Score;
        }
      }

      if (current_player_place > 0 && current_player_place < 101)
      {
        m_PlayerPlace.text = current_player_place.ToString();
        m_PlayerScoreObject.SetActive(true);
        m_PlayerNotInTopObject.SetActive(false);
        m_PlayerCrownObject.SetActive(current_player_place == 1);
      }
      else
      {
        OffPlayerInfo();
      }

      // A zero score hides the score object, which also happens when the player is not in the
      // list.
      m_ScoreObject.SetActive(current_player_score != 0);
    }
    else
    {
      OffPlayerInfo();
    }

    m_PlayerScore.text = Drameren.Tools.NumberToShortSymbolString(current_player_score);
  }

  void UpdatePlayerInfoPastList()
  {
    m_PlayerInfoLabel.text = LocMan.GetStr("reputation_event_window_label_past");
    
    // The past-week header reuses the friends position and also hides the timer.
    m_PlayerObject.transform.localPosition = m_PlayerFriendPos;
    m_TimerObject.SetActive(false);
    
    long current_player_score = 0;
    
    if (m_CityReputationData != null)
    {
      string user_id = PlayerProfileManager.Instance.UserId;
      
      long current_player_place = 0;
      
      for (int i = 0; i < m_CityReputationData.m_TopDataListPastWeek.Count; i++)
      {
        if (m_CityReputationData.m_TopDataListPastWeek[i].m_UserID == user_id)
        {
          current_player_place = i + 1;
          current_player_score = m_CityReputationData.m_TopDataListPastWeek[i].m_Score;
        }
      }
      
      if (current_player_place > 0 && current_player_place < 101)
      {
        m_PlayerPlace.text = current_player_place.ToString();
        m_PlayerScoreObject.SetActive(true);
        m_PlayerNotInTopObject.SetActive(false);
        m_PlayerCrownObject.SetActive(current_player_place == 1);
      }
      else
      {
        OffPlayerInfo();
      }
      
      m_ScoreObject.SetActive(current_player_score != 0);
    }
    else
    {
      OffPlayerInfo();
    }
    
    m_PlayerScore.text = Drameren.Tools.NumberToShortSymbolString(current_player_score);
  }

  void UpdatePlayerInfoTopList()
  {
    m_ScoreObject.SetActive(true);
    m_PlayerInfoLabel.text = LocMan.GetStr("reputation_event_window_label_3");
    
    m_PlayerObject.transform.localPosition = m_PlayerBasePos;
    m_TimerObject.SetActive(true);
    
    // Unlike the other tabs, the score comes from the manager's current reputation for the city,
    // so it is shown even when the player is outside the top list.
    long current_player_score = ReputationEventManager.Instance.GetReputationByCityID(m_City.ItemData.m_itemId);
    m_PlayerScore.text = Drameren.Tools.NumberToShortSymbolString(current_player_score);
    
    if (m_CityReputationData != null)
    {
      string user_id = PlayerProfileManager.Instance.UserId;
      int current_player_place = 0;

      for (int i = 0; i < m_CityReputationData.m_TopDataList.Count; i++)
      {
        if (m_CityReputationData.m_TopDataList[i].m_UserID == user_id)
          current_player_place = i + 1;
      }

      if (current_player_place > 0 && current_player_place < 101)
      {
        m_PlayerPlace.text = current_player_place.ToString();
        m_PlayerScoreObject.SetActive(true);
        m_PlayerNotInTopObject.SetActive(false);
        m_PlayerCrownObject.SetActive(current_player_place == 1);
      }
      else
      {
        OffPlayerInfo();
      }
    }
    else
    {
      OffPlayerInfo();
    }
  }
  
  /// <summary>
  /// Shows the not-in-top block in place of the place, score block and crown.
  /// </summary>
  void OffPlayerInfo()
  {
    m_PlayerScoreObject.SetActive(false);
    m_PlayerNotInTopObject.SetActive(true);
    m_PlayerCrownObject.SetActive(false);
  }

  void OnScrollUp(UIBaseControl bControl)
  {
    // Positive amounts scroll up and negative ones scroll down, by the same step of 1.5.
    m_UIReputationEventWindowMoveContent.Scroll(1.5f);
  }

  void OnScrollDown(UIBaseControl bControl)
  {
    m_UIReputationEventWindowMoveContent.Scroll(-1.5f);
  }
} 
