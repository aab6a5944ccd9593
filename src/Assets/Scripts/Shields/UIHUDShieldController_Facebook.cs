/*
 * Drives the social shield whose click calls ConnectToSocialManager.OnFacebookButtonClicked. Init
 * sets the sprite, shows a zeroed timer and subscribes to both the view's click and the manager's
 * OnConnect. Update shows RemainingTime about once a second while it is positive and hides the
 * timer otherwise. OnConnect hides the timer and turns on the animation.
 */
using UnityEngine;

public class UIHUDShieldControllerFacebook : UIHUDShieldController {
	const float UPDATE_DELAY = 1f;
	UIHUDShieldViewSocial m_View;
	float m_UpdateCounter;
	
	public UIHUDShieldControllerFacebook() {
	}

	public void Init(UIHUDShieldViewSocial view) {

		m_View = view;

		m_View.SetSprite("fb_button");

		m_View.ShowTimer(true);
		m_View.SetTimer(Drameren.Tools.GetTimeFormat2(0.0f));

		m_View.OnShieldClicked += OnShieldClicked;
		m_View.m_ShieldType = UIHUDShieldView.MyShieldType.social;
		ConnectToSocialManager.Instance.OnConnect += OnConnect;

		base.Init();
	}

	void Update() {
		m_UpdateCounter -= Time.deltaTime;
		
		if ( m_UpdateCounter > 0 )
			return;
		
		m_UpdateCounter = UPDATE_DELAY;
				
		if (m_View != null) {
			double time = ConnectToSocialManager.Instance.RemainingTime;

			if (time > 0) {
				m_View.ShowTimer(true);
				m_View.SetTimer(Drameren.Tools.GetTimeFormat2(time));
			}
			else {
				m_View.ShowTimer(false);
			}
		}
	}

	public override void Remove() {
		
		// Both subscriptions made in Init are dropped here, so Remove needs Init to have run
		// first.
		ConnectToSocialManager.Instance.OnConnect -= OnConnect;
		m_View.OnShieldClicked -= OnShieldClicked;
		
		base.Remove();
	}
	
	private void OnShieldClicked() {
		ConnectToSocialManager.Instance.OnFacebookButtonClicked();
	}

	/// <summary>
	/// Update can show the timer again on its next tick if RemainingTime is still above zero.
	/// </summary>
	private void OnConnect() {
		m_View.ShowTimer(false);
		m_View.SetAnimation(true);
	}

}
