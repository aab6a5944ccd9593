/*
 * A seasonal variant of UILocationVictoryWindow that shows the location character and victory
 * message and picks the background by location. Context handling, the sharing-dependent accept
 * label, assured view reporting, sharing on accept and the return to the default location on close
 * follow the same steps as UILocationVictoryWindow. Unlike that window, it shows no scores and no
 * rewards.
 */
using UnityEngine;

public class UILocationVictoryWinterWindow : UIBaseWindow 
{
    [SerializeField]
    private Transform m_CharacterAnchor;
    [SerializeField]
    private UILabel m_MessageLabel;
    [SerializeField]
    private UILabel m_AcceptButtonLabel;
    [SerializeField]
    private UIBaseButton m_CloseButton;
    [SerializeField]
    private UIBaseButton m_AcceptButton;
    [SerializeField]
    private UITexturePlus m_BackgroundTexture;
    [SerializeField]
    private GameObject m_Snow;

    private LocationCompletedWindowContext m_Context;

    protected override void OnOpened(object baseContext) 
    {
        base.OnOpened(baseContext);

        // Accepts the same two context shapes. A failed parse or any other type leaves m_Context
        // null, which closes the window.
        if (baseContext is LocationCompletedWindowContext) {
            m_Context = baseContext as LocationCompletedWindowContext;
        }
        else if (baseContext is AssuredWindowContext) {
            string contextString = (baseContext as AssuredWindowContext).m_ContextString;
            LocationCompletedWindowContext.TryParseContextString(contextString, out m_Context);
        }
        
        if (m_Context == null) {
            Close();
            return;  
        }

        // Subscribed after the null check, matching the unsubscribe in OnClosed.
        FacebookManager.Instance.PlayerSharingEnabledChangeEvent += OnSharingChange;

        var location = LocationManager.Instance.FindLocation(m_Context.m_LocationItemId);
        // The character is added to the anchor without clearing any earlier children.
        CharacterUtility.CreateCharacterFull(m_CharacterAnchor, location.Item.m_CharacterItemId);            
        m_MessageLabel.text = LocMan.GetStr(location.Item.m_VictoryMessageKey);
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_AcceptButton.OnButtonClick += OnAcceptButtonClicked;

        // CHRISTMAS_ITEM_ID keeps the snow object and the label position. Every other location
        // swaps the background, moves the message label to y 175 and turns the snow off.
        if (m_Context.m_LocationItemId == Location.CHRISTMAS_ITEM_ID) {
            m_BackgroundTexture.TextureName = "Textures/Dynamic/win_back";
        }
        else {
            m_BackgroundTexture.TextureName = "Textures/Dynamic/win_zeppelin_back";
            m_MessageLabel.transform.localPosition = new Vector3(m_MessageLabel.transform.localPosition.x, 175, m_MessageLabel.transform.localPosition.z);
            m_Snow.SetActive(false);
        }

        // The label is set here and again by OnSharingChange whenever player sharing changes.
        RefreshAcceptButtonLabel();
    }

    private void OnSharingChange(bool obj)
    {
        RefreshAcceptButtonLabel();
    }

    private void RefreshAcceptButtonLabel()
    {  
        if (FacebookManager.Instance.AppSharingEnabled && FacebookManager.Instance.PlayerSharingEnabled) {
            m_AcceptButtonLabel.text = LocMan.GetStr("share_label");
        }
        else {
            m_AcceptButtonLabel.text = LocMan.GetStr("level_up_window_accept");
        }
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        FacebookManager.Instance.PlayerSharingEnabledChangeEvent -= OnSharingChange;
        // Returns to the default location only when the finished location is still loaded and is
        // not already the default.
        if (m_Context != null && GameManager.LocationItemId == m_Context.m_LocationItemId && GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
        {
            GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
        }
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        ReportAssuredWindowView();
        Close();
    }

    private void OnAcceptButtonClicked(UIBaseControl sender)
    {
        ReportAssuredWindowView();

        // Only PlayerSharingEnabled is checked here, not AppSharingEnabled.
        if (FacebookManager.Instance.PlayerSharingEnabled) {
            var graphStory = FacebookGraphStoryBuilder.BuildLocationVictory(m_Context.m_LocationItemId);
            FacebookManager.Instance.ShareGraphStory(graphStory, false);            
        }

        Close();
    }

    private void ReportAssuredWindowView()
    {
        // Reports only when the window was opened through an assured request, using that request's
        // id.
        if (WindowContext is AssuredWindowContext) {
            var requestId = (WindowContext as AssuredWindowContext).m_AssuredWindowRequestId;
            WindowsManager.Instance.ReportAssuredWindowView(requestId);
        }
    }
}
