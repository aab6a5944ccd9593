/*
 * Sets a social shield view to a fixed sprite with a hidden timer, and a click calls
 * GooglePlayServicesManager.OpenGameCenter. Remove drops the click subscription before calling the
 * base.
 */
using UnityEngine;

public class UIHUDShieldControllerGoogle : UIHUDShieldController {

	UIHUDShieldViewSocial m_View;
	
	public UIHUDShieldControllerGoogle() {
	}

	public void Init(UIHUDShieldViewSocial view) {

		m_View = view;

		m_View.SetSprite("GP_button_jostik");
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
		GooglePlayServicesManager.Instance.OpenGameCenter();
	}


}
