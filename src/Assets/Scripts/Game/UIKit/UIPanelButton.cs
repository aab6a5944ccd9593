/*
 * Copies a PanelButtonConfig's sprite name and label text onto whichever plain or Plus label and
 * background components are assigned, skipping unassigned ones, so a prefab may use either kind or
 * both.
 */
using UnityEngine;

public class UIPanelButton : UIBaseButton
{
	[SerializeField]
	private UILabelPlus			m_LabelPlus;

	[SerializeField]
	private UISpritePlus		m_BackgroundPlus;

	[SerializeField]
	private UILabel				m_Label;

	[SerializeField]
	private UISprite			m_Background;

	public void Init(PanelButtonConfig config)
	{
		if (m_Background != null)
		{
			m_Background.spriteName = config.ButtonSpriteName;
		}

		if (m_Label != null)
		{
			m_Label.text = config.LabelText;
		}

		if (m_BackgroundPlus != null)
		{
			m_BackgroundPlus.SpriteName = config.ButtonSpriteName;
		}

		if (m_LabelPlus != null)
		{
			m_LabelPlus.text = config.LabelText;
		}
	}
}
