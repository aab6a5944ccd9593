/*
 * A button that pairs a checkbox with a caption label; Text returns an empty string and ignores
 * writes when no label is assigned.
 */
using UnityEngine;

public class UIToggleButton : UIBaseButton
{
	[SerializeField]
	private UILabel m_buttonLabel;

	[SerializeField]
	private UICheckbox m_checkbox;

	public UICheckbox CheckboxControl
	{
		get
		{
			return this.m_checkbox;
		}
	}

	public string Text
	{
		get
		{
			if (this.m_buttonLabel != null)
			{
				return this.m_buttonLabel.text;
			}
			return string.Empty;
		}
		set
		{
			if (this.m_buttonLabel != null)
			{
				this.m_buttonLabel.text = value;
			}
		}
	}
}
