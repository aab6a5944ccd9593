using System;
using UnityEngine;

// A shield on the left HUD: a button with a picture and a timer line.
public class UIHUDShieldView : MonoBehaviour
{
	public enum MyShieldType
	{
		common,
		social,
		bankevent,
		location
	}

	public MyShieldType m_ShieldType;
	public UIBaseButton m_button;
	public UISprite m_Sprite;
	public UILabel m_TimerLabel;

	public event Action OnShieldClicked;

	protected virtual void Awake()
	{
		if (m_button != null)
		{
			m_button.OnButtonClick += sender => { if (OnShieldClicked != null) OnShieldClicked(); };
		}
	}

	public void SetSprite(string spriteName)
	{
		if (m_Sprite != null)
		{
			m_Sprite.spriteName = spriteName;
			m_Sprite.gameObject.SetActive(!string.IsNullOrEmpty(spriteName));
		}
	}

	public void SetTimer(string text)
	{
		if (m_TimerLabel != null)
		{
			m_TimerLabel.text = text;
		}
	}

	public void ShowTimer(bool show)
	{
		if (m_TimerLabel != null)
		{
			m_TimerLabel.gameObject.SetActive(show);
		}
	}
}
