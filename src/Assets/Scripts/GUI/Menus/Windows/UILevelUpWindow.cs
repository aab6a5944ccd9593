using LorvoRiaUtils.Enumerations;
using UnityEngine;

// Tells the player the level reached (the context: the new level).
public class UILevelUpWindow : UIBaseWindow, ITestScriptEntity, IDefaultButtonContainer
{
	[SerializeField]
	private UIBaseButton m_CloseButton;

	[SerializeField]
	private UIBaseButton m_OkButton;

	[SerializeField]
	private UILabel m_LevelLabel;

	[SerializeField]
	private UILabel m_MessageLabel;

	public int Level { get; private set; }

	// the tutorials' default button: OK
	public UIBaseButton DefaultButton
	{
		get { return m_OkButton; }
	}

	protected override void OnOpened(object context)
	{
		Level = context is int ? (int)context : PlayerProfileManager.Instance.PlayerLevel;
		if (m_LevelLabel != null)
		{
			m_LevelLabel.text = Level.ToString();
		}
		if (m_MessageLabel != null)
		{
			m_MessageLabel.text = LocMan.GetStrFormat("level_up_window_message", Level);
		}
		if (m_CloseButton != null)
		{
			m_CloseButton.OnButtonClick += OnCloseButtonClick;
		}
		if (m_OkButton != null)
		{
			m_OkButton.OnButtonClick += OnCloseButtonClick;
		}
	}

	protected override void OnClosed()
	{
		if (m_CloseButton != null)
		{
			m_CloseButton.OnButtonClick -= OnCloseButtonClick;
		}
		if (m_OkButton != null)
		{
			m_OkButton.OnButtonClick -= OnCloseButtonClick;
		}
	}

	private void OnCloseButtonClick(UIBaseControl sender)
	{
		Close();
	}

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId = 0)
	{
		if (componentIdentifier == ComponentId.ButtonClose || componentIdentifier == ComponentId.ButtonOk)
		{
			UIBaseButton button = componentIdentifier == ComponentId.ButtonOk && m_OkButton != null ? m_OkButton : m_CloseButton;
			if (button != null)
			{
				button.SendMessage(eventIdentifier.GetStringValue());
			}
			else
			{
				Close();
			}
			return true;
		}
		return false;
	}
}
