/*
 * Shows a science quarter's info window. OnOpened reads the quarter from a ContextData, fills the
 * static texts and hooks the three buttons. Update then calls RefreshContent once per
 * REFRESH_CONTENT_INTERVAL to keep the level, the contract countdown and the upgrade panels
 * current. The Research button closes this window and opens the research window. The Upgrade
 * button checks max level and administration level before opening the science upgrade window.
 * OnFocused refreshes and closes the window once the quarter is no longer in the Working state.
 */
using UnityEngine;
using System;
using Drameren;

public class UIScienceQuarterWindow : UIBaseWindow 
{
	// ========================================================================
	// Constants
	// ========================================================================
	const float REFRESH_CONTENT_INTERVAL = 1.0f;					///< Interval to refresh pane items, seconds

	// ========================================================================
	// Nested types
	// ========================================================================
	public class ContextData : WindowContext
	{
		/// <summary>
		/// Quarter whose data the window shows; IsValid reports false when it is null.
		/// </summary>
		public ScienceQuarterLogic			m_Quarter;
		
		// ====================================================================
		/// <summary>
		/// True if context data at all represent valid result
		/// </summary>
		// ====================================================================
		public override bool IsValid()
		{
			return m_Quarter != null;
		}
	}
	
	// ========================================================================
	// Properties
	// ========================================================================
	public UIWindowCaption WindowCaption
	{
		get
		{
			return m_WindowCaption;
		}
	}
	
	// ========================================================================
	public UILabel LevelLabel
	{
		get
		{
			return m_LevelLabel;
		}
	}

	// ========================================================================
	public UILabel DescriptionLabel
	{
		get
		{
			return m_DescriptionLabel;
		}
	}
	
	// ========================================================================
	public UIResourceWidget ContractResource
	{
		get
		{
			return m_ContractResource;
		}
	}
	
	// ========================================================================
	public UITimer ContractTimer
	{
		get
		{
			return m_ContractTimer;
		}
	}

	// ========================================================================
	public UILabel ResearchMessageLabel
	{
		get
		{
			return m_ResearchMessageLabel;
		}
	}

	// ========================================================================
	public UILabel UpgradeMessage1Label
	{
		get
		{
			return m_UpgradeMessage1Label;
		}
	}
	
	// ========================================================================
	public UILabel UpgradeMessage2Label
	{
		get
		{
			return m_UpgradeMessage2Label;
		}
	}
	
	// ========================================================================
	public UILabel UpgradeMessage3Label
	{
		get
		{
			return m_UpgradeMessage3Label;
		}
	}
	
	// ========================================================================
	public UIBaseButton ResearchButton
	{
		get
		{
			return m_ResearchButton;
		}
	}
	
	// ========================================================================
	public UIBaseButton UpgradeButton
	{
		get
		{
			return m_UpgradeButton;
		}
	}
	
	// ========================================================================
	public UIBaseButton CloseButton
	{
		get
		{
			return m_CloseButton;
		}
	}
	
	// ========================================================================
	public GameObject UpgradeAvailableContent
	{
		get
		{
			return m_UpgradeAvailableContent;
		}
	}
	
	// ========================================================================
	public GameObject UpgradeNotAvailableContent
	{
		get
		{
			return m_UpgradeNotAvailableContent;
		}
	}
	
	// ========================================================================
	public ScienceQuarterLogic Quarter
	{
		get;
		private set;
	}
	
	// ========================================================================
	// Attributes
	// ========================================================================
	[SerializeField] private UIWindowCaption m_WindowCaption;
	
	[SerializeField] private UILabel m_LevelLabel;
	
	[SerializeField] private UILabel m_DescriptionLabel;
	
	[SerializeField] private UIResourceWidget m_ContractResource;
	
	[SerializeField] private UITimer m_ContractTimer;
	
	[SerializeField] private UILabel m_ResearchMessageLabel;
	
	[SerializeField] private UILabel m_UpgradeMessage1Label;
	
	[SerializeField] private UILabel m_UpgradeMessage2Label;
	
	[SerializeField] private UILabel m_UpgradeMessage3Label;
	
	[SerializeField] private UIBaseButton m_ResearchButton;
	
	[SerializeField] private UIBaseButton m_UpgradeButton;
	
	[SerializeField] private UIBaseButton m_CloseButton;
	
	[SerializeField] private GameObject m_UpgradeAvailableContent;
	
	[SerializeField] private GameObject m_UpgradeNotAvailableContent;
	
	[SerializeField] private UIBaseImage m_QuarterImage;
	
	/// <summary>
	/// Time.time after which Update refreshes next. It starts at 0, so the first Update refreshes
	/// at once.
	/// </summary>
	private float						m_NextRefreshTime;
	
	// ========================================================================
	// Methods
	// ========================================================================
	// ========================================================================
	/// <summary>
	/// Called after window has been opened
	/// </summary>
	// ========================================================================
	protected override void OnOpened(object contextObject)
	{
		base.OnOpened(contextObject);
		
		// The context must be a ContextData holding a quarter, since every line below reads
		// Quarter without a null check.
		ContextData context = contextObject as ContextData;
		Quarter = context.m_Quarter;

		WindowCaption.text = LocMan.GetStr(Quarter.m_item.m_itemNameKey);
		DescriptionLabel.text = LocMan.GetStr(Quarter.m_item.m_itemDescriptionKey);
		// Set here for the first frame and rewritten on every RefreshContent, so a level change
		// while open is picked up.
		LevelLabel.text = LocMan.GetStrFormat("basic_level", Quarter.m_item.m_itemLevel);
		
		// Timer properties
		ContractTimer.CaptionLabel.text = LocMan.GetStr("science_quarter_timer_caption");
		// Starts at zero. RefreshContent, called at the end of this method, replaces it with the
		// active contract's remaining time when there is one.
		ContractTimer.UpdateTime(0);

		// Research and upgrade messages
		ResearchMessageLabel.text = LocMan.GetStr("science_quarter_research_text");
		// Shows the next level number: a quarter at level 2 gives 3.
		UpgradeMessage1Label.text = LocMan.GetStrFormat("science_quarter_upgrade2_text", Quarter.m_item.m_itemLevel + 1);
		UpgradeMessage2Label.text = LocMan.GetStr("science_quarter_upgrade_text");
		UpgradeMessage3Label.text = LocMan.GetStr("science_quarter_max_upgrade_text");
		
		// Buttons
		ResearchButton.CaptionLabel.text = LocMan.GetStr("science_quarter_research_btn");
		UpgradeButton.CaptionLabel.text = LocMan.GetStr("start_upgrade");

		// Levels below 3 get one quarter picture and levels 3 and above the other. Level 2 takes
		// the first branch, level 3 the second.
		if (Quarter.m_item.m_itemLevel < 3)
		{
			m_QuarterImage.TextureId = 413;
		}
		else
		{
			m_QuarterImage.TextureId = 3621;
		}
		
		// Subscribe events
		ResearchButton.OnButtonClick += OnResearchButtonClicked;
		UpgradeButton.OnButtonClick += OnUpgradeButtonClicked;
		// Handlers are attached on each open; the window does not detach them in the shown code.
		CloseButton.OnButtonClick += OnCloseButtonClicked;
		
		// Refresh widgets
		RefreshContent();
		// RefreshContractInfo runs only here, so the reward stays as first shown while the window
		// is open. RefreshContent repeats from Update.
		RefreshContractInfo();
	}

	// ========================================================================
	protected override void OnFocused()
	{
		base.OnFocused();

		// Refreshes first so the panels are current whenever the window regains focus.
		RefreshContent();
		
		// Close myself if someone started upgrading quarter
		if (Quarter.State != QuarterState.Working)
		{
			// Any state other than Working closes the window, such as an upgrade started from the
			// upgrade window this one opens.
			Close();
		}
	}
	
	// ========================================================================
	/// <summary>
	/// Plays sound on window open
	/// </summary>
	// ========================================================================
	protected override void PlaySoundOnOpen()
	{
		// Play my open sound
		SoundManager.Instance.PlaySound("sfx_016");
	}

	// ========================================================================
	void Update()
	{
		// Update timer properties every several seconds
		if (Time.time >= m_NextRefreshTime)
		{
			RefreshContent();
			
			// The next refresh is scheduled from the current time, so a long frame delays later
			// refreshes rather than causing catch-up calls. For example, a refresh at 10.4 s sets
			// the next for 11.4 s.
			m_NextRefreshTime = Time.time + REFRESH_CONTENT_INTERVAL;
		}
	}
	
	// ========================================================================
	void RefreshContent()
	{
		// Update labels
		LevelLabel.text = LocMan.GetStrFormat("basic_level", Quarter.m_item.m_itemLevel);
		UpgradeMessage1Label.text = LocMan.GetStrFormat("science_quarter_upgrade2_text", Quarter.m_item.m_itemLevel + 1);

		// Timer
		Contract contract = Quarter.ActiveContract;
		// With no active contract the timer shows zero.
		if (contract != null)
		{
			ContractTimer.UpdateTime(contract.RemainingTime);
		}
		else
		{
			ContractTimer.UpdateTime(0);
		}

		// Same for the button and content panels
		UpgradeButton.gameObject.SetActive(Quarter.HasUpgrade);
		UpgradeAvailableContent.SetActive(Quarter.HasUpgrade);
		UpgradeNotAvailableContent.SetActive(!Quarter.HasUpgrade);
	}
	
	// ========================================================================
	void RefreshContractInfo()
	{
		// Obtain contract for quarter
		ContractItem contractItem = PrefabData<ItemManager>.Instance.GetItem(Quarter.ContractItemId) as ContractItem;

		// Show icon and text for contract reward item
		ContractResource.DisplayContractReward(contractItem, "+");
	}
	
	// ========================================================================
	void OnCloseButtonClicked(UIBaseControl sender)
	{
		Close();
	}

	// ========================================================================
	void OnUpgradeButtonClicked(UIBaseControl sender)
	{
		UpgradeQuarter();
	}
	
	// ========================================================================
	void OnResearchButtonClicked(UIBaseControl sender)
	{
		// Closes first, then opens the research window with a new, empty context.
		Close();
		
		// Open Research window
		UIResearchWindow.ContextData contextData = new UIResearchWindow.ContextData();
		WindowsManager.Instance.OpenWindow("UIResearchWindow", contextData, true, false);
	}

	// ========================================================================
	void UpgradeQuarter()
	{
		// At max level only a message is shown and no window opens.
		if (!Quarter.HasUpgrade)
		{
			UiUtility.ShowMessage(LocMan.GetStr("cannot_upgrade_quarter_max_level"));
			return;
		}

		// Check admin level
		if (!Tools.CheckAdministrationLevelForQuarterUpgrade(Quarter))
		{
			// When the administration level check fails, the method simply returns.
			return;
		}

		// The quarter itself is passed as the context object of the upgrade window.
		WindowsManager.Instance.OpenWindow("UIScienceQuarterUpgradeWindow", Quarter, false, false);
	}

	// ========================================================================
	/// <summary>
	/// Method for interactive Tutorial
	/// Find widget by string tag and returns GameObject with this widget
	/// All tags root in "TutorialController"
	/// If not found return null
	/// Every inheritors realize 
	/// </summary>
	/// <param name="tag">
	/// A <see cref="System.String"/>
	/// </param>
	/// <returns>
	/// A <see cref="GameObject"/>
	/// </returns>
	// ========================================================================
	public override GameObject LocateWidget(string tag)
	{
		// Tags RESOURCE, CLOSE and RESEARCH map to this window's widgets; any other tag is
		// resolved by the base window.
		if (tag == "RESOURCE")
		{
			return ContractResource.gameObject;
		}
		else if (tag == "CLOSE")
		{
			return CloseButton.gameObject;
		}
		else if (tag == "RESEARCH")
		{
			return ResearchButton.gameObject;
		}
		else
		{
			return base.LocateWidget(tag);
		}
	}
}
