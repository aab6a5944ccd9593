/*
 * Tells the player that a city's reputation is below what is needed, and offers either to go find
 * more or to buy it at once. OnOpened closes immediately without a Context. Otherwise it wires
 * four buttons, shows current versus desired amounts and sets up the buy button from the city's
 * reputation state. OnClosed removes the same four handlers.
 */
using UnityEngine;
using Drameren;

public class UIReputationInsufficientWindow : UIBaseWindow
{
	public sealed class Context
	{
		public CityLogic m_City;
		public int m_currentAmount;
		public int m_desiredAmount;
	}
	
	[SerializeField]
	private UIBaseButton m_closeButton;
	[SerializeField]
	private UIBaseButton m_screenPlane;
	[SerializeField]
	private UIBaseButton m_FindButton;
	[SerializeField]
	private UILabel m_amountLabel;
	[SerializeField]
	private UIBaseButton m_RapidButton;
	[SerializeField]
	private UILabel m_RapidButtonLabel;
	[SerializeField]
	private UISprite m_RapidButtonCostSprite;
	[SerializeField]
	private UISprite m_RapidButtonSprite;
	
	private CityLogic m_CityLogic;
	
	protected override void OnOpened (object contextObj)
	{
		var context = contextObj as Context;
		if (context == null)
		{
			Close();
			return;
		}
		
		m_CityLogic = context.m_City;
		
		m_closeButton.OnButtonClick += OnCloseButtonClick;
		m_screenPlane.OnButtonClick += OnCloseButtonClick;
		m_FindButton.OnButtonClick += OnFindButtonClicked;
		m_RapidButton.OnButtonClick += OnRapidButtonClicked;

		// The amount label is optional. The current amount is wrapped in inline color markup ended
		// by [-], and both numbers are shortened by Tools.
		if (m_amountLabel != null)
		{
			m_amountLabel.text = "[ff0000]" + Tools.NumberToShortSymbolString(context.m_currentAmount) + "[-] / " + Tools.NumberToShortSymbolString(context.m_desiredAmount);
		}
		
		// Buying is offered only while reputation is under the current level's maximum; otherwise
		// the button is locked and greyed.
		var enableRapidButton = m_CityLogic.CityScreenLogic.m_reputation < m_CityLogic.CityScreenLogic.m_maxReputationForCurrentLevel;
		m_RapidButton.Locked = !enableRapidButton;
		m_RapidButtonSprite.spriteName = enableRapidButton ? "gold_button" : "grey_button";
		// A positive real-money price decides both the cost icon and which price the label shows;
		// otherwise the game-money price is shown.
		m_RapidButtonCostSprite.spriteName =  m_CityLogic.CityScreenLogic.m_priceRealReputationIncrease > 0 ?  "900003_64" : "900004_64";
		m_RapidButtonLabel.text = LocMan.GetStrFormat("rep_add_button", new object[]{ ( m_CityLogic.CityScreenLogic.m_priceRealReputationIncrease > 0 ?  
		                                                                               m_CityLogic.CityScreenLogic.m_priceRealReputationIncrease
		                                                                               :
		                                                                               m_CityLogic.CityScreenLogic.m_priceGameReputationIncrease).ToString()});
	}
	
	private void OnFindButtonClicked(UIBaseControl sender)
	{
		// The window closes before the city reputation window opens, and the city is read back
		// through GetContext.
		Close();
		var cityLogic = (GetContext() as Context).m_City;
		if (cityLogic != null)
		{
			WindowsManager.Instance.OpenWindow("UICityReputationWindow", cityLogic);
		}
	}

	private void OnRapidButtonClicked (UIBaseControl sender)
	{
		m_CityLogic.CityScreenLogic.BuyReputation();
		Close ();
	}

	private void OnCloseButtonClick(UIBaseControl obj)
	{
		Close ();
	}
	
	protected override void OnClosed()
	{
		m_closeButton.OnButtonClick -= OnCloseButtonClick;
		m_screenPlane.OnButtonClick -= OnCloseButtonClick;
		m_FindButton.OnButtonClick -= OnFindButtonClicked;
		m_RapidButton.OnButtonClick -= OnRapidButtonClicked;
		
		base.OnClosed ();
	}
}
