/*
 * Guides the player in two steps: first a pointer on the settings button, then, once the settings
 * panel is open, a pointer on m_HighlightButton. Progress is driven by the panel's OpenedChanged
 * event. The listener is dropped when the first pointer is removed or times out, when the second
 * pointer is removed, when the panel closes, and in Terminate. Every subscription is preceded by
 * an unsubscribe, so the handler is never attached twice.
 */
using System;
using UnityEngine;

public class ActionHighlightSettings : BaseAction
{
    public UIBaseButton m_HighlightButton;

    private void Awake()
    {
    }

    /// <summary>
    /// Accepts every event, and Awake leaves GlobalEvent unset, so this action starts on whatever
    /// event the queue offers it.
    /// </summary>
    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        return true;
    }

    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);
        if (!GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.IsOpened)
        {
            UIHighlightPointer.Pointer pointer = GUIManager.Instance.m_Pointer.ShowPointer(GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsButton.transform, Vector3.zero, GUIManager.Instance.m_InterfaceCamera, this, 5f);
            // If the first pointer is removed or times out, the panel listener is dropped, so
            // opening the panel afterwards shows no second pointer.
            pointer.OnRemoved += new Action(this.OnGuideRemoved);
            pointer.OnTimeEnd += new Action(this.OnGuideTimeEnd);
            GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.OpenedChanged -= new Action<SettingsPanel, bool>(this.OnOpenSettingPanel);
            GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.OpenedChanged += new Action<SettingsPanel, bool>(this.OnOpenSettingPanel);
        }
        else
        {
            // If the panel is already open, the first step is skipped by calling the handler as if
            // the panel had just opened.
            this.OnOpenSettingPanel(null, true);
        }
        base.StartAutoFinish(5f);
    }

    private void OnGuideTimeEnd()
    {
        GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.OpenedChanged -= new Action<SettingsPanel, bool>(this.OnOpenSettingPanel);
    }

    private void OnGuideRemoved()
    {
        GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.OpenedChanged -= new Action<SettingsPanel, bool>(this.OnOpenSettingPanel);
    }

    /// <summary>
    /// Hides the pointer shown for this action first, so the settings-button pointer never stays
    /// beside the second one.
    /// </summary>
    private void OnOpenSettingPanel(SettingsPanel arg1, bool arg2)
    {
        GUIManager.Instance.m_Pointer.HidePointer(this);
        if (arg2)
        {
            UIHighlightPointer.Pointer pointer = GUIManager.Instance.m_Pointer.ShowPointer(this.m_HighlightButton.transform, Vector3.zero, GUIManager.Instance.m_InterfaceCamera, this, 5f);
            pointer.OnRemoved += new Action(this.OnGuideRemoved);
            // Keeping the listener attached lets a later panel close reach the branch below, which
            // hides the second pointer and stops listening.
            GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.OpenedChanged -= new Action<SettingsPanel, bool>(this.OnOpenSettingPanel);
            GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.OpenedChanged += new Action<SettingsPanel, bool>(this.OnOpenSettingPanel);
        }
        else
        {
            GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.OpenedChanged -= new Action<SettingsPanel, bool>(this.OnOpenSettingPanel);
        }
    }

    private void HandleOnWindowOpen(UIBaseWindow obj)
    {
        GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.OpenedChanged -= new Action<SettingsPanel, bool>(this.OnOpenSettingPanel);
    }

    public override void Terminate()
    {
        base.Terminate();
        // Dropping the listener here stops the panel from calling into a terminated action.
        GUIManager.Instance.BottomHudPanel.LeftPanel.m_SettingsPanel.OpenedChanged -= new Action<SettingsPanel, bool>(this.OnOpenSettingPanel);
    }
}
