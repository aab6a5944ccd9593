using System;
using UnityEngine;

// The settings drawer of the bottom HUD: opens and closes, and holds the screenshot button.
public class SettingsPanel : MonoBehaviour
{
	public UIBaseButton m_scrshotButton;

	public event Action<SettingsPanel, bool> OpenedChanged;

	public bool IsOpened { get; private set; }

	private void Awake()
	{
		if (m_scrshotButton != null)
		{
			m_scrshotButton.OnButtonClick += OnScreenshotButtonClick;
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
}
