/*
 * Points an arrow at a configured button for any event, unless a window is already active. After a
 * short wait it shows a five-second pointer and subscribes to the button's click. The pointer is
 * hidden on the first click or on Terminate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Указывает стрелочкой на кнопку
/// </summary>
public class ActionHighlightGuiButton : BaseAction
{
    public UIBaseButton m_Button;

    public List<UIHighlightPointer.Pointer> m_GuideObjects = new List<UIHighlightPointer.Pointer>();

    public override bool CheckEvent(GlobalEvent globalEvent, object context)
    {
        return true;
    }
    public override void StartAction(GlobalEvent globalEvent, object context)
    {
        base.StartAction(globalEvent, context);

        // With a window open the action returns here without scheduling its finish.
        if (WindowsManager.Instance.ActiveWindow != null)
            return;

        StartCoroutine(DelayStartAction());
    }

    private IEnumerator DelayStartAction()
    {
        // Waits 0.3 s and then until the end of the frame. Every existing pointer is removed
        // first, so only this pointer remains.
        yield return new WaitForSeconds(0.3f);
        yield return new WaitForEndOfFrame();

        GUIManager.Instance.m_Pointer.RemoveAllPointers();
        m_GuideObjects.Add(
            GUIManager.Instance.m_Pointer.ShowPointer(m_Button.transform, Vector3.zero, GUIManager.Instance.m_InterfaceCamera, this, 5.0f));
        m_Button.OnButtonClick += OnButtonClick;

        StartAutoFinish(5f);
    }

    void OnButtonClick(UIBaseControl obj)
    {
        // The handler unsubscribes first, so a second click does nothing.
        m_Button.OnButtonClick -= OnButtonClick;
        foreach (var item in m_GuideObjects)
            GUIManager.Instance.m_Pointer.HideSelectedPointer(item);
    }

    public override void Terminate()
    {
        base.Terminate();
        m_Button.OnButtonClick -= OnButtonClick;
        foreach (var item in m_GuideObjects)
            if (item != null)
                GUIManager.Instance.m_Pointer.HideSelectedPointer(item);
    }
}
