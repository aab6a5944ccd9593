/*
 * Sets a caption label's text and then updates every assigned resizer, so the layout follows the
 * new text. At Start the text is localized from m_stringKey when a key is given. The component
 * also runs in edit mode, and the label falls back to the first UILabel among the children.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIWindowCaption : UIBaseControl
{
	[SerializeField]
	private string m_stringKey;

	[SerializeField]
	private UILabel m_Label;

	[SerializeField]
	private UIResizer[] m_Resizers;

	private void Awake()
	{
		if (this.m_Label == null)
		{
			this.m_Label = base.GetComponentInChildren<UILabel>();
		}
	}

	private void Start()
	{
		if (!string.IsNullOrEmpty(this.m_stringKey))
		{
			this.SetText(LocMan.GetStr(this.m_stringKey));
		}
	}

	public string text
	{
		set
		{
			this.SetText(value);
		}
	}

	public void SetText(string text)
	{
		if (this.m_Label != null)
		{
			this.m_Label.text = text;
		}
		// Null entries among the resizers are skipped.
		if (this.m_Resizers != null)
		{
			foreach (UIResizer uiresizer in this.m_Resizers)
			{
				if (uiresizer != null)
				{
					uiresizer.UpdateSize();
				}
			}
		}
	}
}
