/*
 * Sets a social shield view to a fixed sprite with no timer, subscribes to its click and marks it
 * social. Remove unsubscribes, so it needs Init to have run first.
 */
using UnityEngine;

public class UIHUDShieldControllerAmazon : UIHUDShieldController {

	UIHUDShieldViewSocial m_View;
	
	public UIHUDShieldControllerAmazon() {
	}

	public void Init(UIHUDShieldViewSocial view) {

		m_View = view;

		m_View.SetSprite("amazon_button1");
		m_View.ShowTimer(false);

		m_View.OnShieldClicked += OnShieldClicked;
		m_View.m_ShieldType = UIHUDShieldView.MyShieldType.social;

		base.Init();
	}

	public override void Remove() {
		m_View.OnShieldClicked -= OnShieldClicked;

		base.Remove();
	}

	private void OnShieldClicked() {
	}


}
