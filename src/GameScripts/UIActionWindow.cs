/*
 * Shows a confirm/cancel dialog whose texts and callbacks come from a ContextData passed on open.
 * OnOpened copies the strings into whichever labels are assigned and hooks the three buttons. Each
 * button handler records a DialogResult and closes the window. OnClosed then runs m_Action for Ok
 * or m_CancelAction otherwise, then m_DialogCallback with the result, then m_CloseAction.
 * CallEvent lets test scripts press the buttons by sending them a message named after the event
 * id.
 */
using System;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

public class UIActionWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField] UILabel m_WindowTitleLabel;
    [SerializeField] UILabel m_ButtonTitleLabel;
    [SerializeField] UILabel m_CancelButtonTitleLabel;
    [SerializeField] UILabel m_MessageLabel;
    [SerializeField] UIBaseButton m_CloseButton;
    [SerializeField] UIBaseButton m_ActionButton;
    [SerializeField] UIBaseButton m_CancelButton;
    private ContextData m_ContextData;
    private DialogResult m_DialogResult;

    protected override void OnOpened(object context)
    {
        base.OnOpened(context);
        // Callers must pass a ContextData: the as cast gives null for any other object, and the
        // lines below and OnClosed read its fields directly.
        m_ContextData = context as ContextData;
        // Each label and button is optional; an unassigned one is simply skipped.
        if (m_WindowTitleLabel)
        {
            m_WindowTitleLabel.text = m_ContextData.m_WindowTitle;
        }

        if (m_ButtonTitleLabel)
        {
            m_ButtonTitleLabel.text = m_ContextData.m_ButtonTitle;
        }

        if (m_CancelButtonTitleLabel)
        {
            m_CancelButtonTitleLabel.text = m_ContextData.m_CancelButtonTitle;
        }

        if (m_MessageLabel)
        {
            m_MessageLabel.text = m_ContextData.m_Message;
        }

        if (m_CloseButton)
        {
            m_CloseButton.OnButtonClick += OnCloseButtonClicked;
        }

        if (m_ActionButton)
        {
            m_ActionButton.OnButtonClick += OnActionButtonClicked;
        }

        if (m_CancelButton)
        {
            m_CancelButton.OnButtonClick += OnCancelButtonClicked;
        }
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        // The action queue is cancelled before any of the context callbacks run.
        ActionQueue.CancelActionQueue();
        // m_DialogResult starts as Cancel, the enum's zero value, so a close that did not come
        // from the action button runs the cancel action.
        if (m_DialogResult == DialogResult.Ok)
        {
            if (m_ContextData.m_Action != null)
            {
                m_ContextData.m_Action();
            }
        }
        else
        {
            if (m_ContextData.m_CancelAction != null)
            {
                m_ContextData.m_CancelAction();
            }
        }
        // The dialog callback and the close action run for both outcomes, after the
        // outcome-specific action.
        if (m_ContextData.m_DialogCallback != null)
        {
            m_ContextData.m_DialogCallback(m_DialogResult);
        }
        if (m_ContextData.m_CloseAction != null)
        {
            m_ContextData.m_CloseAction();
        }
    }

    /// <summary>
    /// The close button gives the same Cancel result as the cancel button.
    /// </summary>
    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        m_DialogResult = DialogResult.Cancel;
        Close();
    }

    private void OnCancelButtonClicked(UIBaseControl sender)
    {
        m_DialogResult = DialogResult.Cancel;
        Close();
    }

    private void OnActionButtonClicked(UIBaseControl sender)
    {
        m_DialogResult = DialogResult.Ok;
        Close();
    }


    #region ITestScriptEntity Members

    /// <summary>
    /// Sends the chosen button a Unity SendMessage named by the event's string value, which calls
    /// the method of that name on the button's components.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonOk)
        {
            m_ActionButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        if (componentIdentifier == ComponentId.ButtonCancel)
        {
            m_CancelButton.SendMessage(eventIdentifier.GetStringValue());
            return true;
        }

        if (componentIdentifier == ComponentId.ButtonClose)
        {
            m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
        }
        return false;
    }

    #endregion

    public enum DialogResult
    {
        Cancel,
        Ok
    }

    /// <summary>
    /// Any Action left null is skipped in OnClosed.
    /// </summary>
    public class ContextData
    {
        public string m_WindowTitle;
        public string m_ButtonTitle;
        public string m_CancelButtonTitle;
        public string m_Message;
        public Action m_Action;
        public Action m_CloseAction;
        public Action m_CancelAction;
        public Action<DialogResult> m_DialogCallback;
    }
}
