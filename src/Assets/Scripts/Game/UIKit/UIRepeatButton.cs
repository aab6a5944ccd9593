/*
 * Fires PressRepeat once on press-down, then again while the button is held. Repeats begin after
 * m_RepeatDelay seconds and follow at least m_RepeatInterval seconds apart, and none fire while
 * the button is Locked.
 */
using UnityEngine;
using System;

public class UIRepeatButton : UIBaseButton
{
	public float	m_RepeatDelay		= 0.5f;
	public float	m_RepeatInterval	= 0.1f;

	public event Action<UIRepeatButton>		PressRepeat;

	public bool Pressed { get; private set; }

	public float PressDownTime { get; private set; }

	public float PressRepeatTime { get; private set; }

	protected override void OnPress(bool pressDown)
	{
		base.OnPress(pressDown);

		this.Pressed = pressDown;

		if (pressDown)
		{
			this.PressDownTime = Time.time;
			this.PressRepeatTime = Time.time;

			if (!this.Locked && this.PressRepeat != null)
			{
				this.PressRepeat(this);
			}
		}
	}

	protected override void Update()
	{
		base.Update();

		if (this.Pressed)
		{
			// With the defaults, a press at t=0 fires at 0, again on the first frame past 0.5,
			// then on the first frame more than 0.1 s after each previous fire. The repeat time
			// advances even while the button is locked.
			if (Time.time - this.PressDownTime > this.m_RepeatDelay && Time.time - this.PressRepeatTime > this.m_RepeatInterval)
			{
				this.PressRepeatTime = Time.time;

				if (!this.Locked && this.PressRepeat != null)
				{
					this.PressRepeat(this);
				}
			}
		}
	}
}
