/*
 * Presents a newly obtained transport item: its name as the caption, its image and its
 * description. The action button shares the purchase or just closes. The caption on that button
 * follows two sharing flags and is refreshed whenever the player's flag changes, and the action
 * content is moved sideways when app sharing is on. OnClosed removes the sharing handler.
 * LocateWidget exposes the close button under the tag "CLOSE".
 */
using AndaForceUtils.Data.Extension;
using AndaForceUtils.Enumerations;
using UnityEngine;

public class UINewTransportWindow : UIBaseWindow, ITestScriptEntity
{
	public class ContextData : WindowContext
	{
		public TransportItem m_TransportItem;

		/// <summary>
		/// A context counts as valid only when it carries a transport item.
		/// </summary>
		public override bool IsValid()
		{
			return m_TransportItem != null;
		}
	}

	[SerializeField]
	private UIWindowCaption m_WindowCaption;
	[SerializeField]
	private UIBaseImage m_MainImage;
	[SerializeField]
	private UILabel m_DescriptionLabel;
	[SerializeField]
	private UIBaseButton m_ActionButton;
	[SerializeField]
	private UIBaseButton m_CloseButton;

	[SerializeField]
	private Transform m_ActionContent;

	/// <summary>
	/// The action content goes to the first position when app sharing is off. When app sharing is
	/// on, it goes to the second, 70 units further right at the same height.
	/// </summary>
	private static readonly Vector3 ACTION_CONTENT_POSITON_1 = new Vector3(0f, -340f);
	private static readonly Vector3 ACTION_CONTENT_POSITON_2 = new Vector3(70f, -340f);
	public UIWindowCaption WindowCaption { get { return m_WindowCaption; } }
	public UIBaseImage MainImage { get { return m_MainImage; } }
	public UILabel DescriptionLabel { get { return m_DescriptionLabel; } }
	public UIBaseButton ActionButton { get { return m_ActionButton; } }
	public UIBaseButton CloseButton { get { return m_CloseButton; } }

	public Transform ActionContent { get { return m_ActionContent; } }

	public TransportItem EngineItem { get; private set; }

	protected override void OnOpened(object contextObject)
	{
		base.OnOpened(contextObject);

		// Expects a ContextData with m_TransportItem set, because the item is used without a
		// check.
		var context = contextObject as ContextData;
		EngineItem = context.m_TransportItem;
		WindowCaption.text = LocMan.GetStr(EngineItem.m_itemNameKey);
		MainImage.TextureId = EngineItem.m_itemId;
		DescriptionLabel.text = LocMan.GetStr(EngineItem.m_itemDescriptionKey);

		RefreshActionButton();
		if (FacebookManager.Instance.AppSharingEnabled)
		{
			ActionContent.localPosition = ACTION_CONTENT_POSITON_2;
		}
		else
		{
			ActionContent.localPosition = ACTION_CONTENT_POSITON_1;
		}

		// Keeps the action caption in step with the player's sharing flag while the window is
		// open.
		FacebookManager.Instance.PlayerSharingEnabledChangeEvent += OnSharingChange;
		ActionButton.OnButtonClick += OnActionButtonClicked;
		CloseButton.OnButtonClick += OnCloseButtonClicked;
	}

	protected override void OnClosed()
	{
		base.OnClosed();
		// The manager instance is null-checked before unsubscribing, so closing does not depend on
		// the manager still being there.
		var fb = FacebookManager.Instance;
		if (fb != null)
		{
			fb.PlayerSharingEnabledChangeEvent -= OnSharingChange;
		}
	}

	private void OnSharingChange(bool sharingEnabled)
	{
		RefreshActionButton();
	}

	private void OnCloseButtonClicked(UIBaseControl sender)
	{
		this.Close();
	}

	private void OnActionButtonClicked(UIBaseControl sender)
	{
		// Shares a purchase story for EngineItem when the player flag is set, then always closes.
		if (FacebookManager.Instance.PlayerSharingEnabled)
		{
			FacebookGraphStory graphStory = FacebookGraphStoryBuilder.BuildTransportPurchase(EngineItem);
			FacebookManager.Instance.ShareGraphStory(graphStory, true);
		}
		Close();
	}

	#region ITestScript implementation
	private void RefreshActionButton()
	{
		// Both the app flag and the player flag must be on for the share caption. If either is
		// off, the button reads as close.
		if (FacebookManager.Instance.AppSharingEnabled && FacebookManager.Instance.PlayerSharingEnabled)
		{
			ActionButton.Caption = LocMan.GetStr("share_label");
		}
		else
		{
			ActionButton.Caption = LocMan.GetStr("button_close");
		}
	}

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		switch (componentIdentifier)
		{
			case ComponentId.ButtonClose:
				m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
		}
		return false;
	}

	/// <summary>
	/// "CLOSE" resolves to the close button's GameObject. Every other tag falls back to the base
	/// window's lookup.
	/// </summary>
	public override GameObject LocateWidget(string tag)
	{
		if (tag == "CLOSE")
		{
			return CloseButton.gameObject;
		}
		return base.LocateWidget(tag);
	}
	#endregion
}
