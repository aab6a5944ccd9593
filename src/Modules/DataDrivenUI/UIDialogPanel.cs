/*
 * Turns clicks on an optional OK button and an optional Cancel button into one OnComplete event
 * that carries the panel and the result. Any click not from the OK button reports Cancel, and
 * nothing is raised when no listener is attached.
 */
using UnityEngine;

public class UIDialogPanel : MonoBehaviour
{
	[SerializeField]
	private UIBaseButton m_OkButton;

	[SerializeField]
	private UIBaseButton m_CancelButton;

	public event System.Action<UIDialogPanel, UIDialogPanelResult> OnComplete;

	private void Awake()
	{
		if (m_OkButton != null)
		{
			m_OkButton.OnButtonClick += OnButtonClicked;
		}
		if (m_CancelButton != null)
		{
			m_CancelButton.OnButtonClick += OnButtonClicked;
		}
	}

	private void OnButtonClicked(UIBaseControl button)
	{
		if (OnComplete != null)
		{
			if (m_OkButton != null && m_OkButton == button)
			{
				OnComplete(this, UIDialogPanelResult.Ok);
			}
			else
			{
				OnComplete(this, UIDialogPanelResult.Cancel);
			}
		}
	}
}
