/*
 * Shows the player's picture, name, level and social network icon, plus a Facebook connect button,
 * in a profile header. Initialize stores the profile, hooks the button and refreshes. Start
 * subscribes to FacebookManager's online change event so that any change redraws the header, and
 * OnDestroy removes that handler. Refresh returns early until a profile has been given.
 */
using Assets.Scripts.Common.Managers;
using UnityEngine;

public class UIPlayerProfileHeader : MonoBehaviour
{
	public UILabel m_PlayerNameLabel;
	public UILabel m_PlayerLevelLabel;
    public UIBaseButton m_FacebookButton;
    public UISprite m_SocialIcon;

    public UIAsyncImage m_PlayerImage;

	private IPlayerProfilePublic m_PlayerProfile;
	/// <summary>
	/// Cached in Start so that OnDestroy unsubscribes from the same instance it subscribed to.
	/// </summary>
	private FacebookManager m_FacebookManager;

	void Start()
	{
		m_FacebookManager = FacebookManager.Instance;
		if (m_FacebookManager != null)
		{
			m_FacebookManager.OnlineChangeEvent += FacebookManager_OnlineChangeEvent;
		}
	}

	void OnDestroy()
	{
		if (m_FacebookManager != null)
		{
			m_FacebookManager.OnlineChangeEvent -= FacebookManager_OnlineChangeEvent;
		}
	}

	/// <summary>
	/// The online flag is ignored; the whole header is redrawn from the profile.
	/// </summary>
	void FacebookManager_OnlineChangeEvent(bool online)
	{
		Refresh();
	}

	public void Initialize(IPlayerProfilePublic playerProfile)
	{
		m_PlayerProfile = playerProfile;
        m_FacebookButton.OnButtonClick += OnFacebookButtonclick;
		Refresh();
	}

    public void Refresh()
    {
        if (m_PlayerProfile == null)
        {
            return;
        }

        // The user id goes in the first argument for Facebook profiles and in the second for every
        // other network.
        if (m_PlayerProfile.SocialNetworkType == SocialNetworkType.Facebook)
        {
            m_PlayerImage.DisplayPlayerPicture(m_PlayerProfile.SocialNetworkUserId, null);
        }
        else
        {
            m_PlayerImage.DisplayPlayerPicture(null, m_PlayerProfile.SocialNetworkUserId);
        }

        m_PlayerNameLabel.text = m_PlayerProfile.PlayerName;
        m_PlayerLevelLabel.text = m_PlayerProfile.PlayerLevel.ToString();

        if (m_PlayerProfile.ShowFacebookConnectButton)
        {
            m_FacebookButton.gameObject.SetActive(true);
        }
        else
        {
            m_FacebookButton.gameObject.SetActive(false);
        }

        // Circle profiles use the "amazon_icon" sprite; unlisted network types hide the icon.
        switch (m_PlayerProfile.SocialNetworkType)
        {
            case SocialNetworkType.Facebook:
                m_SocialIcon.gameObject.SetActive(true);
                m_SocialIcon.spriteName = "fb_icon";
                break;
            case SocialNetworkType.GameCenter:
                m_SocialIcon.gameObject.SetActive(true);
                m_SocialIcon.spriteName = "gc_icon";
                break;
            case SocialNetworkType.GooglePlay:
                m_SocialIcon.gameObject.SetActive(true);
                m_SocialIcon.spriteName = "gp_icon";
                break;
            case SocialNetworkType.Circle:
                m_SocialIcon.gameObject.SetActive(true);
                m_SocialIcon.spriteName = "amazon_icon";
                break;
            default:
                m_SocialIcon.gameObject.SetActive(false);
                break;
        }
    }

	void OnFacebookButtonclick(UIBaseControl control)
	{
		// Uses the current FacebookManager.Instance, not the cached field.
		FacebookManager.Instance.LogIn();
	}
}
