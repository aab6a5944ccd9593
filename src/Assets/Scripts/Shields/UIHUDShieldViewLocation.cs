using System;
using UnityEngine;

// The shield of an event location: its character, its background and an alert button.
public class UIHUDShieldViewLocation : UIHUDShieldView
{
	public enum ShielLocationBackgroundType
	{
		Classic,
		Event
	}

	public UIBaseImage m_Character;
	public UIBaseButton m_AlertButton;
	public GameObject[] m_Backgrounds = new GameObject[0];

	public event Action OnAlertButtonClicked;

	public ShielLocationBackgroundType Background { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		if (m_AlertButton != null)
		{
			m_AlertButton.OnButtonClick += sender => { if (OnAlertButtonClicked != null) OnAlertButtonClicked(); };
		}
	}

	public void SetBackground(ShielLocationBackgroundType background)
	{
		Background = background;
		for (int i = 0; i < m_Backgrounds.Length; i++)
		{
			if (m_Backgrounds[i] != null)
			{
				m_Backgrounds[i].SetActive(i == (int)background);
			}
		}
	}

	public void SetCharacter(int characterItemId)
	{
		if (m_Character != null)
		{
			m_Character.TextureId = characterItemId;
		}
	}

	public void SetAlert(bool alert)
	{
		if (m_AlertButton != null)
		{
			m_AlertButton.gameObject.SetActive(alert);
		}
	}
}
