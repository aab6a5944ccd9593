/*
 * Drives a location shield. Init binds the location and view, sets the character, a zeroed timer
 * and the alert flag, and subscribes to shield and alert clicks. Update refreshes the timer about
 * once a second according to the location's state. A shield click opens the start window for idle
 * or working locations, and an alert click shows a warning naming the location and its expired
 * contract.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIHUDShieldControllerLocation : UIHUDShieldController {

	const float UPDATE_DELAY = 1f;

	UIHUDShieldViewLocation m_View;
	Location m_Location;

	float m_UpdateCounter;

	public UIHUDShieldControllerLocation() {
	}

	public void Init(Location location, UIHUDShieldViewLocation view) {

		m_View = view;
		m_Location = location;

		m_View.SetBackground(UIHUDShieldViewLocation.ShielLocationBackgroundType.Classic);

		m_View.OnShieldClicked += OnShieldClicked;
		m_View.OnAlertButtonClicked += OnAlertButtonClicked;

		m_View.SetCharacter(m_Location.Item.m_CharacterItemId);
		m_View.m_ShieldType = UIHUDShieldView.MyShieldType.location;

		m_View.SetTimer(Drameren.Tools.GetTimeFormat2(0.0f));

		// The alert shows whenever the location holds a nonzero expired contract id, and
		// OnAlertButtonClicked checks the same condition.
		m_View.SetAlert(location.m_ExpiredContractId != 0);
		
		base.Init();

	}

	private void OnAlertButtonClicked() {
		if (m_Location.m_ExpiredContractId != 0) {
			// If the id does not resolve to a ContractItem, no window opens.
			ContractItem contract = PrefabData<ItemManager>.Instance.GetItem(m_Location.m_ExpiredContractId) as ContractItem;

			if (contract != null) {
				var winData = new UIInfoWindowEx.ContextData();
				winData.m_Message = LocMan.GetStrFormat("event_warning"
														, string.Empty
														, LocMan.GetStr(m_Location.Item.m_itemNameKey)
														, LocMan.GetStr(contract.m_itemNameKey));
				WindowsManager.Instance.OpenWindow("UIInfoWindowEx", winData, false, false);
			}
		}
	}
	
	void Update()
	{
		m_UpdateCounter -= Time.deltaTime;
		
		if ( m_UpdateCounter > 0 )
			return;
		
		m_UpdateCounter = UPDATE_DELAY;

		if ( m_Location != null )
		{
			// Idle counts down to FinishTimestamp in Unix seconds, so a finish 90 s ahead shows
			// 90. Working shows LifeTime minus ElapsedTime, rounded, so 120 − 30.4 gives 90. Any
			// other state leaves the label unchanged.
			if ( m_Location.State == LocationState.Idle )
				this.UpdateTimer( m_Location.FinishTimestamp - Drameren.Tools.GetUnixTimeInSeconds() );
			else
			if ( m_Location.State == LocationState.Working )
				this.UpdateTimer( Mathf.RoundToInt(m_Location.LifeTime - m_Location.ElapsedTime) );

		}
	}

	private void UpdateTimer( double time ) {

		if ( m_View != null )
		{
			// Zero or negative time clears the label instead of showing a negative countdown.
			if ( time > 0 )
				m_View.SetTimer(Drameren.Tools.GetTimeFormat2(time));
			else
				m_View.SetTimer(string.Empty);

		}

	}

	public override void Remove() {
		
		m_View.OnShieldClicked -= OnShieldClicked;

		base.Remove();
	}


	private void OnShieldClicked() {

		// Clicks in any other state do nothing.
		if(m_Location.State == LocationState.Idle || m_Location.State == LocationState.Working)
			LocationManager.Instance.DisplayStartWindow(m_Location);
	}
}
