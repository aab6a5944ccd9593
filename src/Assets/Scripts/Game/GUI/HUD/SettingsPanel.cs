using System;
using UnityEngine;

// The settings drawer of the bottom HUD: opens and closes, and holds the screenshot and settings buttons.
public class SettingsPanel : MonoBehaviour
{
	public UIBaseButton m_scrshotButton;
	public UIBaseButton m_settingsButton;

	public event Action<SettingsPanel, bool> OpenedChanged;

	public bool IsOpened { get; private set; }

	private void Awake()
	{
		if (m_scrshotButton != null)
		{
			m_scrshotButton.OnButtonClick += OnScreenshotButtonClick;
		}
		if (m_settingsButton != null)
		{
			m_settingsButton.OnButtonClick += OnSettingsButtonClick;
		}
		gameObject.SetActive(IsOpened);
	}

	public void ToggleOpen()
	{
		IsOpened = !IsOpened;
		gameObject.SetActive(IsOpened);
		if (OpenedChanged != null)
		{
			OpenedChanged(this, IsOpened);
		}
	}

	private void OnScreenshotButtonClick(UIBaseControl sender)
	{
		ToggleOpen();
		GUIManager.Instance.TakeScreenshot();
	}

	private void OnSettingsButtonClick(UIBaseControl sender)
	{
		ToggleOpen();
		WindowsManager.Instance.OpenWindow("UISettingsWindow");
	}
}
