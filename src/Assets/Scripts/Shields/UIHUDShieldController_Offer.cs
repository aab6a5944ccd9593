/*
 * Drives an offer shield. Init stores the offer and view and runs Setup, which picks the labels,
 * icon and background from the offer's rewards and bank service. Update shows the remaining time,
 * or a remaining/original count once time has run out, about once per second. Clicking opens the
 * offer window.
 */
using UnityEngine;
using System.Linq;
using Drameren;

public class UIHUDShieldControllerOffer : UIHUDShieldController {
	const float UPDATE_DELAY = 1f;
	NewOffer m_Offer;
	UIHUDShieldViewOffer m_View;

	float m_UpdateCounter;

	public UIHUDShieldControllerOffer() {
	}

	public void Init(NewOffer offer, UIHUDShieldViewOffer view) {

		m_Offer = offer;
		m_View = view;

		Setup();

		base.Init();
	}
	
	void Update() {
		m_UpdateCounter -= Time.deltaTime;
		
		if ( m_UpdateCounter > 0 )
			return;
		
		m_UpdateCounter = UPDATE_DELAY;

		if(m_View != null && m_Offer != null) {
			// With RemainTime 0 and 3 of 10 left, the label shows "3/10". With no time and
			// OriginalAmount 0, it is cleared.
			if(m_Offer.RemainTime > 0)
				m_View.SetTimer(Drameren.Tools.GetTimeFormat2(m_Offer.RemainTime));
			else if(m_Offer.OriginalAmount > 0)
				m_View.SetTimer(string.Format("{0}/{1}", m_Offer.RemainingAmount, m_Offer.OriginalAmount));
			else
				m_View.SetTimer(string.Empty);
		}
	}

	public override void Remove() {
		m_View.OnShieldClicked -= OnShieldClicked;
		base.Remove();
	}
	
	private void Setup() {

		m_View.m_ShieldType = UIHUDShieldView.MyShieldType.bankevent;

		m_View.OnShieldClicked += OnShieldClicked;

		m_View.SetSprite(string.Empty);

		// With a first reward item, TagText goes in the fifth label slot and the icon is set.
		// Otherwise TagText goes in the third slot, and the icon shows only when the bank service
		// costs game or real money; SetImage(0) covers a missing or free service.
		if(m_Offer.RewardItems != null && m_Offer.RewardItems.Count > 0 && m_Offer.RewardItems[0] != null) {
			m_View.FillLabels( LocMan.GetStr("bank_manager_action"), string.Empty, string.Empty, string.Empty, m_Offer.TagText );
			m_View.SetImage(m_Offer.ShieldIconItemId);
		}
		else {
			m_View.FillLabels( LocMan.GetStr("bank_manager_action"), string.Empty, m_Offer.TagText, string.Empty, string.Empty );

			 BankService service = BankManager.Instance.GetService(m_Offer.BankServiceId);

			if(service != null && (service.money_game > 0 || service.money_real > 0))
				m_View.SetImage(m_Offer.ShieldIconItemId);
			else
				m_View.SetImage(0);
		}

		m_View.m_ShieldType = UIHUDShieldView.MyShieldType.bankevent;

		// Any reward with item id 3095 switches to the action_uragan texture; otherwise the blue
		// texture is used.
		if(m_Offer.RewardItems != null && m_Offer.RewardItems.Any(x=>x.m_ItemId == 3095))
			m_View.SetBackground("Textures/Dynamic/action_uragan");
		else
			m_View.SetBackground("Textures/Dynamic/action_blue1");
	}

	
	private void OnShieldClicked()
    {
		NewOfferManager.Instance.OpenOfferWindow(m_Offer, false);
	}
}
