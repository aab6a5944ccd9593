/*
 * A simple info window that closes from its close button or a click on the screen plane, and lets
 * test scripts press OK through CallEvent.
 */
using LorvoRiaUtils.Enumerations;
using UnityEngine;

public class UIMapEventInfoWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_closeButton;
    [SerializeField]
    private UIBaseButton m_screenPlane;

    protected override void OnOpened(object contextObj       ) 
    {
        m_closeButton.OnButtonClick += OnCloseButtonClicked;
        // A click on the screen plane closes the window exactly like the close button.
        m_screenPlane.OnButtonClick += OnCloseButtonClicked;
    }

    private void OnCloseButtonClicked(UIBaseControl obj) 
    {
        Close();
    }

    /// <summary>
    /// Only ComponentId.ButtonOk is handled: the event name is sent as a Unity message to the close
    /// button and true is returned. Any other id returns false.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId) 
    {
        if (componentIdentifier == ComponentId.ButtonOk) {
            m_closeButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }
        return false;
    }
}
