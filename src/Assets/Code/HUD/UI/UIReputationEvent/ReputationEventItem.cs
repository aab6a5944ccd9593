/*
 * Displays one row of the reputation event leaderboard. Init fills the nickname, abbreviated
 * score, place, rank-change indicator and picture from a ReputationEventPlayerData. AddReward
 * separately attaches or clears a ReputationEventRevardData and shifts m_RevardItem to match. The
 * click handlers wired in Start open either the reward info window, with this row's place written
 * into the reward, or a remote player profile built from the stored player data. Init reads
 * m_RewardData only to show or hide the reward button, so the window calls AddReward right after
 * it to bring the button in line with the new row.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Facebook.MiniJSON;
using Drameren;

public class ReputationEventItem : MonoBehaviour
{

  /// <summary>
  /// Zero-based index into the window's current list, set from the slot's global index before Init;
  /// the place shown on the row is this value plus one.
  /// </summary>
  public int m_DataItemPosition;

[SerializeField]
  private UITexture m_ImageTexture;
  [SerializeField]
  private GameObject m_Equal;
  [SerializeField]
  private GameObject m_GreenArrow;
  [SerializeField]
  private GameObject m_RedArrow;
  [SerializeField]
  private GameObject m_Crown;
  [SerializeField]
  private UILabel m_NameTextLabel;
  [SerializeField]
  private UILabel m_PlaceTextLabel;
  [SerializeField]
  private UILabel m_ShiftTextLabel;
  [SerializeField]
  private UILabel m_PointsTextLabel;
  [SerializeField]
  private UISprite m_Background;
  [SerializeField]
  private UIAsyncImage m_FBUserImage;
  [SerializeField]
  private UIBaseButton m_InfoButton;
  [SerializeField]
  private UIBaseButton m_RewardButton;
  [SerializeField]
  private UICustomDragPanelContents m_DragPanelContent;
  [SerializeField]
  private Transform m_RevardItem;

  /// <summary>
  /// Kept from Init so the info button can build a profile and the reward button can stamp the
  /// place.
  /// </summary>
  private ReputationEventPlayerData m_PlayerData;
  private ReputationEventRevardData m_RewardData;
  private int m_Place;

  public UICustomDragPanelContents DragPanelContent {
    get{
      return m_DragPanelContent;
    }
    set{
      m_DragPanelContent = value;
    }
  }
  
  void Start()
  {
    m_InfoButton.OnButtonClick += OnInfoButtonClick;
    m_RewardButton.OnButtonClick += OnRewardButtonClick;   
  }

  private void OnRewardButtonClick(UIBaseControl obj)
  {
    // A row without a reward has its reward button hidden, and this guard also stops a click from
    // opening the window with null data.
    if (m_RewardData == null)
      return;
    
    // The place is written into the reward object itself, so the info window reads the place of
    // the row last clicked.
    m_RewardData.m_Place = m_Place;
    WindowsManager.Instance.OpenWindow("UIReputationRevardInfoWindow", m_RewardData);
  }

  void OnInfoButtonClick(UIBaseControl obj)
  {
    string SocialUserID;
    SocialNetworkType SocialNetworkType;
    
    // A Facebook ID takes precedence over the shared ID, which is opened as a Google Play profile;
    // with neither, the profile gets an empty ID and no network.
    if (!String.IsNullOrEmpty(m_PlayerData.m_FacebookUserID))
    {
      SocialUserID = m_PlayerData.m_FacebookUserID;
      SocialNetworkType = SocialNetworkType.Facebook;
    }
    else if (!String.IsNullOrEmpty(m_PlayerData.m_SharedUserID))
    {
      SocialUserID = m_PlayerData.m_SharedUserID;
      SocialNetworkType = SocialNetworkType.GooglePlay;
    }
    else
    {
      SocialUserID = string.Empty;
      SocialNetworkType = SocialNetworkType.None;
    }

    RemotePlayerProfile data = new RemotePlayerProfile(m_PlayerData.m_Nickname, SocialUserID, SocialNetworkType);
    data.SyncWithMiniProfile(m_PlayerData.m_UserID);
    WindowsManager.Instance.OpenWindow("UIPlayerProfileWindow", data, true);
  }

  public void AddReward(ReputationEventRevardData rewardData)
  {
    m_RewardData = rewardData;

    m_RewardButton.gameObject.SetActive(m_RewardData != null);
    
    if (m_RewardData != null)
      m_RevardItem.localPosition = new Vector3(200, m_RevardItem.localPosition.y, m_RevardItem.localPosition.z);
    else
      m_RevardItem.localPosition = new Vector3(300, m_RevardItem.localPosition.y, m_RevardItem.localPosition.z);
  }

  public void Init(ReputationEventPlayerData player_data,
                    int city_id,
                    int place,
                    bool show_diff = true)
  {
    m_PlayerData = player_data;
    m_NameTextLabel.text = player_data.m_Nickname;
    m_PointsTextLabel.text = Drameren.Tools.NumberToShortSymbolString(player_data.m_Score);
    m_RewardButton.gameObject.SetActive(m_RewardData != null);
    m_Place = place;
    
    if (show_diff)
    {
      m_ShiftTextLabel.gameObject.SetActive(true);
      
      m_ShiftTextLabel.text = player_data.m_Diff.ToString();

      // A diff of 0 shows only the equal sign; a positive diff such as 3 becomes "+3" with the
      // green arrow, while a negative one such as -2 already prints as "-2" beside the red arrow.
      if (player_data.m_Diff == 0)
      {
        m_GreenArrow.SetActive(false);
        m_RedArrow.SetActive(false);
        m_Equal.SetActive(true);
        m_ShiftTextLabel.gameObject.SetActive(false);
      }

      else if (player_data.m_Diff > 0)
      {
        m_ShiftTextLabel.text = "+" + m_ShiftTextLabel.text;

        m_GreenArrow.SetActive(true);
        m_RedArrow.SetActive(false);
        m_Equal.SetActive(false);
        m_ShiftTextLabel.gameObject.SetActive(true);
      }
      else
      {
        m_GreenArrow.SetActive(false);
        m_RedArrow.SetActive(true);
        m_Equal.SetActive(false);
        m_ShiftTextLabel.gameObject.SetActive(true);
      }
    }
    else
    {
      m_ShiftTextLabel.gameObject.SetActive(false);
      m_GreenArrow.SetActive(false);
      m_RedArrow.SetActive(false);
      m_Equal.SetActive(false);
    }
    
    m_PlaceTextLabel.text = place.ToString();

    // Only first place gets the crown and the gold plate; every other place uses the bronze plate.
    if (place == 1)
    {
      m_Crown.SetActive(true);
      m_Background.spriteName = "gold_plate";
    }
    else
    {
      m_Crown.SetActive(false);
      m_Background.spriteName = "bronze_plate" ;
    }

    PlayerPictureExtension.DisplayPlayerPicture(m_FBUserImage, player_data.m_FacebookUserID, player_data.m_SharedUserID);
  }
}
