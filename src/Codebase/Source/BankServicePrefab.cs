/*
 * Fills one bank offer tile and turns a click on it into a purchase request. Init resets the tile
 * to an empty gold or silver look for a slot number. EnableService then fills prices, bonus,
 * best-buy and discount marks from a BankService, converting its numbers into display strings for
 * the string overload. The click handler reports the attempt with the open window stack and asks
 * BillingManager to pay for the stored service, so EnableService(BankService) must run before any
 * click. The label update methods either swap the buy caption for an event price layout or rewrite
 * its price.
 */
using System;
using System.Text;
using UnityEngine;
using Object = System.Object;

public class BankServicePrefab : MonoBehaviour
{
    private const String m_TexturePath = "Textures/Dynamic/";
	
	public UILabel ServiceName;
	public UISprite ServiceIcon;
	public UILabel Price;
	public UILabel LastPrice;
	public UIResizer LastPriceLine;
	public UILabel AddInfo;
	public UIBaseButton ButtonBase;
	public UILabel ButtonLabel;
	
    public GameObject best_buy_obj;
	public UILabel bestBuyLabel;
	
	public GameObject bonus_obj;
    public UIBaseImage BonusTexture;
	
	public GameObject discount_obj;
	public UILabel discountLabel;
	
	public UITexturePlus Background;
	public string GoldBackground;
	public string SilverBackground;
	public UIFont GoldFont;
	public UIFont SilverFont;

	[SerializeField]
	public GameObject EventObject;

	[SerializeField]
	public UILabel LabelBasePrice;
	[SerializeField]
	public UILabel LabelEventPrice;
	[SerializeField]
	public UILabel LabelText;
	[SerializeField]
	public UIResizer EventRedLine;

    public UILabel m_BonusAmount;

    public BankService m_Service;

    /// <summary>
    /// Example: PosID 3 with silver true uses text key "bank_silver_service_name_3" and sprite
    /// "Silver_3"; every optional mark stays hidden until EnableService runs.
    /// </summary>
    public void Init(int PosID, bool silver)
    {
	    ServiceName.text = silver ? LocMan.GetStr("bank_silver_service_name_" + PosID) : LocMan.GetStr("bank_gold_service_name_" + PosID);
	    ServiceIcon.spriteName = silver ? "Silver_" + PosID : "Gold_" + PosID;
		ServiceIcon.MakePixelPerfect();
	    Price.text = String.Empty;
	    LastPrice.text = String.Empty;
	    AddInfo.text = String.Empty;
	    discountLabel.text = String.Empty;
	    bestBuyLabel.text = LocMan.GetStr("bank_best_price");
	    Price.font = silver ? SilverFont : GoldFont;
	    ButtonLabel.text = LocMan.GetStr("bank_buy_button_empty");
	    best_buy_obj.SetActive(false);
	    discount_obj.SetActive(false);
	    bonus_obj.SetActive(false);
        m_BonusAmount.gameObject.SetActive(false);
		
	    LastPriceLine.gameObject.SetActive(false);
		Background.TextureName = m_TexturePath + (silver ? SilverBackground : GoldBackground);
    }
	
    public void EnableService(BankService service)
    {
		if (service == null)
		{
			Debug.LogError("Service IS Null!");
			return;
		}

	    m_Service = service;

	    // Real-money amounts win over game-money ones unless they are zero; e.g. money_real 0 and
	    // money_game 500 shows "500", and a resulting 0 becomes an empty string.
	    int current = service.money_real == 0 ? service.money_game : service.money_real;
	    int old = service.old_money_real == 0 ? service.old_money_game : service.old_money_real;
		
	    // An empty last price hides the strike-through line in the overload below, and the
	    // discount mark needs both a nonzero bank_event_id and a non-empty event_tag.
	    EnableService(current == 0 ? String.Empty : current.ToString(),
	                  old == 0 ? String.Empty : old.ToString(), 
	                  service.bonus_count == 0 ? String.Empty : String.Format(LocMan.GetStr("bank_plus_free"), service.bonus_count.ToString()),
	                  String.Format(LocMan.GetStr("bank_buy_button"), service.price.ToString()),
	                  service.event_tag, service.good_offer == 1,service.reward_item_id,service.reward_count, service.bank_event_id != 0);
    }

	/// <summary>
	/// Hides the normal buy caption and shows the base and event prices side by side; the red line
	/// is resized after the labels change so it matches the new text.
	/// </summary>
	public void UpdateEventLabel(string baseprice, string eventprice)
	{
		ButtonLabel.gameObject.SetActive(false);
		LabelBasePrice.text = baseprice;
		LabelEventPrice.text = eventprice;
		LabelText.text = LocMan.GetStr("bank_buy");
		EventObject.SetActive(true);

		EventRedLine.UpdateSize();
	}

	public void UpdatePriceLabel(string price)
	{
		ButtonLabel.text = LocMan.GetStrFormat("bank_buy_button", price);
	}
	
	/// <summary>
	/// The click handler is removed before being added again, so refilling the tile repeatedly does
	/// not stack handlers. This overload does not set m_Service.
	/// </summary>
	public void EnableService(string _Price, string _LastPrice, string _AddInfo, string ButtonText, string _discountPercentage, bool best_buy,int reward_item_id,int rewardAmount,bool _discount)
    {
		ButtonBase.OnButtonClick -= OnButtonClick;
		
	    Price.text = _Price;
	    LastPrice.text = _LastPrice;
	    // The last-price line shows only for a non-empty string and is resized after its label
	    // text has been set.
	    LastPriceLine.gameObject.SetActive(_LastPrice.Length != 0);
        LastPriceLine.UpdateSize();
	    AddInfo.text = _AddInfo;
	    best_buy_obj.SetActive(best_buy);
	    bonus_obj.SetActive(reward_item_id != 0);
        BonusTexture.TextureId = reward_item_id;
        // The bonus count is shown only above 1; a single reward shows just the item image.
        if (rewardAmount > 1)
        {
            m_BonusAmount.gameObject.SetActive(true);
            m_BonusAmount.text = rewardAmount.ToString();
        }
        else
        {
            m_BonusAmount.gameObject.SetActive(false);
        }
	    discount_obj.SetActive(_discount && !String.IsNullOrEmpty(_discountPercentage));
	    discountLabel.text = _discountPercentage;
		ButtonBase.OnButtonClick += OnButtonClick;
    }

	private void OnDestroy()
	{
		if (ButtonBase != null)
		{
			ButtonBase.OnButtonClick -= OnButtonClick;
		}
	}

    /// <summary>
    /// Reports first, then requests payment using the platform-specific market name of the service
    /// stored by EnableService.
    /// </summary>
    private void OnButtonClick(Object data)
    {
        ReportInAppPurchaseAttempt();
        BillingManager.Instance.AddPayment(m_Service.GetPlatformSpecificServiceMarketName());
    }

    /// <summary>
    /// Builds the window path by prefixing each name with "/", e.g. windows A and B give "/A/B";
    /// any exception is logged and swallowed, so a reporting failure does not stop the payment
    /// request that follows.
    /// </summary>
    private void ReportInAppPurchaseAttempt()
    {
        try
        {
            StringBuilder windowNames = new StringBuilder();
            foreach (string windowName in WindowsManager.Instance.GetAllWindowsNames())
            {
                windowNames.Append("/");
                windowNames.Append(windowName);
            }
            StatisticsManager.Instance.ReportInAppPurchaseAttempt(m_Service.GetPlatformSpecificServiceMarketName(), windowNames.ToString());   
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
}
