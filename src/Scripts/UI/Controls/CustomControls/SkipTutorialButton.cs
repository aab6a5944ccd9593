/*
 * Relays clicks of a serialized skip button through its own SkipButtonClicked event, and slides
 * the button's container in or out with a DOTween move when SkipButtonVisibile changes. Clicks are
 * relayed only after Start has run, because Start makes the subscription.
 */
using UnityEngine;
using DG.Tweening;

public class SkipTutorialButton : MonoBehaviour
{
    public event System.Action SkipButtonClicked;

    #region serialized fields

    [SerializeField]private UIBaseButton m_SkipButton;
    [SerializeField]private Transform m_SkipButtonContainer;
    #endregion

    #region private fields

    private bool m_SkipButtonVisible;

    #endregion

    #region public properties
    public bool SkipButtonVisibile
    {
        get
        {
            return m_SkipButtonVisible;
        }
        set
        {
            // Only a real change starts a tween: visible slides the container to local (0, -180)
            // over 0.75 s, and hidden slides it back to the origin over 0.5 s.
            if (m_SkipButtonVisible != value)
            {
                m_SkipButtonVisible = value;
                if (m_SkipButtonVisible)
                {
                    m_SkipButtonContainer.SavedDOLocalMove(new Vector3(0, -180), 0.75f).SetEase(Ease.Linear);
                }
                else
                {
                    m_SkipButtonContainer.SavedDOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.Linear);
                }
            }
        }
    }

    #endregion

    #region handlers
    private void OnSkipButtonClicked(UIBaseControl sender)
    {
        if (SkipButtonClicked != null)
        {
            SkipButtonClicked();
        }
    }
    #endregion

    #region MonoBehaviour
    void Start()
    {
        m_SkipButton.OnButtonClick += OnSkipButtonClicked;
    }    
    #endregion
}
