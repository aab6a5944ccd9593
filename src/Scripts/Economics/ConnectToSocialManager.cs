/*
 * Tracks whether the player has connected Facebook and runs a timed reward offer for connecting;
 * Twitter flags are only saved and loaded here. Init builds the reward quest when Facebook is
 * available on the platform. OnInstanceStart, on the default location only, shows a shield button
 * on the left HUD and listens for Facebook's online changes, while Tick counts the offer down. A
 * detected connection sets m_FacebookConnected and raises OnConnect; OnFacebookButtonClicked then
 * emits the quest's drop and removes the button, or opens the quest window if the player is not
 * yet connected.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConnectToSocialManager : BaseManager, IStorable, ITickable
{
    #region variables

	/// <summary>
	/// Stays null when Facebook is not available on the current platform.
	/// </summary>
	private Quest m_FacebookQuest;
	private bool m_FacebookConnected;
	private bool m_TwitterConnected;
	private bool m_FacebookRewardReceived;
	private bool m_TwitterRewardReceived;

    /// <summary>
    /// Remaining time to connect Facebook before the reward offer expires
    /// </summary>
	private float m_RemainingTime;

    #endregion variables

    #region public events

	/// <summary>
	/// Raised from Tick with the new remaining time after each decrease.
	/// </summary>
	public event Action<float> OnRemainTimeChange;
	/// <summary>
	/// Can fire on every OnInstanceStart while the player is connected but not yet rewarded, as
	/// well as on the first detected connection.
	/// </summary>
	public event Action OnConnect;

    #endregion public events

    #region public properties

    /// <summary>
    /// Manager instance (convenience accessor)
    /// </summary>
    public static ConnectToSocialManager Instance
	{
		// Returns null when GameManager.Instance is missing.
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<ConnectToSocialManager>() : null; }
	}

    /// <summary>
    /// Remaining time to connect Facebook before the reward offer expires
    /// </summary>
	public float RemainingTime
	{
		get { return m_RemainingTime; }
	}

    #endregion public properties

    #region BaseManager

    /// <summary>
    /// Initialize facebook quest
    /// </summary>
	public override void Init()
	{
		base.Init();

        if (FacebookManager.AVAILABLE_ON_CURRENT_PLATFORM)
        {
            var questItem = new QuestItem()
            {
                m_RewardRealMoney = 20,
                m_CharacterItemId = 381,
                m_Plot = true,
                m_CompleteMessageKey = "item_end_quest408",
                m_itemDescriptionKey = "Connect_To_Facebook_Description",
                m_itemNameKey = "Connect_To_Facebook_Name",
                m_RewardItems = new ItemPrice[0]
            };
            var subquest = new ConnectToTask()
            {
                m_itemNameKey = "item_name408",
                m_itemDescriptionKey = "Connect_To_Facebook_Task",
                m_itemId = 990006
            };
            var questTasks = new QuestTask[]{
            new ConnectToFacebookTask(subquest)
            };
            m_FacebookQuest = new Quest(questItem,questTasks);
        }
	}

    /// <summary>
    /// Update remaining time to get reward
    /// </summary>
    /// <param name="deltaTime">time</param>
	public void Tick(float deltaTime)
	{
        // The countdown runs only while the player is not connected and time remains; once it
        // reaches zero it stays there.
        if (!m_FacebookConnected && m_RemainingTime > 0f)
        {
            // Clamped at zero, so 0.5 remaining with a delta of 1.2 gives 0 and not -0.7.
            m_RemainingTime = Mathf.Max(0f, m_RemainingTime - deltaTime);
            if (OnRemainTimeChange != null)
            {
                OnRemainTimeChange.Invoke(m_RemainingTime);
            }

            // On expiry both flags are set, so the offer closes without a reward and OnConnect is
            // not raised.
            if (m_RemainingTime <= 0f)
            {
                m_FacebookConnected = true;
                m_FacebookRewardReceived = true;  // no reward
                GUIManager.Instance.LeftHud.ShieldPanel.RemoveShield(this);
            }
        }
	}

    #endregion BaseManager

    #region public methods

    /// <summary>
    /// check if player have logined to facebook and show button if not recieved reward
    /// </summary>
    public override void OnInstanceStart()
	{
        base.OnInstanceStart();

        if(GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
        {
            return;
        }

		// The shield is shown while the reward is unclaimed, even when the player is already
		// connected, so the reward can still be collected.
		if(!m_FacebookRewardReceived)
        {
            if(FacebookManager.AVAILABLE_ON_CURRENT_PLATFORM)
            {
                GUIManager.Instance.LeftHud.ShieldPanel.CreateShield(this);
            }

            if (m_FacebookConnected)
    		{
    			if(OnConnect != null)
    			{
    				OnConnect.Invoke();
    			}
            }
    		else if (FacebookManager.Instance.Online) 			
            {
    			m_FacebookConnected = true;
    			if(OnConnect != null)
    			{
    				OnConnect.Invoke();
    			}
    		}
    	}
        // This subscription is made even after the reward has been received.
        FacebookManager.Instance.OnlineChangeEvent += OnFacebookOnlineChanged;
	}

    /// <summary>
    /// Callback handler about Facebook online state chage
    /// </summary>
    /// <param name="online"></param>
	private void OnFacebookOnlineChanged(bool online)
	{
		// Only a change from disconnected to online counts; going offline never clears the
		// connected flag.
		if(!m_FacebookConnected && online)
		{
			m_FacebookConnected = true;
			if(OnConnect != null)
			{
				OnConnect.Invoke();
			}
		}
	}

    /// <summary>
    /// get reward if player connected to facebook and remove this screen
    /// </summary>
	public void OnFacebookButtonClicked()
	{
        if (m_FacebookConnected) 
		{
			if (!m_FacebookRewardReceived)
			{
				// Marked as received before the drop is created, so a second click cannot grant
				// the reward again.
				m_FacebookRewardReceived = true;
                if(m_FacebookQuest != null)
                {
					var drops = m_FacebookQuest.CreateDrop();
					var position = Vector3.zero;
					var connectButton = GUIManager.Instance.LeftHud.ShieldPanel.GetView(this);
					if (connectButton != null)
					{
						// The button's world position becomes a screen point through the interface
						// camera and then a world point through the main camera, so the drop
						// appears where the button is on screen; without a button view it starts
						// from screen point zero.
						position = GUIManager.Instance.m_InterfaceCamera.WorldToScreenPoint(connectButton.m_button.transform.position);
					}
					var screenPosDT = GameManager.Instance.MainCamera.ScreenToWorldPoint(position);
                    DropManager.Instance.EmitDrop(screenPosDT, GameManager.Instance.MainCamera.transform.position, drops, 0);
				}
                GUIManager.Instance.LeftHud.ShieldPanel.RemoveShield(this);
                // Saves right away so the claimed reward is persisted.
                GameManager.Instance.Store();
			}
		}
		else
		{
            // m_FacebookQuest is null on platforms without Facebook.
            WindowsManager.Instance.OpenWindow("UIQuestWindow", m_FacebookQuest, true, false);
		}
	}

    #endregion public method

    #region IStorable

    /// <summary>
    /// Store required data
    /// </summary>
    /// <param name="data">data</param>
	public void Store(Dictionary<string, object> data)
	{
        // Flags are saved as 1 or 0; Restore reads any nonzero value as true.
        var facebookData = new Dictionary<string, object>
        {
            {"connected", (m_FacebookConnected?1:0)},
            {"getreward", (m_FacebookRewardReceived?1:0)}
        };

        var twitterData = new Dictionary<string, object> {
            {"connected", (m_TwitterConnected?1:0)},
            {"getreward", (m_TwitterRewardReceived?1:0)}
		};

		var rootData = new Dictionary<string, object> {
			{"Facebook", facebookData},
			{"Twitter",  twitterData},
			{"RemainingTime", m_RemainingTime}
		};

		data["SocialQuests"] = rootData;
	}

    /// <summary>
    /// Restore required data
    /// </summary>
    /// <param name="data">data</param>
    /// <returns></returns>
	public bool Restore(Dictionary<string, object> data)
	{
		var rootData = data.GetData("SocialQuests");
		var facebookData = rootData.GetData("Facebook");
		var twitterData = rootData.GetData("Twitter");
		m_FacebookConnected = facebookData.GetInt("connected", 0) != 0; 
		m_FacebookRewardReceived = facebookData.GetInt("getreward", 0) != 0;
		m_TwitterConnected = twitterData.GetInt("connected", 0) != 0; 
		m_TwitterRewardReceived = twitterData.GetInt("getreward", 0) != 0;
		// 172800f is given as the fallback for the remaining time.
		m_RemainingTime = rootData.GetFloat("RemainingTime", 172800f);
		// Always reports success.
		return true;
	}

    #endregion IStorable
}
