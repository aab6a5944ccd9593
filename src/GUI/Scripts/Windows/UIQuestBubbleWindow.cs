/*
 * Goes through the plot quest list on the left HUD and shows the bubble of each item whose bubble
 * hasn't been shown yet, one at a time. Each release of the action button hides the current bubble
 * and moves on to the next. The window closes when no unshown bubble is left or when GUIManager's
 * m_QuestBubblesLock is set, and closing hides every plot quest bubble.
 */
using LorvoRiaUtils.Enumerations;
using DG.Tweening;
using System.Linq;
using UnityEngine;

public class UIQuestBubbleWindow : UIBaseWindow, ITestScriptEntity
{
    [SerializeField]
    private UIBaseButton m_ActionButton;

    private UIQuestItem m_ActiveQuestItem;

    protected override void OnOpened(object context)
    {
        base.OnOpened(context);

        // Setup waits 0.1 s and is invoked by method name, so renaming DeferredInit breaks it
        // without any compile error.
        Invoke("DeferredInit", 0.1f);
    }

    private void DeferredInit()
    {
        // The window may have been closed during the delay; in that case the button is not hooked
        // and no bubble is shown.
        if (State == WindowState.Opened || State == WindowState.OpenedAndFocused)
        {
            m_ActionButton.OnButtonPress += OnActionButtonClicked;
            ShowNextBubble();
        }
    }

    protected override void OnClosed()
    {
        foreach (UIQuestItem item in GUIManager.Instance.LeftHud.QuestPanel.PlotQuestList.Items)
        {
            item.HideBubble(false);
        }

        base.OnClosed();
    }

    private void ShowNextBubble()
    {
        if (GUIManager.Instance.m_QuestBubblesLock == false)
        {
            // Takes the first item in list order whose bubble was never shown.
            m_ActiveQuestItem = GUIManager.Instance.LeftHud.QuestPanel.PlotQuestList.Items.FirstOrDefault(q => q.WasBubbleShown == false);
            if (m_ActiveQuestItem != null)
            {
                m_ActiveQuestItem.ShowBubble();
            }
            else
            {
                Close();
            }
        }
        else
        {
            Close();
        }
    }

    private void OnActionButtonClicked(UIBaseControl sender, bool isDown)
    {
        // Only the release (isDown false) advances, so one press-and-release moves exactly one
        // bubble.
        if (isDown == false)
        {
            if (m_ActiveQuestItem != null)
            {
                m_ActiveQuestItem.HideBubble(false);
            }

            ShowNextBubble();
        }
    }

    #region ITestScriptEntity

    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        if (componentIdentifier == ComponentId.ButtonClose)
        {
            // Test hook that sends the action button's press message with false, i.e. a release;
            // any component id other than ButtonClose returns false.
            m_ActionButton.SendMessage(UIEventId.OnPress.GetStringValue(), false);

            return true;
        }

        return false;
    }

    #endregion
}
