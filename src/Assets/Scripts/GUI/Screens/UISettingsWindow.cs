/*
 * Settings window that mirrors player preferences held by GameSettingsManager, GUIManager,
 * PlatformManager and SoundManager. OnOpened copies the current values into the checkboxes and
 * sliders and subscribes handlers that write each later click straight back to the matching
 * manager. It also shows or hides the clipboard, interface-size and Facebook controls according to
 * platform and login state. The interface-size setting is not written on click: it goes through a
 * confirmation window that either applies it and reloads the default location or reverts the
 * checkbox.
 */
using UnityEngine;
using SmartLocalization;
using SimpleJSON;

public class UISettingsWindow : UIBaseWindow
{
    [SerializeField]
    private UICheckbox m_messageCheckbox;

    [SerializeField]
    private UICheckbox m_PurchaseConfirmCheckbox;

    [SerializeField]
    private UICheckbox m_timeCheckbox;

    [SerializeField]
    private UICheckbox m_quarterCheckbox;

    [SerializeField]
    private UIBaseButton m_closeButton;

    [SerializeField]
    private UIBaseButton m_screenPlane;

    [SerializeField]
    private UISlider m_musicSlider;

    [SerializeField]
    private UISlider m_soundSlider;

    [SerializeField]
    private UILabel AppleID;

    [SerializeField]
    private UILabel m_VersionLabel;

    [SerializeField]
    private GameObject m_Social;

    [SerializeField]
    private GameObject m_ResizeObject;

    [SerializeField]
    private UIGridPlus m_SocialGrid;

    [SerializeField]
    private UIBaseButton m_FBButton;

    [SerializeField]
    private UIBaseButton m_SupportButton;

    [SerializeField]
    private UIBaseButton m_TwitterButton;

    [SerializeField]
    private UIBaseButton m_MicrosoftLiveButton;

    [SerializeField]
    private UIResizer[] m_Resizers;

    public GameObject m_IterfaceCheckboxObject;

    [SerializeField]
    private UICheckbox m_InterfaceCheckbox;

    [SerializeField]
    private UIBaseButton m_CopyUserIdButton;
    public UIBaseButton CopyUserIdButton { get { return m_CopyUserIdButton; } }

    [SerializeField]
    private Transform m_UserInfoContainer;
    public Transform UserInfoContainer { get { return m_UserInfoContainer; } }

    /// <summary>
    /// Called when the window is opened
    /// </summary>
    /// <param name="context">Context object.</param>
    protected override void OnOpened(object context)
    {
        // Each checkbox is filled from its current setting before its click handler is subscribed
        // below.
        m_timeCheckbox.isChecked = GameSettingsManager.Instance.ShowClockPreference;
        m_quarterCheckbox.isChecked = GameSettingsManager.Instance.ShowQuarter;
        m_messageCheckbox.isChecked = GameSettingsManager.Instance.ShowMessages;
        m_PurchaseConfirmCheckbox.isChecked = GUIManager.Instance.PurchaseConfirmEnabled;

        m_SupportButton.gameObject.SetActive(true);
        m_SupportButton.OnButtonClick += OnSupportButtonClick;

        if (ClipboardUtility.ClipboardAvailable)
        {
            CopyUserIdButton.gameObject.SetActive(true);
            CopyUserIdButton.Caption = LocMan.GetStr("copy_clipboard_label");
            CopyUserIdButton.OnButtonClick += CopyUserIdButton_ClickEvent;
            // The user info block sits 25 units higher when the copy button is shown and at the
            // origin otherwise.
            UserInfoContainer.localPosition = new Vector3(0, 25);
        }
        else
        {
            CopyUserIdButton.gameObject.SetActive(false);
            UserInfoContainer.localPosition = new Vector3(0, 0);
        }

        // The interface-size row is hidden where changes are not available, and the checkbox is
        // only filled from the stored setting where they are.
        if (m_IterfaceCheckboxObject != null)
        {
            var interfaceChangesAvailable = PlatformManager.AreInterfaceChangesAvailable;
            m_IterfaceCheckboxObject.SetActive(interfaceChangesAvailable);

            if (interfaceChangesAvailable)
                m_InterfaceCheckbox.isChecked = PlatformManager.IsBiggerInterfaceTurnedOn;
        }

        if (m_messageCheckbox != null)
        {
            m_messageCheckbox.OnCheckboxClick += OnMessageCheckboxClick;
        }

        if(m_PurchaseConfirmCheckbox)
        {
            m_PurchaseConfirmCheckbox.OnCheckboxClick += OnPurchaseConfirmCheckboxClick;
        }

        if (m_timeCheckbox != null)
        {
            m_timeCheckbox.OnCheckboxClick += OnTimeCheckboxClick;
        }

        if (m_quarterCheckbox != null)
        {
            m_quarterCheckbox.OnCheckboxClick += OnQuarterCheckboxClick;
        }

        if (m_InterfaceCheckbox != null)
        {
            m_InterfaceCheckbox.OnCheckboxClick += OnInterfaceCheckboxClick;
        }

        if (m_closeButton != null)
        {
            m_closeButton.OnButtonClick += OnCloseWindowButtonClicked;
        }

        if (m_screenPlane != null)
        {
            m_screenPlane.OnButtonClick += OnCloseWindowButtonClicked;
        }

        if (AppleID != null)
        {
            AppleID.text = PlayerProfileManager.Instance.UserId;
        }

        // The social buttons are hidden when the player is already online or the platform lacks
        // Facebook; otherwise only the Facebook login button shows. Twitter and Microsoft Live
        // stay hidden in both cases, and the grid is repositioned after the toggling.
        if ((FacebookManager.Instance.Online) || (!FacebookManager.AVAILABLE_ON_CURRENT_PLATFORM))
        {
            m_FBButton.gameObject.SetActive(false);
            m_TwitterButton.gameObject.SetActive(false);
            m_MicrosoftLiveButton.gameObject.SetActive(false);
        }
        else
        {
            m_FBButton.gameObject.SetActive(true);
            m_TwitterButton.gameObject.SetActive(false);
            m_MicrosoftLiveButton.gameObject.SetActive(false);

            m_FBButton.OnButtonClick += OnFBButtonClick;
            
            m_SocialGrid.Reposition();
        }

        if (m_VersionLabel)
            m_VersionLabel.text = "v" + GameManager.Instance.ClientBundleVersion;

        // Sliders show a fraction of each volume's ceiling: music volume is divided by 0.15 and
        // sound volume by 0.6, so a music volume of 0.075 shows as 0.5.
        m_musicSlider.sliderValue = SoundManager.Instance.MusicVolume / 0.15f;
        m_soundSlider.sliderValue = SoundManager.Instance.SoundsVolume / 0.6f;
    }

    private void OnSupportButtonClick(UIBaseControl obj)
    {
        DaltariaManager.Instance.ShowSupportWindow();
    }

    private void OnFBButtonClick(UIBaseControl obj)
    {
        FacebookManager.Instance.LogIn();
    }

    /// <summary>
    /// Removes the time, quarter and close-button subscriptions made in OnOpened.
    /// </summary>
    protected override void OnClosed()
    {
        if (m_timeCheckbox != null)
        {
            m_timeCheckbox.OnCheckboxClick -= OnTimeCheckboxClick;
        }

        if (m_quarterCheckbox != null)
        {
            m_quarterCheckbox.OnCheckboxClick -= OnQuarterCheckboxClick;
        }

        if (m_closeButton != null)
        {
            m_closeButton.OnButtonClick -= OnCloseWindowButtonClicked;
        }
        if (m_screenPlane != null)
        {
            m_screenPlane.OnButtonClick -= OnCloseWindowButtonClicked;
        }
    }

    /// <summary>
    /// Handles the close window button click.
    /// </summary>
    /// <param name="control">Control.</param>
    private void OnCloseWindowButtonClicked(UIBaseControl control)
    {
        Close();
    }

    private void OnMessageCheckboxClick(UICheckbox checkBox, bool state)
    {
        GameSettingsManager.Instance.ShowMessages = state;
    }

    private void OnPurchaseConfirmCheckboxClick(UICheckbox checkBox, bool state)
    {
        GUIManager.Instance.PurchaseConfirmEnabled = state;
    }

    private void OnTimeCheckboxClick(UICheckbox checkBox, bool state)
    {
        GameSettingsManager.Instance.ShowClockPreference = state;
    }

    private void OnQuarterCheckboxClick(UICheckbox checkBox, bool state)
    {
        GameSettingsManager.Instance.ShowQuarter = state;
    }

    private void OnMusicSlider(float newValue)
    {
        // A slider value of 0.5 becomes a music volume of 0.075; the full slider gives 0.15.
        SoundManager.Instance.MusicVolume = newValue * 0.15f;
    }

    private void OnSoundsSlider(float newValue)
    {
        // A slider value of 0.5 becomes a sound volume of 0.3; the full slider gives 0.6.
        SoundManager.Instance.SoundsVolume = newValue * 0.6f;
    }

    /// <summary>
    /// The click alone stores nothing: a confirmation window opens, and the choice is saved only if
    /// the player confirms. Both delegates capture enableBiggerInterface.
    /// </summary>
    private void OnInterfaceCheckboxClick(UICheckbox arg1, bool enableBiggerInterface)
    {
        UIActionWindow.ContextData context = new UIActionWindow.ContextData();
        context.m_WindowTitle = LocMan.GetStr("settings_restart_window_title");
        context.m_ButtonTitle = LocMan.GetStr("settings_restart_window_button");
        context.m_Message = LocMan.GetStr("settings_restart_window_message");

        context.m_Action = delegate()
        {
            // Confirming closes this window, stores the interface size, resets RunOptions and
            // loads the default location.
            Close();

            PlatformManager.IsBiggerInterfaceTurnedOn = enableBiggerInterface;

            RunOptions.ResetRunOptions();
            GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
        };

        context.m_CancelAction = delegate()
        {
            // Cancelling puts the checkbox back in the state it had before the click.
            m_InterfaceCheckbox.isChecked = !enableBiggerInterface;
        };

        WindowsManager.Instance.OpenWindow("UIActionWindow", context, true, false);
    }

    private void CopyUserIdButton_ClickEvent(UIBaseControl sender)
    {
        // The id is read at click time, so it matches the profile's current UserId rather than the
        // one shown when the window opened.
        var userId = PlayerProfileManager.Instance.UserId;

        ClipboardUtility.SetClipboardText(userId);
    }
}
