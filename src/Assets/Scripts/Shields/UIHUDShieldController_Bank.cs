/*
 * Drives a bank-event shield. Init stores the event and view and runs Setup, which subscribes to
 * clicks and fills labels and image by event type. Update then refreshes the countdown from
 * timeLeft about once per second. A click opens the bank window, and Remove unsubscribes the click
 * handler.
 */
using UnityEngine;
using System.Collections.Generic;
using Drameren;

public class UIHUDShieldControllerBank : UIHUDShieldController {
	/// <summary>
	/// Seconds between timer refreshes.
	/// </summary>
	const float UPDATE_DELAY = 1f;
	BankEvent m_BankEvent;
	UIHUDShieldViewOffer m_View;

	float m_UpdateCounter;

	public UIHUDShieldControllerBank() {
	}

	public void Init(BankEvent bank_event, UIHUDShieldViewOffer view) {

		m_BankEvent = bank_event;
		m_View = view;

		Setup();

		base.Init();
	}
	
	/// <summary>
	/// m_UpdateCounter starts at 0, so the first frame refreshes at once. After that, at 60 fps,
	/// about 60 frames pass before the next refresh.
	/// </summary>
	void Update() {
		m_UpdateCounter -= Time.deltaTime;
		
		if ( m_UpdateCounter > 0 )
			return;
		
		m_UpdateCounter = UPDATE_DELAY;

		if(m_BankEvent != null && m_View != null)
			m_View.SetTimer(Drameren.Tools.GetTimeFormat2(m_BankEvent.timeLeft));
	}

	public override void Remove() {
		m_View.OnShieldClicked -= OnShieldClicked;
		base.Remove();
	}
	
	private void Setup() {

		m_View.OnShieldClicked += OnShieldClicked;
		m_View.m_ShieldType = UIHUDShieldView.MyShieldType.bankevent;

		m_View.SetBackground("Textures/Dynamic/action_green1");
		m_View.SetSprite(string.Empty);

		// Each case puts localization_label_key in a different label slot. An id other than 1, 2
		// or 3 leaves the labels and image as they were.
		switch(m_BankEvent.event_type_id) {			
		case	1	: // xp x2
			m_View.FillLabels( LocMan.GetStr("bank_manager_action"), string.Empty, m_BankEvent.localization_label_key, string.Empty, string.Empty );
			m_View.SetImage(0);
			break;
		case	2	: // goods price -X%
			m_View.FillLabels( LocMan.GetStr("bank_manager_action"), m_BankEvent.localization_label_key, string.Empty, LocMan.GetStr("bank_manager_sale"), string.Empty );
			m_View.SetImage(0);
			break;
		case	3	: // discount on item in bank
			m_View.FillLabels( LocMan.GetStr("bank_manager_action"), string.Empty, string.Empty, string.Empty, m_BankEvent.localization_label_key );
			m_View.SetImage(m_BankEvent.item_id);
			break;
		}
	}


	
	private void OnShieldClicked() {

		WindowsManager.Instance.OpenWindow("UIBankWindow",false, false, false);
	}
}
