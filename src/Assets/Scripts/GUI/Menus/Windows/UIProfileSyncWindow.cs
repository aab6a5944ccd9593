/*
 * Shows local and server profile summaries side by side and lets the player choose one. The local
 * summary is built from PlayerProfileManager's current values, and the server one comes from
 * ContextData. Each button closes the window, then passes the choice to PlayerProfileSyncManager.
 */
using UnityEngine;
using Assets.Scripts.Common.Managers;

public class UIProfileSyncWindow : UIBaseWindow
{
    public UIPlayerProfileMeta m_LocalProfileView;
    public UIPlayerProfileMeta m_ServerProfileView;
    public UIBaseButton m_SelectLocalButton;
    public UIBaseButton m_SelectServerButton;

    private PlayerProfileMetadata m_LocalProfile;
    private PlayerProfileMetadata m_ServerProfile;

    protected override void OnOpened(object contextObject)
    {
        base.OnOpened(contextObject);
        // The context must be a ContextData; any other object leaves contextData null.
        var contextData = contextObject as ContextData;
        m_ServerProfile = contextData.m_ServerProfile;
        var profileManager = PlayerProfileManager.Instance;
        m_LocalProfile = new PlayerProfileMetadata();
        m_LocalProfile.UserId = profileManager.UserId;
        m_LocalProfile.Experience = profileManager.Experience;
        m_LocalProfile.Silver = profileManager.MoneyGame;
        m_LocalProfile.Gold = profileManager.MoneyReal;
        // The local summary has no real change time; its timestamp is zero.
        m_LocalProfile.LastChangeTimestamp = 0;

        m_LocalProfileView.Data = m_LocalProfile;
        m_ServerProfileView.Data = m_ServerProfile;
        m_SelectLocalButton.OnButtonClick += OnSelectLocalButtonClicked;
        m_SelectServerButton.OnButtonClick += OnSelectServerButtonClicked;
    }

    private void OnSelectServerButtonClicked(UIBaseControl sender)
    {
        Close();
        // Uses the user id of the server profile shown in this window.
        PlayerProfileSyncManager.Instance.SyncServer(m_ServerProfile.UserId, false);
    }

    private void OnSelectLocalButtonClicked(UIBaseControl sender)
    {
        Close();
        PlayerProfileSyncManager.Instance.SyncLocal();
    }

    public class ContextData
    {
        public PlayerProfileMetadata m_ServerProfile;
    }
}
