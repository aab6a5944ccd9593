/*
 * Announces a finished research. It shows the research's name and image, adds a character, and
 * offers up to three buttons: go to the research in the research window, jump to what the research
 * unlocks, or close. OnOpened gets the redirect target from ResearchUtility and stores it in the
 * redirect button's UserData. The button is shown only when a target exists, and its click handler
 * branches on the target's type.
 */
using AndaForceUtils.Data.Extension;
using AndaForceUtils.Enumerations;
using UnityEngine;

public class UINewResearchWindow : UIBaseWindow, ITestScriptEntity
{
	public class ContextData : WindowContext
	{
		public Research m_Research;

		/// <summary>
		/// A context counts as valid only when it carries a research.
		/// </summary>
		public override bool IsValid()
		{
			return m_Research != null;
		}
	}

	[SerializeField]
	private UIWindowCaption m_WindowCaption;
	[SerializeField]
	private UILabel m_NameLabel;
	[SerializeField]
	private UILabel m_MessageLabel;
	[SerializeField]
	private UIBaseImage m_MainImage;

	[SerializeField]
	private Transform m_ButtonsContainer;

	[SerializeField]
	private UIBaseButton m_ResearchRedirectButton;
	[SerializeField]
	private UIBaseButton m_RedirectButton;
	[SerializeField]
	private UIBaseButton m_CloseButton;

	[SerializeField]
	private Transform m_CharacterContainer;

	public UIWindowCaption WindowCaption { get { return m_WindowCaption; } }
	public UILabel NameLabel { get { return m_NameLabel; } }
	public UILabel MessageLabel { get { return m_MessageLabel; } }
	public UIBaseImage MainImage { get { return m_MainImage; } }

	public Transform ButtonsContainer { get { return m_ButtonsContainer; } }

	public UIBaseButton ResearchRedirectButton { get { return m_ResearchRedirectButton; } }
	public UIBaseButton RedirectButton { get { return m_RedirectButton; } }
	public UIBaseButton CloseButton { get { return m_CloseButton; } }

	public Transform CharacterContainer { get { return m_CharacterContainer; } }

	/// <summary>
	/// Set from the context on every open. The redirect handlers use it later.
	/// </summary>
	public Research Research { get; private set; }

	protected override void OnOpened(object contextObject)
	{
		base.OnOpened(contextObject);

		// Expects a ContextData with m_Research set, because both values are dereferenced without
		// a check.
		var context = contextObject as ContextData;
		Research = context.m_Research;

		WindowCaption.text = LocMan.GetStr("research_completed_title");
		NameLabel.text = LocMan.GetStr(Research.Item.m_itemNameKey);
		MainImage.TextureId = Research.Item.m_itemId;
		// Builds a full character inside CharacterContainer from the fixed id 489.
		CharacterUtility.CreateCharacterFull(CharacterContainer, 489);

		MessageLabel.text = LocMan.GetStr("research_completed_craft_text");
		ResearchRedirectButton.Caption = LocMan.GetStr("research_completed_research_btn");
		RedirectButton.Caption = LocMan.GetStr("show_btn");

		RedirectButton.UserData = ResearchUtility.GetRedirectFromResearchTarget(Research);
		// A null target hides the redirect button, so only research and close remain.
		RedirectButton.gameObject.SetActive(RedirectButton.UserData != null);

		// Runs after the redirect button is shown or hidden, and spaces the container's children
		// 340 units apart along x.
		ButtonsContainer.ArrangeChildren(new Vector3(340f, 0f), true, true);

		ResearchRedirectButton.OnButtonClick += OnResearchRedirectButtonClicked;
		RedirectButton.OnButtonClick += OnRedirectButtonClicked;
		CloseButton.OnButtonClick += OnCloseButtonClicked;
	}

	#region Overrides

	protected override void PlaySoundOnOpen()
	{
		SoundManager.Instance.PlaySound("sfx_021");
	}

	#endregion

	private void OnRedirectButtonClicked(UIBaseControl sender)
	{
		var target = RedirectButton.UserData;

		// A TransportItem target closes this window and opens the craft window focused on that
		// item's id. A TransportEngine target closes every window and starts the
		// engine-modification guide for this research. Any other target, or null, does nothing.
		if (target is TransportItem)
		{
			Close();

			var data = new UICraftWindow.ContextData();
			data.m_FocusItemId = (target as TransportItem).m_itemId;
			WindowsManager.Instance.OpenWindow("UICraftWindow", data, true, false);
		}
		else if (target is TransportEngine)
		{
			WindowsManager.Instance.CloseAllWindows();
			Guide.InstallEngineModificationByReserch(Research);
		}
	}

	private void OnResearchRedirectButtonClicked(UIBaseControl sender)
	{
		Close();
		// Reads the research back from the base WindowContext instead of the Research property.
		// Focusing the research window on its id with the pointer flag off opens that research
		// without the pointer.
		var currentResearch = (WindowContext as UINewResearchWindow.ContextData).m_Research;
		var researchId = currentResearch.Item.m_itemId;
		var data = new UIResearchWindow.ContextData();
		data.m_FocusResearchItemId = researchId;
		data.m_FocusShowPointerFlag = false;
		WindowsManager.Instance.OpenWindow("UIResearchWindow", data, true, false);
	}

	private void OnCloseButtonClicked(UIBaseControl sender)
	{
		this.Close();
	}

	#region ITestScriptEntity implementation

	/// <summary>
	/// Only the close button is reachable. The event id's string value is sent to its GameObject,
	/// and the result says whether the component was handled.
	/// </summary>
	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		bool eventCalled = false;
		switch (componentIdentifier)
		{
			case ComponentId.ButtonClose:
				m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
				eventCalled = true;
				break;
		}
		return eventCalled;
	}

	#endregion
}
