/*
 * HUD counter label that pops when its value changes. A new Amount updates the text and plays a
 * short scale tween from 1.5 back to 1.
 */
using UnityEngine;
using DG.Tweening;

public class UIHudAmount : MonoBehaviour
{
    [SerializeField]
    private Transform m_Content;

    [SerializeField]
    private UILabel m_Label;

    private int m_Amount;

    private Tweener m_Tweener;

    public int Amount
    {
        get
        {
            return m_Amount;
        }
        set
        {
            // An equal value skips both the text update and the animation.
            if (m_Amount != value)
            {
                m_Amount = value;
                m_Label.text = m_Amount.ToString();
                PlayAnimation();
            }
        }
    }

    private void Start()
    {
        m_Label.text = m_Amount.ToString();
    }

    private void PlayAnimation()
    {
        if (m_Content == null)
        {
            return;
        }

        // The scale is reset and any running tween killed first, so quick changes restart the pop
        // instead of stacking it.
        m_Content.localScale = Vector3.one;

        if (m_Tweener != null)
        {
            m_Tweener.Kill();
        }

        // From() makes the tween start at 1.5x and return to the current scale of 1 over 0.15 s.
        m_Tweener = m_Content.SavedDOScale(Vector3.one * 1.5f, 0.15f).SetEase(Ease.Linear).From();
    }
}
