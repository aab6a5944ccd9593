/*
 * Shows one research as a node of the research tree. When the bound Research changes, Refresh sets
 * the shared elements first: background and glow by research type, name, image and research-point
 * price. It then picks one of six display states from the research state and CheckUnlock, toggling
 * glow, tint and the researching and researched overlays. It also caches the transport item
 * unlocked by the research, which the info button uses. Update rewrites the time label each frame
 * while researching, and the buttons open the instant-finish, transport info or research info
 * window.
 */
using System.Linq;
using UnityEngine;

public class UIResearchTreeNode : UIDataWidget<Research>
{
    /// <summary>
    /// Background tint for locked and in-progress nodes; those states pair it with the
    /// semi-transparent item image.
    /// </summary>
    private static readonly Color OPAQUE_DARK_COLOR = new Color(0.6f, 0.6f, 0.6f, 1.0f);
    private static readonly Color OPAQUE_COLOR = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private static readonly Color SEMITRANSPARENT_COLOR = new Color(1.0f, 1.0f, 1.0f, 0.4f);
    private const string REGULAR_SPRITE_NAME = "research_slot_blue";
    private const string GOLD_SPRITE_NAME = "research_slot_gold";
    private static readonly Color GLOW_BASE_COLOR = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    private static readonly Color GLOW_DARK_COLOR = new Color(0.78f, 1.0f, 1.0f, 0.58f);

    [SerializeField]
    private UILabel m_ItemNameLabel;
    [SerializeField]
    private UILabel m_ResearchingTimeLabel;
    [SerializeField]
    private UIBaseImage m_ItemImage;
    [SerializeField]
    private UIBaseButton m_InfoButton;
    [SerializeField]
    private UIBaseButton m_MainButton;
    [SerializeField]
    private UISprite m_BackgroundSprite;
    [SerializeField]
    private GameObject m_ResearchingContent;
    [SerializeField]
    private GameObject m_ResearchedContent;
    [SerializeField]
    private UILabel m_ResearchingLabel;
    [SerializeField]
    private UISprite m_GlowSprite;
    [SerializeField]
    private UIResourceWidget m_ResearchPoints;

    public UILabel ItemNameLabel { get { return this.m_ItemNameLabel; } }
    public UILabel ResearchingTimeLabel { get { return this.m_ResearchingTimeLabel; } }
    public UIBaseImage ItemImage { get { return this.m_ItemImage; } }
    public UIBaseButton InfoButton { get { return this.m_InfoButton; } }
    public UIBaseButton MainButton { get { return this.m_MainButton; } }
    public UISprite BackgroundSprite { get { return this.m_BackgroundSprite; } }
    public GameObject ResearchingContent { get { return this.m_ResearchingContent; } }
    public GameObject ResearchedContent { get { return this.m_ResearchedContent; } }
    public UILabel ResearchingLabel { get { return this.m_ResearchingLabel; } }
    public UISprite GlowSprite { get { return this.m_GlowSprite; } }
    public UIResourceWidget ResearchPoints { get { return this.m_ResearchPoints; } }

    #region UIDataWidget implementation

    protected override void OnInitialize()
    {
        base.OnInitialize();

        this.ResearchingLabel.text = LocMan.GetStr("research_widget_researching_label");

        this.InfoButton.OnButtonClick += OnInfoButtonClicked;
        this.MainButton.OnButtonClick += OnMainButtonClicked;
    }

    protected override void OnDataChanged()
    {
        this.Refresh();
    }

    #endregion

    #region UnityEngine hooks

    /// <summary>
    /// Runs every frame but writes the label only while the research is in progress, formatting
    /// RemainingTime for display.
    /// </summary>
    void Update()
    {
        if (this.Data != null && this.Data.State == ResearchState.Researching)
        {
            this.ResearchingTimeLabel.text = Drameren.Tools.GetHHMMSStime((float)this.Data.RemainingTime);
        }
    }

    #endregion

    #region Update methods

    /// <summary>
    /// No data or an unknown state gives the default display. NotResearched and Researched each
    /// split by CheckUnlock into unlocked and locked, and Researching has a single display. Common
    /// elements come first because they do not depend on state.
    /// </summary>
    public void Refresh()
    {
        this.RefreshCommonElements();

        if (this.Data == null)
        {
            this.DisplayDefaultState();
        }
        else if (this.Data.State == ResearchState.NotResearched)
        {
            if (this.Data.Item.CheckUnlock(null))
            {
                this.DisplayNotResearchedNotLockedState();
            }
            else
            {
                this.DisplayNotResearchedLockedState();
            }
        }
        else if (this.Data.State == ResearchState.Researching)
        {
            this.DisplayResearchingState();
        }
        else if (this.Data.State == ResearchState.Researched)
        {
            if (!this.Data.Item.CheckUnlock(null))
            {
                this.DisplayResearchedLockedState();
            }
            else
            {
                this.DisplayResearchedNotLockedState();
            }
        }
        else
        {
            this.DisplayDefaultState();
        }

        // The cached transport item is updated after the display so the info button follows the
        // latest data; with no data or item it is cleared.
        if (this.Data != null && this.Data.Item != null)
        {
            this.m_TransportItemUnlockedByThisResearch = ResearchUtility.GetTransportItemUnlockedByResearch(this.Data.Item.m_itemId);
        }
        else
        {
            this.m_TransportItemUnlockedByThisResearch = null;
        }
    }

    private void RefreshCommonElements()
    {
        if (this.Data != null)
        {
            // Regular and Special researches get the blue slot with the darker glow; every other
            // type gets the gold slot with the plain white glow.
            var isRegularResearchType = this.Data.Item.m_ResearchType == ResearchType.Regular ||
                this.Data.Item.m_ResearchType == ResearchType.Special;

            this.BackgroundSprite.spriteName = isRegularResearchType ? REGULAR_SPRITE_NAME : GOLD_SPRITE_NAME;
            this.m_GlowSprite.color = isRegularResearchType ? GLOW_DARK_COLOR : GLOW_BASE_COLOR;

            this.ItemNameLabel.text = LocMan.GetStr(this.Data.Item.m_itemNameKey);
            this.ItemImage.TextureId = this.Data.Item.m_itemId;

            var researchPointPrice = (ItemPrice)null;

            var startResearchingPay = this.Data.GetStartResearchingPay();
            if (startResearchingPay.m_Items != null)
            {
                // Only the price entry with item id 3285 goes to ResearchPoints; with no items or
                // no such entry the widget gets (0, 0).
                researchPointPrice = startResearchingPay.m_Items.FirstOrDefault(arg => arg.m_ItemId == 3285);
            }

            if (researchPointPrice != null)
            {
                this.ResearchPoints.Display(researchPointPrice.m_ItemId, researchPointPrice.m_Amount);
            }
            else
            {
                this.ResearchPoints.Display(0, 0);
            }
        }
        else
        {
            // Empty node: blue slot, blank name and image, and no price.
            this.BackgroundSprite.spriteName = REGULAR_SPRITE_NAME;

            this.ItemNameLabel.text = string.Empty;
            this.ItemImage.TextureId = 0;
            this.ResearchPoints.Display(0, 0);
        }
    }

    /// <summary>
    /// Every Display method sets the same glow, colour and overlay widgets, so switching states
    /// leaves nothing from the previous one. The default looks like an unlocked node but hides the
    /// price.
    /// </summary>
    private void DisplayDefaultState()
    {
        this.m_GlowSprite.gameObject.SetActive(true);

        this.BackgroundSprite.color = UIResearchTreeNode.OPAQUE_COLOR;
        this.ItemNameLabel.color = UIResearchTreeNode.OPAQUE_COLOR;
        this.ItemImage.Color = UIResearchTreeNode.OPAQUE_COLOR;

        this.ResearchingContent.SetActiveAndUpdateWidgets(false);
        this.ResearchedContent.SetActiveAndUpdateWidgets(false);
        this.m_ResearchPoints.gameObject.SetActiveAndUpdateWidgets(false);
    }

    /// <summary>
    /// The only state that shows the research-point price.
    /// </summary>
    private void DisplayNotResearchedNotLockedState()
    {
        this.m_GlowSprite.gameObject.SetActive(true);

        this.BackgroundSprite.color = UIResearchTreeNode.OPAQUE_COLOR;
        this.ItemNameLabel.color = UIResearchTreeNode.OPAQUE_COLOR;
        this.ItemImage.Color = UIResearchTreeNode.OPAQUE_COLOR;

        this.ResearchingContent.SetActiveAndUpdateWidgets(false);
        this.ResearchedContent.SetActiveAndUpdateWidgets(false);
        this.m_ResearchPoints.gameObject.SetActiveAndUpdateWidgets(true);
    }

    /// <summary>
    /// Locked nodes lose the glow and get a dark background and a faded image; the name label stays
    /// fully opaque in every state.
    /// </summary>
    private void DisplayNotResearchedLockedState()
    {
        this.m_GlowSprite.gameObject.SetActive(false);

        this.BackgroundSprite.color = UIResearchTreeNode.OPAQUE_DARK_COLOR;
        this.ItemNameLabel.color = UIResearchTreeNode.OPAQUE_COLOR;
        this.ItemImage.Color = UIResearchTreeNode.SEMITRANSPARENT_COLOR;

        this.ResearchingContent.SetActiveAndUpdateWidgets(false);
        this.ResearchedContent.SetActiveAndUpdateWidgets(false);
        this.m_ResearchPoints.gameObject.SetActiveAndUpdateWidgets(false);
    }

    private void DisplayResearchedNotLockedState()
    {
        this.m_GlowSprite.gameObject.SetActive(true);

        this.BackgroundSprite.color = UIResearchTreeNode.OPAQUE_COLOR;
        this.ItemNameLabel.color = UIResearchTreeNode.OPAQUE_COLOR;
        this.ItemImage.Color = UIResearchTreeNode.OPAQUE_COLOR;

        this.ResearchingContent.SetActiveAndUpdateWidgets(false);
        this.ResearchedContent.SetActiveAndUpdateWidgets(true);
        this.m_ResearchPoints.gameObject.SetActiveAndUpdateWidgets(false);
    }

    /// <summary>
    /// Same dimming as a locked node, but with the researched overlay on.
    /// </summary>
    private void DisplayResearchedLockedState()
    {
        this.m_GlowSprite.gameObject.SetActive(false);

        this.BackgroundSprite.color = UIResearchTreeNode.OPAQUE_DARK_COLOR;
        this.ItemNameLabel.color = UIResearchTreeNode.OPAQUE_COLOR;
        this.ItemImage.Color = UIResearchTreeNode.SEMITRANSPARENT_COLOR;

        this.ResearchingContent.SetActiveAndUpdateWidgets(false);
        this.ResearchedContent.SetActiveAndUpdateWidgets(true);
        this.m_ResearchPoints.gameObject.SetActiveAndUpdateWidgets(false);
    }

    /// <summary>
    /// Dimmed like a locked node, with only the researching overlay on.
    /// </summary>
    private void DisplayResearchingState()
    {
        this.m_GlowSprite.gameObject.SetActive(false);

        this.BackgroundSprite.color = UIResearchTreeNode.OPAQUE_DARK_COLOR;
        this.ItemNameLabel.color = UIResearchTreeNode.OPAQUE_COLOR;
        this.ItemImage.Color = UIResearchTreeNode.SEMITRANSPARENT_COLOR;

        this.ResearchingContent.SetActiveAndUpdateWidgets(true);
        this.ResearchedContent.SetActiveAndUpdateWidgets(false);
        this.m_ResearchPoints.gameObject.SetActiveAndUpdateWidgets(false);
    }

    #endregion

    #region UIEventHadler

    /// <summary>
    /// A research in progress opens the instant-finish window. Otherwise the transport item cached
    /// by Refresh opens its info window, and failing that the research info window opens.
    /// </summary>
    private void OnInfoButtonClicked(UIBaseControl sender)
    {
        if (this.Data.State == ResearchState.Researching)
        {
            ShowInstantFinishWindow();
        }
        else if (this.m_TransportItemUnlockedByThisResearch != null)
        {
            ShowUnlockedTransportInfoWindow();
        }
        else
        {
            this.ShowResearchInfoWindow();
        }
	}

	/// <summary>
	/// Unlike the info button, ignores the cached transport item: in progress opens instant finish,
	/// and any other state opens the research info window.
	/// </summary>
	void OnMainButtonClicked(UIBaseControl sender)
    {
        if (this.Data.State == ResearchState.Researching)
        {
            ShowInstantFinishWindow();
        }
        else
        {
            this.ShowResearchInfoWindow();
        }
	}

    #endregion

    /// <summary>
    /// Opens UIResearchInfoWindow with this node's research in its ContextData; does nothing when
    /// no research is bound.
    /// </summary>
    public void ShowResearchInfoWindow()
    {
        if (this.Data != null)
		{
            var contextData = new UIResearchInfoWindow.ContextData();
            contextData.m_Research = this.Data;

            WindowsManager.Instance.OpenWindow("UIResearchInfoWindow",
                contextData, false, false);
        }
    }

    TransportItem m_TransportItemUnlockedByThisResearch;

    public void ShowUnlockedTransportInfoWindow()
    {
        if (m_TransportItemUnlockedByThisResearch != null)
        {
            UiUtility.ShowObjectInformationWindow(m_TransportItemUnlockedByThisResearch);
        }
    }

    /// <summary>
    /// Wraps the research in a ResearchRapidProxy and passes it as the context object of
    /// UIRapidWindow.
    /// </summary>
    public void ShowInstantFinishWindow()
    {
        if (this.Data != null)
        {
            IRapidObject rapidObject = new ResearchRapidProxy(this.Data);
            WindowsManager.Instance.OpenWindow("UIRapidWindow", rapidObject, false, false);
        }
    }
}
