/*
 * Renders one modification slot: the item's name and image, a cap shape that depends on its place
 * in the row, a display style, and a selected flag. Setting ShapeStyle, DisplayStyle or Selected
 * only marks the widget dirty, and Update redraws it on the next frame, so several changes in one
 * frame cost a single redraw; a caller that needs an immediate redraw calls Refresh. Refresh picks
 * one Display*State method per style, and each of them toggles the content objects, sets the label
 * and image, and then calls RefreshSprites, which chooses sprite names from the shape and tints
 * from the style. A click on the select button is forwarded as SelectButtonClick with this widget
 * as sender.
 */
using System;
using UnityEngine;

public class UIEngineWindowModificationSelectorItem : UIDataWidget<EngineModificationItem>
{
    #region Nested types

    /// <summary>
    /// Which end of the row a slot sits at; it picks the half-sprite variant used for both
    /// background and highlight.
    /// </summary>
    public enum ShapeStyleType
    {
        Left,
        Middle,
        Right
    }

    /// <summary>
    /// Visual state of a slot; Refresh gives each member its own colors, sprites and installed
    /// caption.
    /// </summary>
    public enum DisplayStyleType
    {
        Installed,
        Unresearched,
        Researched,
        Preview
    }

    #endregion

    #region Public events

    /// <summary>
    /// Raised with this widget as argument on a button click; the widget does not change its own
    /// Selected flag, so the owner must set it.
    /// </summary>
    public event Action<UIEngineWindowModificationSelectorItem> SelectButtonClick;

    #endregion

    #region Public properties

    public UILabel NameLabel
    {
        get { return m_NameLabel; }
    }

    public UILabel InstalledLabel
    {
        get { return m_InstalledLabel; }
    }

    public UIBaseImage ItemImage
    {
        get { return m_ItemImage; }
    }

    public UIBaseButton SelectButton
    {
        get { return m_SelectButton; }
    }

    public UISprite[] BackgroundSprites
    {
        get { return m_BackgroundSprites; }
    }

    public UISprite[] HighlightSprites
    {
        get { return m_HighlightSprites; }
    }

    public GameObject InstalledContent
    {
        get { return m_InstalledContent; }
    }

    public GameObject BackgroundContent
    {
        get { return m_BackgroundContent; }
    }

    public GameObject SelectionContent
    {
        get { return m_SelectionContent; }
    }

    /// <summary>
    /// Like DisplayStyle and Selected, this setter stores the value and sets the pending flag
    /// instead of redrawing at once.
    /// </summary>
    public ShapeStyleType ShapeStyle
    {
        get { return m_ShapeStyle; }
        set
        {
            m_ShapeStyle = value;
            m_PendingRefreshFlag = true;
        }
    }

    public DisplayStyleType DisplayStyle
    {
        get { return m_DisplayStyle; }
        set
        {
            m_DisplayStyle = value;
            m_PendingRefreshFlag = true;
        }
    }

    public bool Selected
    {
        get { return m_Selected; }
        set
        {
            m_Selected = value;
            m_PendingRefreshFlag = true;
        }
    }

    #endregion

    #region Private constants

    // Background sprites
    private const string LEFT_GRAY_SPRITE = "slot_upgr_half1";
    private const string MIDDLE_GRAY_SPRITE = "slot_upgr_half2";
    private const string RIGHT_GRAY_SPRITE = "slot_upgr_half3";
    private const string LEFT_GREEN_SPRITE = "slot_green_half1";
    private const string MIDDLE_GREEN_SPRITE = "slot_green_half2";
    private const string RIGHT_GREEN_SPRITE = "slot_green_half3";

    // Highlight sprites
    private const string LEFT_YELLOW_SPRITE = "slot_light_half1";
    private const string MIDDLE_YELLOW_SPRITE = "slot_light_half2";
    private const string RIGHT_YELLOW_SPRITE = "slot_light_half3";

    // Colors
    private static readonly Color OPAQUE_WHITE_COLOR = new Color(1, 1, 1, 1);
    /// <summary>
    /// Gray tint used on the sprites of installed, unresearched and preview slots.
    /// </summary>
    private static readonly Color OPAQUE_GRAY_COLOR = new Color(0.6f, 0.6f, 0.6f, 1);
    /// <summary>
    /// Components are given as byte values over 255, so 58 becomes about 0.227; used as the label
    /// color of a selected slot.
    /// </summary>
    private static readonly Color OPAQUE_BROWN_COLOR = new Color(58f / 255, 44f / 255, 24f / 255, 1);
    /// <summary>
    /// Half alpha dims the label and image of installed slots and the image of unresearched slots.
    /// </summary>
    private static readonly Color SEMITRANSPARENT_WHITE_COLOR = new Color(1, 1, 1, 0.5f);
    private static readonly Color SEMITRANSPARENT_BROWN_COLOR = new Color(58f / 255, 44f / 255, 24f / 255, 0.5f);

    #endregion

    #region Inspector fields

    [SerializeField] private UILabel m_NameLabel;

    [SerializeField] private UILabel m_InstalledLabel;

    [SerializeField] private UIBaseImage m_ItemImage;

    [SerializeField] private UIBaseButton m_SelectButton;

    [SerializeField] private UISprite[] m_BackgroundSprites;

    [SerializeField] private UISprite[] m_HighlightSprites;

    [SerializeField] private GameObject m_InstalledContent;

    [SerializeField] private GameObject m_BackgroundContent;

    [SerializeField] private GameObject m_SelectionContent;

    #endregion

    #region Private fields

    // Refresh control
    private bool m_PendingRefreshFlag;

    // Styles
    private bool m_Selected;
    private ShapeStyleType m_ShapeStyle;
    /// <summary>
    /// Starts as Installed, the enum's zero value, until the owner sets a style.
    /// </summary>
    private DisplayStyleType m_DisplayStyle;

    #endregion

    #region Unity MonoBehaviour implementation

    /// <summary>
    /// One-time setup: the localized installed caption, the deselected state (whose setter also
    /// queues a first redraw), and the button hookup.
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();

        InstalledLabel.text = LocMan.GetStr("transinfo_win_ups_installed");
        Selected = false;

        SelectButton.OnButtonClick += OnSelectButtonClicked;
    }

    private void Update()
    {
        // The flag is cleared before Refresh, so a setter called during the redraw queues another
        // redraw for the next frame instead of being lost.
        if (m_PendingRefreshFlag)
        {
            m_PendingRefreshFlag = false;
            Refresh();
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Draws immediately from the current styles and Data; the selector also calls it directly
    /// right after setting the styles.
    /// </summary>
    public void Refresh()
    {
        switch (DisplayStyle)
        {
            case DisplayStyleType.Installed:
                DisplayInstalledState();
                break;
            case DisplayStyleType.Researched:
                DisplayResearchedState();
                break;
            case DisplayStyleType.Unresearched:
                DisplayUnresearchedState();
                break;
            case DisplayStyleType.Preview:
                DisplayPreviewState();
                break;
            // Reached only for a DisplayStyle value outside the four named members, such as one
            // cast from an int.
            default:
                DisplayDefaultState();
                break;
        }
    }

    #endregion

    #region Implementation

    private void DisplayDefaultState()
    {
        // Toggle content
        InstalledContent.SetActiveAndUpdateWidgets(false);
        // Exactly one of the plain background and the selection content is visible, depending on
        // Selected.
        BackgroundContent.SetActiveAndUpdateWidgets(!Selected);
        SelectionContent.SetActiveAndUpdateWidgets(Selected);

        // Name & texture
        NameLabel.text = GetItemName();
        ItemImage.TextureId = GetItemTextureId();

        // Colors
        NameLabel.effectStyle =
            Selected ? UILabel.Effect.None : UILabel.Effect.Shadow;
        // Selected slots get a brown label without shadow, unselected ones a white label with a
        // shadow.
        NameLabel.color = Selected ? OPAQUE_BROWN_COLOR : OPAQUE_WHITE_COLOR;
        ItemImage.Color = OPAQUE_WHITE_COLOR;
        RefreshSprites(OPAQUE_WHITE_COLOR, OPAQUE_WHITE_COLOR, false);
    }

    /// <summary>
    /// Installed slots show the installed caption, fade the label and image to half alpha, and use
    /// the green background sprites tinted gray.
    /// </summary>
    private void DisplayInstalledState()
    {
        // Toggle content
        InstalledContent.SetActiveAndUpdateWidgets(true);
        BackgroundContent.SetActiveAndUpdateWidgets(!Selected);
        SelectionContent.SetActiveAndUpdateWidgets(Selected);

        // Name & texture
        NameLabel.text = GetItemName();
        ItemImage.TextureId = GetItemTextureId();

        // Colors
        NameLabel.effectStyle = Selected ? UILabel.Effect.None : UILabel.Effect.Shadow;
        NameLabel.color = Selected ? SEMITRANSPARENT_BROWN_COLOR : SEMITRANSPARENT_WHITE_COLOR;
        ItemImage.Color = SEMITRANSPARENT_WHITE_COLOR;
        RefreshSprites(OPAQUE_GRAY_COLOR, OPAQUE_GRAY_COLOR, true);
    }

    /// <summary>
    /// Researched slots use the green background at full white tint, with the label and image fully
    /// opaque.
    /// </summary>
    private void DisplayResearchedState()
    {
        // Toggle content
        InstalledContent.SetActiveAndUpdateWidgets(false);
        BackgroundContent.SetActiveAndUpdateWidgets(!Selected);
        SelectionContent.SetActiveAndUpdateWidgets(Selected);

        // Name & texture
        NameLabel.text = GetItemName();
        ItemImage.TextureId = GetItemTextureId();

        // Colors
        NameLabel.effectStyle = Selected ? UILabel.Effect.None : UILabel.Effect.Shadow;
        NameLabel.color = Selected ? OPAQUE_BROWN_COLOR : OPAQUE_WHITE_COLOR;
        ItemImage.Color = OPAQUE_WHITE_COLOR;
        RefreshSprites(OPAQUE_WHITE_COLOR, OPAQUE_WHITE_COLOR, true);
    }

    /// <summary>
    /// Unresearched slots use gray background sprites tinted gray and a white highlight, and their
    /// image is half transparent while the label stays opaque.
    /// </summary>
    private void DisplayUnresearchedState()
    {
        // Toggle content
        InstalledContent.SetActiveAndUpdateWidgets(false);
        BackgroundContent.SetActiveAndUpdateWidgets(!Selected);
        SelectionContent.SetActiveAndUpdateWidgets(Selected);

        // Name & texture
        NameLabel.text = GetItemName();
        ItemImage.TextureId = GetItemTextureId();

        // Colors
        NameLabel.effectStyle = Selected ? UILabel.Effect.None : UILabel.Effect.Shadow;
        NameLabel.color = Selected ? OPAQUE_BROWN_COLOR : OPAQUE_WHITE_COLOR;
        ItemImage.Color = SEMITRANSPARENT_WHITE_COLOR;
        RefreshSprites(OPAQUE_GRAY_COLOR, OPAQUE_WHITE_COLOR, false);
    }

    /// <summary>
    /// The preview look matches the unresearched one except that the image stays fully opaque.
    /// </summary>
    private void DisplayPreviewState()
    {
        // Toggle content
        InstalledContent.SetActiveAndUpdateWidgets(false);
        BackgroundContent.SetActiveAndUpdateWidgets(!Selected);
        SelectionContent.SetActiveAndUpdateWidgets(Selected);

        // Name & texture
        NameLabel.text = GetItemName();
        ItemImage.TextureId = GetItemTextureId();

        // Colors
        NameLabel.effectStyle = Selected ? UILabel.Effect.None : UILabel.Effect.Shadow;
        NameLabel.color = Selected ? OPAQUE_BROWN_COLOR : OPAQUE_WHITE_COLOR;
        ItemImage.Color = OPAQUE_WHITE_COLOR;
        RefreshSprites(OPAQUE_GRAY_COLOR, OPAQUE_WHITE_COLOR, false);
    }

    /// <summary>
    /// All background sprites get the same name and tint, and so do all highlight sprites; the
    /// names depend on ShapeStyle as it is when this runs, so the shape must be set before the
    /// redraw to get the right cap.
    /// </summary>
    private void RefreshSprites(Color backgroundSpriteColor, Color selectionSpriteColor, bool useGreenBackground)
    {
        // Background sprites
        string backgroundSpriteName = GetBackgroundSpriteName(useGreenBackground);
        foreach (var sprite in BackgroundSprites)
        {
            sprite.spriteName = backgroundSpriteName;
            sprite.color = backgroundSpriteColor;
        }

        // Highlight sprites
        string highlightSpriteName = GetHighlightSpriteName();
        foreach (var sprite in HighlightSprites)
        {
            sprite.spriteName = highlightSpriteName;
            sprite.color = selectionSpriteColor;
        }
    }

    /// <summary>
    /// Gives an empty label when no item is bound; otherwise the item's name key is resolved
    /// through LocMan.
    /// </summary>
    private string GetItemName()
    {
        return Data != null ? LocMan.GetStr(Data.m_itemNameKey) : string.Empty;
    }

    /// <summary>
    /// The texture id is the item id cast to int, or 0 when no item is bound.
    /// </summary>
    private int GetItemTextureId()
    {
        return Data != null ? ItemImage.TextureId = (int)Data.m_itemId : 0;
    }

    /// <summary>
    /// Middle is also the fallback for any unnamed ShapeStyle value; for example Left with the
    /// green flag gives LEFT_GREEN_SPRITE.
    /// </summary>
    private string GetBackgroundSpriteName(bool useGreenBackground)
    {
        switch (ShapeStyle)
        {
            case ShapeStyleType.Left:
                return useGreenBackground ? LEFT_GREEN_SPRITE : LEFT_GRAY_SPRITE;
            case ShapeStyleType.Right:
                return useGreenBackground ? RIGHT_GREEN_SPRITE : RIGHT_GRAY_SPRITE;
            default:
                return useGreenBackground ? MIDDLE_GREEN_SPRITE : MIDDLE_GRAY_SPRITE;
        }
    }

    /// <summary>
    /// The highlight depends only on the shape, never on the display style.
    /// </summary>
    private string GetHighlightSpriteName()
    {
        switch (ShapeStyle)
        {
            case ShapeStyleType.Left:
                return LEFT_YELLOW_SPRITE;
            case ShapeStyleType.Right:
                return RIGHT_YELLOW_SPRITE;
            default:
                return MIDDLE_YELLOW_SPRITE;
        }
    }

    #endregion

    #region Event handing

    /// <summary>
    /// Forwards the click to listeners; nothing happens when none are subscribed.
    /// </summary>
    private void OnSelectButtonClicked(UIBaseControl sender)
    {
        if (SelectButtonClick != null)
            SelectButtonClick(this);
    }

    #endregion
}
