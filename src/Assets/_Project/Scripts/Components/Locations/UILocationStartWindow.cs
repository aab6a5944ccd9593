/*
 * Shows the pre-start window for a location: the opponent character, name and description, a set
 * of condition widgets chosen by location id and state, an optional share panel, and an accept
 * button. The accept button starts an idle location or loads a working one. OnOpened wires the
 * button handlers and the sharing-change and location-close events, and OnClosed removes the two
 * manager subscriptions. Each layout sets the content panel's height and position from a single
 * height value. The window also answers scripted test events by simulating the accept press for a
 * matching location id.
 */
using UnityEngine;

public class UILocationStartWindow : UIBaseWindow, ITestScriptEntity
{
    private const float DESCRIPTION_SCROLL_SIZE_THRESHOLD = 5.0f;

    [SerializeField] private Transform m_CharacterContainer;
    [SerializeField] private UILabel m_CharacterLabel;
    [SerializeField] private UILabel m_NameLabel;
    [SerializeField] private UILabel m_DescriptionLabel;
    [SerializeField] private UIBaseButton m_CloseButton;
    [SerializeField] private UIBaseButton m_AcceptButton;
    [SerializeField] private UILabel m_AcceptButtonLabel;
    [SerializeField] private GameObject m_Snow;
    [SerializeField] private GameObject m_SharePanel;
    [SerializeField] private UILocationVictoryCondition1 m_VictoryConditionWidget;
    [SerializeField] private UILocationVictoryConditionProgress1 m_VictoryConditionProgressWidget;
    [SerializeField] private UILocationProgressCondition m_ProgressConditionWidget;
    [SerializeField] private UILocationStartCondition m_StartConditionWidget;
    [SerializeField] private UILabel m_OpponentLabel;
    [SerializeField] private Transform m_ResizeTransform;
    [SerializeField] private Transform m_MoveTransform;
    [SerializeField] private GameObject m_LightContentBackground;
    [SerializeField] private GameObject m_DarkContentBackground;
    [SerializeField] private UICoffeLocationProgress m_CoffeeEventProgress;
    /// <summary>
    /// True only for event-type locations that are still idle; it gates both the share panel and
    /// the sharing text on the accept button.
    /// </summary>
    private bool m_EnableSocialSharing;

    /// <summary>
    /// Set in OnOpened and read by every handler afterward.
    /// </summary>
    private ContextData m_Context;
    public GameObject LightContentBackground { get { return m_LightContentBackground; } }
    public GameObject DarkContentBackground { get { return m_DarkContentBackground; } }
    public UICoffeLocationProgress CoffeeEventProgress { get { return m_CoffeeEventProgress; } }

    protected override void OnOpened(object baseContext)
    {
        base.OnOpened(baseContext);

        // The as-cast gives null for any other type, so openers must pass a ContextData with a
        // location.
        m_Context = baseContext as ContextData;
        
        var character = PrefabData<ItemManager>.Instance.GetItem(m_Context.m_Location.Item.m_CharacterItemId) as CharacterItem;

        if (character != null)
        {
            m_CharacterLabel.text = LocMan.GetStr(character.m_itemNameKey);
            CharacterUtility.CreateCharacterHalf(m_CharacterContainer, character.m_itemId);

            // The opponent label is optional, so prefabs without it still open.
            if (m_OpponentLabel != null)
            {
                m_OpponentLabel.text = LocMan.GetStr(character.m_itemNameKey);
            }

        }


        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        m_AcceptButton.OnButtonClick += OnAcceptButtonClicked;

        m_Snow.SetActive(m_Context.m_UseSnow);

        m_NameLabel.text = LocMan.GetStr(m_Context.m_Location.Item.m_itemNameKey);
        m_DescriptionLabel.text = LocMan.GetStr(m_Context.m_Location.Item.m_itemDescriptionKey);

        // The layout is chosen by item id first: the air event and the coffee event get their own
        // layouts, and all other locations share the standard one.
        if (m_Context.m_Location.Item.m_itemId == Location.AIR_EVENT_ITEM_ID)
        {
            SetAirEventConditions();
        }
        else if (m_Context.m_Location.Item.m_itemId == Location.COFFEE_EVENT_ITEM_ID)
        {
            SetCoffeeEventConditions();
        }
        else
        {
            SetStandartConditions();
        }

        m_EnableSocialSharing = m_Context.m_Location.Item.m_LocationType == LocationType.Event
                                && m_Context.m_Location.State == LocationState.Idle;
        m_SharePanel.SetActive(m_EnableSocialSharing);

        // A working location always reads "continue"; otherwise the label depends on the sharing
        // flags.
        if (m_Context.m_Location.State == LocationState.Working)
        {
            m_AcceptButtonLabel.text = LocMan.GetStr("location_window_continue_button");
        }
        else
        {
            RefreshAcceptButtonLabel();
        }


        // Both subscriptions are removed in OnClosed.
        FacebookManager.Instance.PlayerSharingEnabledChangeEvent += OnSharingChange;

        LocationManager.Instance.LocationClose += OnLocationClosed;
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        var fbManager = FacebookManager.Instance;
        // Each manager instance is checked for null before unsubscribing.
        if (fbManager != null)
        {
            fbManager.PlayerSharingEnabledChangeEvent -= OnSharingChange;
        }

        var locationManager = LocationManager.Instance;
        if (locationManager != null)
        {
            locationManager.LocationClose -= OnLocationClosed;
        }
    }

    private void OnLocationClosed(Location location)
    {
        // Compares references, so only the exact Location object shown here closes the window.
        if (location == m_Context.m_Location)
        {
            Close();
        }
    }

    void OnSharingChange(bool obj)
    {
        // The passed flag is ignored; the label is recomputed from the current manager flags.
        RefreshAcceptButtonLabel();
    }

    void RefreshAcceptButtonLabel()
    {
        // Needs all three: app-level sharing, player-level sharing, and this window's
        // event-and-idle flag.
        if (FacebookManager.Instance.AppSharingEnabled && FacebookManager.Instance.PlayerSharingEnabled && m_EnableSocialSharing)
        {
            //show
            m_AcceptButtonLabel.text = LocMan.GetStr("location_window_start_button");
        }
        else
        {
            m_AcceptButtonLabel.text = LocMan.GetStr("location_start_button_label");
        }
    }

    /// <summary>
    /// Standard layout: light background and height 280. A working location shows the
    /// victory-progress widget; any other state shows the start-condition widget.
    /// </summary>
    private void SetStandartConditions()
    {
        SetContentBackground(ContentBackgroundType.Light);
        SetContentSize(280);

        m_VictoryConditionWidget.gameObject.SetActive(false);
        m_ProgressConditionWidget.gameObject.SetActive(false);
        CoffeeEventProgress.gameObject.SetActive(false);

        if (m_Context.m_Location.State == LocationState.Working)
        {
            m_VictoryConditionProgressWidget.gameObject.SetActive(true);
            m_VictoryConditionProgressWidget.Set(m_Context.m_Location);
            m_StartConditionWidget.gameObject.SetActive(false);
        }
        else
        {
            m_VictoryConditionProgressWidget.gameObject.SetActive(false);
            m_StartConditionWidget.gameObject.SetActive(true);
            m_StartConditionWidget.Set(m_Context.m_Location);
        }
    }

    /// <summary>
    /// Air event: an idle location gets height 314 with the start widget, and a working one gets
    /// 680 with the progress-condition widget. Any other state leaves those two widgets and the
    /// content size as they were.
    /// </summary>
    private void SetAirEventConditions()
    {
        SetContentBackground(ContentBackgroundType.Light);
        m_VictoryConditionWidget.gameObject.SetActive(false);
        m_VictoryConditionProgressWidget.gameObject.SetActive(false);
        CoffeeEventProgress.gameObject.SetActive(false);

        if (m_Context.m_Location.State == LocationState.Idle)
        {
            SetContentSize(314);
            m_ProgressConditionWidget.gameObject.SetActive(false);
            m_StartConditionWidget.gameObject.SetActive(true);
            m_StartConditionWidget.Set(m_Context.m_Location);
        }
        else if (m_Context.m_Location.State == LocationState.Working)
        {
            SetContentSize(680);
            m_ProgressConditionWidget.gameObject.SetActive(true);
            m_ProgressConditionWidget.Set(m_Context.m_Location);
            m_StartConditionWidget.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Coffee event: a working location switches to the dark background, height 360 and the coffee
    /// progress display; any other state gets the light background, height 280 and the start
    /// widget.
    /// </summary>
    private void SetCoffeeEventConditions()
    {
        m_ProgressConditionWidget.gameObject.SetActive(false);
        m_VictoryConditionProgressWidget.gameObject.SetActive(false);
        m_VictoryConditionWidget.gameObject.SetActive(false);
        if (m_Context.m_Location.State == LocationState.Working)
        {
            SetContentBackground(ContentBackgroundType.Dark);
            SetContentSize(360);
            m_StartConditionWidget.gameObject.SetActive(false);
            CoffeeEventProgress.gameObject.SetActive(true);
            CoffeeEventProgress.Display(m_Context.m_Location);
        }
        else
        {
            SetContentBackground(ContentBackgroundType.Light);
            SetContentSize(280);
            m_StartConditionWidget.gameObject.SetActive(true);
            m_StartConditionWidget.Set(m_Context.m_Location);
            CoffeeEventProgress.gameObject.SetActive(false);
        }
    }

    private void OnAcceptButtonClicked(UIBaseControl sender)
    {
        // States other than Idle and Working do nothing.
        if (m_Context.m_Location.State == LocationState.Idle)
        {
            LocationManager.Instance.StartLocation(m_Context.m_Location.Item.m_itemId);
        }
        else if (m_Context.m_Location.State == LocationState.Working)
        {
            GameManager.Instance.LoadLocation(m_Context.m_Location.Item.m_itemId);
        }
    }

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }
    
    /// <summary>
    /// Scales the resize transform's y to the height and shifts the move transform by y = (h - 800)
    /// * 0.5 - 60. For example, h = 280 gives -320 and h = 680 gives -120.
    /// </summary>
    private void SetContentSize(float contentHeight)
    {
        var resiseSize = m_ResizeTransform.localScale;
        var moveSize = m_MoveTransform.localPosition;

        resiseSize.y = contentHeight;
        moveSize.y = (contentHeight - 800.0f)*0.5f - 60.0f;

        m_ResizeTransform.localScale = resiseSize;
        m_MoveTransform.localPosition = moveSize;

    }
    
    /// <summary>
    /// Exactly one of the two backgrounds ends up active.
    /// </summary>
    private void SetContentBackground(ContentBackgroundType type)
    {
        LightContentBackground.SetActive(type == ContentBackgroundType.Light);
        DarkContentBackground.SetActive(type == ContentBackgroundType.Dark);
    }

    /// <summary>
    /// Returns true only for ButtonSelectEvent with a matching location id. It passes a null
    /// sender, which OnAcceptButtonClicked never reads.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonSelectEvent)
        {
            if (m_Context != null && m_Context.m_Location.Item.m_itemId == itemId)
            {
                OnAcceptButtonClicked(null);
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Passed to OnOpened: the location to show and whether the snow object is visible.
    /// </summary>
    public class ContextData
    {
        public Location m_Location;
        public bool m_UseSnow;
    }

    private enum ContentBackgroundType
    {
        Light,
        Dark,
    }
}
