/*
 * Pools clickable tutorial buttons that follow targets on screen and relays their clicks, and
 * slides a skip button into and out of view. Show reuses a button from the inactive stack or
 * builds a new one, and the Hide overloads return buttons to that stack. A click reaches
 * ButtonClicked, with the userdata given to Show, only while that button is active.
 * SkipButtonClicked fires for the serialized skip button once Start has subscribed to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;

public class TutorialButtonController : MonoBehaviour
{
    [SerializeField]private Transform m_SkipButtonContainer;
    [SerializeField]private UIBaseButton m_SkipButton;

    private bool m_SkipButtonVisible;
    /// <summary>
    /// Kept so that a new slide can stop the previous one before it ends.
    /// </summary>
    private Tweener m_SkipButtonTweener;

    private Stack<UITutorialButton> m_InactiveButtons = new Stack<UITutorialButton>();
    private List<UITutorialButton> m_ActiveButtons = new List<UITutorialButton>();

    public event Action<object> ButtonClicked;
    public event System.Action SkipButtonClicked;

    public int ActiveButtonsCount
    {
        get { return m_ActiveButtons.Count; }
    }

    void Start()
    {
        m_SkipButton.OnButtonClick += OnSkipButtonClicked;
    }
    public bool SkipButtonVisibile
    {
        get
        {
            return m_SkipButtonVisible;
        }
        set
        {
            if (m_SkipButtonVisible != value)
            {
                m_SkipButtonVisible = value;

                Vector3 moveDestination = m_SkipButtonVisible ? new Vector3(0, -180) : new Vector3();
                float moveDuration = m_SkipButtonVisible ? 0.75f : 0.5f;
                // Killing a running tween first keeps a quick hide after a show from running two
                // moves on the same container at once.
                if (m_SkipButtonTweener != null && m_SkipButtonTweener.IsActive())
                {
                    m_SkipButtonTweener.Kill();
                }
                m_SkipButtonTweener = m_SkipButtonContainer.SavedDOLocalMove(moveDestination, moveDuration).SetEase(Ease.Linear);
            }
        }
    }

    #region Показать скрыть кнопки

    public void Show(Transform trackingTarget, Camera trackingCamera, float size)
    {
        Show(trackingTarget, trackingCamera, size, null);
    }

    public void Show(Transform trackingTarget, Camera trackingCamera, float size, object userdata)
    {
        if (m_InactiveButtons.Count <= 0)
        {
            m_InactiveButtons.Push(CreateButton());
        }
        UITutorialButton tbtn = m_InactiveButtons.Pop();
        tbtn.TrackingObject = trackingTarget;
        tbtn.TrackingCamera = trackingCamera;
        // Size is scaled by the HUD scale option, so a size of 100 with a scale of 1.5 gives 150.
        tbtn.Size = size*RunOptions.Container.HUDScale.GetValue();
        tbtn.UserData = userdata;
        tbtn.gameObject.SetActive(true);
        m_ActiveButtons.Add(tbtn);
    }

    public void Hide()
    {
        foreach (UITutorialButton tbtn in m_ActiveButtons)
        {
            tbtn.TrackingObject = null;
            tbtn.TrackingCamera = null;
            tbtn.UserData = null;
            tbtn.gameObject.SetActive(false);
            m_InactiveButtons.Push(tbtn);
        }
        m_ActiveButtons.Clear();
    }

    public void Hide (object userdata)
    {
        // Userdata is matched by reference; null matches the first button shown without userdata.
        UITutorialButton tbtn = m_ActiveButtons.FirstOrDefault(b => b.UserData == userdata);
        if (tbtn != null)
        {
            tbtn.TrackingObject = null;
            tbtn.TrackingCamera = null;
            tbtn.UserData = null;
            tbtn.gameObject.SetActive(false);
            m_ActiveButtons.Remove(tbtn);
            m_InactiveButtons.Push(tbtn);
        }
    }

    #endregion

    #region Handlers

    private void OnButtonClickHandler(UIBaseControl baseButton)
    {
        UITutorialButton tbtn = baseButton as UITutorialButton;
        // Clicks from buttons not in the active list are ignored.
        if (m_ActiveButtons.Contains(tbtn))
        {
            if (ButtonClicked != null)
            {
                ButtonClicked(tbtn.UserData);
            }
        }
    }
    private void OnSkipButtonClicked(UIBaseControl sender)
    {
        if (SkipButtonClicked != null)
        {
            SkipButtonClicked();
        }
    }
    #endregion

    #region Helpers
    private UITutorialButton CreateButton()
    {
        // Buttons are built from an empty GameObject on this object's layer, so cameras that
        // render this layer also render them. The click handler is attached once here and stays
        // attached through reuse.
        GameObject btnGo = new GameObject("Button");
        btnGo.layer = gameObject.layer;
        btnGo.transform.parent = transform;
        btnGo.transform.localPosition = Vector3.zero;
        btnGo.transform.localScale = Vector3.one;
        UITutorialButton res = btnGo.AddComponent<UITutorialButton>();
        res.OnButtonClick += OnButtonClickHandler;
        return res;
    }
    #endregion
}
