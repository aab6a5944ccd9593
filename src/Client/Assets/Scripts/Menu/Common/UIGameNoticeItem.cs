using System;
using UnityEngine;

// A notice in the game's notice list: a message with accept, reject and answer buttons; it asks to be
// dismissed once answered.
public abstract class UIGameNoticeItem : MonoBehaviour
{
    [SerializeField] protected UILabel m_MessageLabel;
    [SerializeField] protected UIBaseButton m_AcceptButton;
    [SerializeField] protected UILabel m_AcceptLabel;
    [SerializeField] protected UIBaseButton m_RejectButton;
    [SerializeField] protected UILabel m_RejectLabel;
    [SerializeField] protected UIBaseButton m_AnswerButton;
    [SerializeField] protected UILabel m_AnswerLabel;

    public event Action<UIGameNoticeItem> Dismiss;

    protected virtual void Awake()
    {
        m_AcceptButton.OnButtonClick += OnAcceptButtonClicked;
        m_RejectButton.OnButtonClick += OnRejectButtonClicked;
        m_AnswerButton.OnButtonClick += OnAnswerButtonClicked;
    }

    protected abstract void OnAcceptButtonClicked(UIBaseControl sender);

    protected abstract void OnRejectButtonClicked(UIBaseControl sender);

    protected abstract void OnAnswerButtonClicked(UIBaseControl sender);

    protected void InvokeDismiss()
    {
        if (Dismiss != null)
        {
            Dismiss(this);
        }
    }
}
