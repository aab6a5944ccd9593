/*
 * Moves this object between two serialized local positions to mirror a UICheckbox's checked state.
 * Start applies the current state at once and then subscribes to state changes. After that first
 * call, each real change kills any running tween and starts a 0.25-second tween toward m_TruePos
 * or m_FalsePos.
 */
using UnityEngine;
using DG.Tweening;

public class CheckmarkMover : MonoBehaviour
{
    [SerializeField]
    private UICheckbox m_Checkbox;

    [SerializeField]
    private Vector3 m_TruePos;

    [SerializeField]
    private Vector3 m_FalsePos;

    private bool m_isChecked;
    private Tweener m_Tween;
    private bool m_FirstCheck = true;

    private void Start()
    {
        if (m_Checkbox == null)
        {
            return;
        }

        OnStateChangeAction(m_Checkbox, m_Checkbox.isChecked);
        m_Checkbox.OnStateChangeAction += OnStateChangeAction;
    }

    private void OnStateChangeAction(UICheckbox checkbox, bool isChecked)
    {
        if (m_FirstCheck)
        {
            m_FirstCheck = false;
            m_isChecked = isChecked;
            transform.localPosition = isChecked ? m_TruePos : m_FalsePos;
            return;
        }

        // A notification that repeats the stored state is ignored, so a running tween is not
        // restarted.
        if (m_isChecked == isChecked)
        {
            return;
        }

        if (m_Tween != null)
        {
            m_Tween.Kill();
        }

        m_isChecked = isChecked;
        m_Tween = TweenerExtentions.SavedDOLocalMove(this, isChecked ? m_TruePos : m_FalsePos, 0.25f);
    }
}
