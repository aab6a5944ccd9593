/*
 * Shows a captured screenshot with close, save-to-gallery and share-to-Facebook buttons. The
 * Facebook button appears only on platforms where Facebook is available. OnOpened hooks the
 * buttons, each null-checked, and OnClosed unhooks them and clears the screenshot texture held by
 * GUIManager. Each save handler stores that texture, sends it on and closes the window. CallEvent
 * lets test scripts trigger the gallery button.
 */
using UnityEngine;
using LorvoRiaUtils.Enumerations;

public class UIScreenshotWindow : UIBaseWindow, ITestScriptEntity
{
	[SerializeField] private UIBaseButton m_closeButton;
	[SerializeField] private UIBaseButton m_saveToGalleryButton;
    [SerializeField] private UIBaseButton m_saveToFacebookButton;
    [SerializeField] private UILocalizeLabel m_windowText;
	
	private const float SAVE_TO_GALLERY_BUTTON_X = -147;

	protected override void OnOpened (object contextObject)
	{
		if (m_closeButton != null)
		{
			m_closeButton.OnButtonClick += OnCloseButtonClick;
		}
		if (m_saveToGalleryButton != null)
		{
			m_saveToGalleryButton.OnButtonClick += OnSaveToGallery;
		}
        if (m_saveToFacebookButton != null)
        {
            m_saveToFacebookButton.OnButtonClick += OnSaveToFacebook;
			m_saveToFacebookButton.gameObject.SetActive(FacebookManager.AVAILABLE_ON_CURRENT_PLATFORM);
        }

		// Without Facebook, the text key changes and the gallery button moves to x = -147, keeping
		// its y and z.
		if (!FacebookManager.AVAILABLE_ON_CURRENT_PLATFORM)
		{
			if (m_windowText != null)
			{
				m_windowText.StringKey = "window_screenshot_text_win";
			}
			
			RecalculateButtonsPosition();
		}
	}

	protected override void OnClosed ()
	{
		if (m_closeButton != null)
		{
			m_closeButton.OnButtonClick -= OnCloseButtonClick;
		}
		if (m_saveToGalleryButton != null)
		{
			m_saveToGalleryButton.OnButtonClick -= OnSaveToGallery;
		}
        if (m_saveToFacebookButton != null)
        {
            m_saveToFacebookButton.OnButtonClick -= OnSaveToFacebook;
        }
		
		// Drops the shared texture reference so it is not kept after the window closes.
		GUIManager.Instance.m_screenshot.m_texture = null;
	}

    private void OnCloseButtonClick(UIBaseControl obj)
    {
        Close();
    }

    private void OnSaveToGallery(UIBaseControl obj)
    {
        // The texture is read here, before Close, because OnClosed clears it.
        ScreenshotTools.SaveScreenshot(GUIManager.Instance.m_screenshot.m_texture, 90f);
        ScreenshotTools.SendScreenshotToGallery();
        Close();
    }

    private void OnSaveToFacebook(UIBaseControl obj)
    {
        ScreenshotTools.SaveScreenshot(GUIManager.Instance.m_screenshot.m_texture, 90f);
        ScreenshotTools.SendScreenshotToFacebook();
        Close();
    }

    public void ShowFacebookGuide()
    {
        BaseGuide facebookGuide = m_saveToFacebookButton.GetComponent<BaseGuide>();
        facebookGuide.ShowGuide();
    }

    public void ShowSaveGuide()
    {
        BaseGuide saveGuide = m_saveToGalleryButton.GetComponent<BaseGuide>();
        saveGuide.ShowGuide();
    }
	
	private void RecalculateButtonsPosition()
	{
		if (m_saveToGalleryButton != null)
		{
			m_saveToGalleryButton.transform.localPosition = 
				new Vector3(
					SAVE_TO_GALLERY_BUTTON_X, 
					m_saveToGalleryButton.transform.localPosition.y, 
					m_saveToGalleryButton.transform.localPosition.z
				);
		}
	}
	
	public sealed class Context
	{
	    public Texture2D m_screenshot;
	}

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        // Only ButtonSaveToGallery is handled: the event id's string value is sent as a message to
        // that button. Any other component returns false.
        switch (componentIdentifier)
        {
            case ComponentId.ButtonSaveToGallery:
                m_saveToGalleryButton.SendMessage(eventIdentifier.GetStringValue());
                break;
			default:
				return false;
        }

		return true;
    }
}
