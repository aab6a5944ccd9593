/*
 * Window whose restore button closes it and then asks GameManager to clear the profile.
 */
using UnityEngine;

public class UIRestoreProfileWindow : UIBaseWindow
{
	[SerializeField]
	public UIBaseButton m_RestoreButton;

	protected override void OnOpened(object baseContext)
	{
		base.OnOpened(baseContext);

		m_RestoreButton.OnButtonClick += OnRestoreButtonClick;
	}

	private void OnRestoreButtonClick(UIBaseControl obj)
	{
		Close();
        GameManager.Instance.ClearProfile();
	}

	protected override void OnClosed()
	{
		base.OnClosed();
	}
}
