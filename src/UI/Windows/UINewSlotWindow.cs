/*
 * Tells the player that a new transport slot is open, for the transport type given in a Context.
 * SetContext picks the image, caption and text for Air, Water or Train. The start button opens the
 * craft window at the matching section. OnOpened hooks the two buttons before it checks the
 * context, and closes the window at once when no Context was passed. OnClosed unhooks both
 * buttons.
 */
using AndaForceUtils.Data.Extension;
using AndaForceUtils.Enumerations;
using UnityEngine;

public class UINewSlotWindow : UIBaseWindow, ITestScriptEntity
{
	public class Context
	{
		/// <summary>
		/// Train is the default, so a Context created without setting this field opens the train
		/// variant.
		/// </summary>
		public TransportType m_TransportType = TransportType.Train;
	}

	[SerializeField]
	private UIBaseButton m_CloseButton;
	[SerializeField]
	private UIWindowCaption m_WindowCaption;
	[SerializeField]
	private UIBaseButton m_StartButton;
	[SerializeField]
	private UIBaseImagePlus m_Image;
	[SerializeField]
	private UILabel m_LabelText;

	/// <summary>
	/// Copied from the Context in OnOpened. SetContext and OnStartButtonClick both branch on it.
	/// </summary>
	private TransportType m_TransportType = TransportType.Train;

	private void SetContext()
	{
		// All three cases use the same caption key and differ only in texture and text. Any other
		// type leaves the image and labels unchanged.
		switch (m_TransportType)
		{
			case TransportType.Air:
				m_Image.TextureId = 990008;
				m_WindowCaption.text = LocMan.GetStr("new_slot_window_caption");
				m_LabelText.text = LocMan.GetStr("new_slot_window_text_air");
				break;
			case TransportType.Water:
				m_Image.TextureId = 990005;
				m_WindowCaption.text = LocMan.GetStr("new_slot_window_caption");
				m_LabelText.text = LocMan.GetStr("new_slot_window_text_water");
				break;
			case TransportType.Train:
				m_Image.TextureId = 990003;
				m_WindowCaption.text = LocMan.GetStr("new_slot_window_caption");
				m_LabelText.text = LocMan.GetStr("new_slot_window_text_train");
				break;
		}

		// Runs for every type, so the image always ends up at 256 by 256 whichever case matched.
		m_Image.transform.localScale = new Vector3(256f, 256f, 1f);
	}

	protected override void OnOpened(object context)
	{
		m_StartButton.OnButtonClick += OnStartButtonClick;
		m_CloseButton.OnButtonClick += OnCloseButtonPressed;

		var windowContext = context as Context;
		// A context of the wrong type closes the window right after the handlers are attached, and
		// the image and labels are not updated.
		if (windowContext == null)
		{
			Close();
			return;
		}
		m_TransportType = windowContext.m_TransportType;
		SetContext();
	}

	protected override void OnClosed()
	{
		m_StartButton.OnButtonClick -= OnStartButtonClick;
		m_CloseButton.OnButtonClick -= OnCloseButtonPressed;
	}

	private void OnCloseButtonPressed(UIBaseControl obj)
	{
		Close();
	}

	private void OnStartButtonClick(UIBaseControl obj)
	{
		Close();
		var context = new UICraftWindow.ContextData();
		// Maps the transport type to the craft window section with the same name. For any other
		// type the section keeps the ContextData default.
		switch (m_TransportType)
		{
			case TransportType.Air:
				context.m_FocusWindowSection = UICraftWindow.WindowSection.Air;
				break;
			case TransportType.Water:
				context.m_FocusWindowSection = UICraftWindow.WindowSection.Water;
				break;
			case TransportType.Train:
				context.m_FocusWindowSection = UICraftWindow.WindowSection.Train;
				break;
		}

		WindowsManager.Instance.OpenWindow("UICraftWindow", context, true, false);
	}

	#region ITestScriptEntity implementation

	/// <summary>
	/// Only the close button is reachable, through a message named by the event id's string value.
	/// Other component ids return false.
	/// </summary>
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

	#endregion
}
