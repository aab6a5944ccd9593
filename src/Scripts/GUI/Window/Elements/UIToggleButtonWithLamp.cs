/*
 * A button whose on or off look is held in sprite names. A lamp sprite and a background sprite
 * switch between configured active and inactive names. When active, the label gains a shadow and a
 * white color; when inactive, it has no effect and uses INACTIVE_TEXT_COLOR.
 */
using UnityEngine;

public class UIToggleButtonWithLamp : UIBaseButton
{
	[SerializeField]
	private UILabel m_buttonLabel;

	[SerializeField]
	private UISprite m_lamp;

	[SerializeField]
	private UISprite m_background;

	[SerializeField]
	private string m_background_active;

	[SerializeField]
	private string m_background_inactive;

	[SerializeField]
	private string m_lamp_active;

	[SerializeField]
	private string m_lamp_inactive;

	private static readonly Color INACTIVE_TEXT_COLOR = new Color(0.22745098f, 0.17254902f, 0.09411765f);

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

	public bool IsButtonActive
	{
		get
		{
			// The state is read back from the sprites, so it is true only when both sprites exist
			// and both currently show their active names.
			return this.m_lamp != null && this.m_background != null && this.m_lamp.spriteName == this.m_lamp_active && this.m_background.spriteName == this.m_background_active;
		}
		set
		{
			// Does nothing when either sprite is unassigned; otherwise the lamp, background, label
			// effect and label color are set together.
			if (this.m_lamp != null && this.m_background != null)
			{
				this.m_lamp.spriteName = (value ? this.m_lamp_active : this.m_lamp_inactive);
				this.m_background.spriteName = (value ? this.m_background_active : this.m_background_inactive);
				this.m_buttonLabel.effectStyle = ((!value) ? UILabel.Effect.None : UILabel.Effect.Shadow);
				this.m_buttonLabel.color = ((!value) ? UIToggleButtonWithLamp.INACTIVE_TEXT_COLOR : Color.white);
			}
		}
	}
}
