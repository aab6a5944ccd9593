/*
 * A bank window with six silver and six gold purchase tiles, two tab buttons that switch between
 * the groups, and a panel for an active bank event with a countdown. OnOpened reads the starting
 * tab from its context, subscribes to BankManager updates and builds both grids. Init then binds
 * services to the tiles and asks BillingManager for store prices. Two price requests, one for the
 * tiles' own products and one for their parent services, both feed UpdateLabels, which shows an
 * event label where the two prices differ. OnClosed removes the subscriptions made on open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIBankWindow : UIBaseWindow
{
	private const float UPDATE_DELAY = 1f;
	[SerializeField]
	private UILabel m_BankLabel;
	[SerializeField]
	private UILabel m_BankEventDescriptionLabel;
	[SerializeField]
	private UILabel m_BankEventBaseLabel;
	[SerializeField]
	private UILabel m_BankEventNameLabel;
	[SerializeField]
	private GameObject m_BankEvent;
	[SerializeField]
	private UILabel m_BankEventTimer;
	[SerializeField]
	private UILabel m_BuyGoldLabel;
	[SerializeField]
	private UIBaseImage m_GoldImage;
	[SerializeField]
	private UILabel m_BuySilverLabel;
	[SerializeField]
	private UIBaseImage m_SilverImage;
	[SerializeField]
	private UIBaseButton m_crossButton;
	[SerializeField]
	private UIBaseButton m_buySilverButton;
	[SerializeField]
	private UIBaseButton m_buyGoldButton;
	[SerializeField]
	private UIGrid m_silverGroup;
	private BankButtonMove m_silverMove;
	[SerializeField]
	private UIGrid m_goldGroup;
	private BankButtonMove m_goldMove;
	[SerializeField]
	private Transform m_bankServicePrefab;
	private List<BankServicePrefab> m_silverServices = new List<BankServicePrefab>();
	private List<BankServicePrefab> m_goldServices = new List<BankServicePrefab>();
	private bool silver = true;
	/// <summary>
	/// Set to true once any tile has a parent service, which makes UpdateLabels wait for the event
	/// prices as well. Nothing in this class resets it.
	/// </summary>
	private bool needUpdateBankEvents;
	private List<BillingProduct> ListEventService = new List<BillingProduct>();
	private List<BillingProduct> ListBaseService = new List<BillingProduct>();
	/// <summary>
	/// Counts down in seconds. It starts at 0, so the timer text refreshes on the first frame and
	/// then about once per second.
	/// </summary>
	private float m_UpdateCounter;
	private BankEvent m_Event;
	private void Update()
	{
		this.m_UpdateCounter -= Time.deltaTime;
		if (this.m_UpdateCounter > 0f)
		{
			return;
		}
		this.m_UpdateCounter = 1f;
		if (this.m_Event != null)
		{
			this.UpdateBankEvent(this.m_Event.timeLeft);
		}
	}
	protected override void OnOpened(object contextObject)
	{
		// contextObject must be non-null because ToString is called on it. TryParse sets silver to
		// false when it fails, so a context of "True" opens the silver tab, while "False" or any
		// unparseable text opens the gold tab.
		bool.TryParse(contextObject.ToString(), out this.silver);
		this.Translate();
		// Both BankManager events rerun Init to rebind services and refresh prices and the event
		// panel. OnClosed removes these handlers.
		BankManager.Instance.UpdateCompleted += new Action(this.CompleteUpdate);
		BankManager.Instance.OnEventComplete += new Action(this.CompleteUpdate);
		this.m_GoldImage.TextureId = 900003;
		this.m_SilverImage.TextureId = 900004;
		if (this.m_crossButton != null)
		{
			this.m_crossButton.OnButtonClick += new Action<UIBaseControl>(this.OnButtonCloseClicked);
		}
		if (this.m_buySilverButton != null)
		{
			this.m_buySilverButton.OnButtonClick += new Action<UIBaseControl>(this.SelectSilver);
			this.m_silverMove = this.m_buySilverButton.GetComponentInChildren<BankButtonMove>();
			// The tab that is not selected has its button moved down. The gold branch below
			// mirrors this.
			if (!this.silver)
			{
				this.m_silverMove.moveButtonDown();
			}
		}
		if (this.m_buyGoldButton != null)
		{
			this.m_buyGoldButton.OnButtonClick += new Action<UIBaseControl>(this.SelectGold);
			this.m_goldMove = this.m_buyGoldButton.GetComponentInChildren<BankButtonMove>();
			if (this.silver)
			{
				this.m_goldMove.moveButtonDown();
			}
		}
		// FillGroups must run before Init, because EnableServices indexes the tile lists that
		// FillGroups builds.
		this.FillGroups();
		this.Init();
		StatisticsManager.Instance.ReportScreen("Bank");
	}
	public void UpdateBankEvent(double EventTime)
	{
		// Zero or negative remaining time is shown as a zero countdown.
		if (EventTime > 0.0)
		{
			this.m_BankEventTimer.text = Tools.GetTimeBankFormat(EventTime);
		}
		else
		{
			this.m_BankEventTimer.text = Tools.GetTimeBankFormat(0.0);
		}
	}
	private void Translate()
	{
		this.m_BankLabel.text = LocMan.GetStr("bank_window_header");
		this.m_BuyGoldLabel.text = LocMan.GetStr("bank_get_real_money_label");
		this.m_BuySilverLabel.text = LocMan.GetStr("bank_get_game_money_label");
	}
	private void Init()
	{
		this.EnableServices();
		this.GetBankEvent();
	}
	private void GetBankEvent()
	{
		// A null event hides the event panel, shows the base label and blanks the event texts and
		// the timer.
		this.m_Event = BankManager.Instance.GetBankEvent();
		if (this.m_Event != null)
		{
			this.m_BankEventBaseLabel.gameObject.SetActive(false);
			this.m_BankEvent.SetActive(true);
			this.m_BankEventNameLabel.text = LocMan.GetStr(this.m_Event.localization_name_key);
			this.m_BankEventDescriptionLabel.text = LocMan.GetStr(this.m_Event.localization_desc_key);
		}
		else
		{
			this.m_BankEventBaseLabel.gameObject.SetActive(true);
			this.m_BankEvent.SetActive(false);
			this.m_BankEventNameLabel.text = string.Empty;
			this.m_BankEventDescriptionLabel.text = string.Empty;
			this.m_BankEventTimer.text = string.Empty;
		}
	}
	private void SelectGold(object data)
	{
		this.m_silverGroup.gameObject.SetActive(false);
		this.m_goldGroup.gameObject.SetActive(true);
		this.m_goldMove.moveButtonUp();
		this.m_silverMove.moveButtonDown();
		this.silver = false;
	}
	private void SelectSilver(object data)
	{
		this.m_silverGroup.gameObject.SetActive(true);
		this.m_goldGroup.gameObject.SetActive(false);
		this.m_goldMove.moveButtonDown();
		this.m_silverMove.moveButtonUp();
		this.silver = true;
	}
	private void CompleteUpdate()
	{
		this.Init();
	}
	private void EnableServices()
	{
		BankManager instance = BankManager.Instance;
		// Tile i gets service i + 1. If a service is missing, or there are fewer tiles than that,
		// the tile keeps its previous binding.
		for (int i = 0; i < 6; i++)
		{
			BankService bankGoldService = BankManager.Instance.GetBankGoldService(i + 1);
			BankService bankSilverService = BankManager.Instance.GetBankSilverService(i + 1);
			if (bankGoldService != null && this.m_goldServices.Count > i)
			{
				this.m_goldServices[i].EnableService(bankGoldService);
			}
			if (bankSilverService != null && this.m_silverServices.Count > i)
			{
				this.m_silverServices[i].EnableService(bankSilverService);
			}
		}
		List<string> list = new List<string>();
		List<string> serviceNames = new List<string>();
		// Collects the store id of each tile, gold first and then silver, plus the store id of
		// each tile's parent service when BankManager knows it.
		using (List<BankServicePrefab>.Enumerator enumerator = this.m_goldServices.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				BankServicePrefab current = enumerator.Current;
				list.Add(current.m_Service.GetPlatformSpecificServiceMarketName());
				BankService service = instance.GetService(current.m_Service.parent_service_id);
				if (service != null)
				{
					serviceNames.Add(service.GetPlatformSpecificServiceMarketName());
				}
			}
		}
		using (List<BankServicePrefab>.Enumerator enumerator2 = this.m_silverServices.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				BankServicePrefab current2 = enumerator2.Current;
				list.Add(current2.m_Service.GetPlatformSpecificServiceMarketName());
				BankService service2 = instance.GetService(current2.m_Service.parent_service_id);
				if (service2 != null)
				{
                    serviceNames.Add(service2.GetPlatformSpecificServiceMarketName());
				}
			}
		}
		BillingManager.Instance.RequestProducts(list, new RequestProductsCallback(this.UpdatePriceLabels));
        // Event prices are requested only if some parent service exists. Otherwise UpdateLabels
        // works from the base prices alone.
        if (serviceNames.Count() != 0)
		{
			this.needUpdateBankEvents = true;
			BillingManager.Instance.RequestProducts(serviceNames, new RequestProductsCallback(this.UpdateBankEventsPrice));
		}
	}
	private void UpdateLabels()
	{
		BankManager instance = BankManager.Instance;
		// Both billing callbacks call this method, in either order. It acts only once the base
		// list is non-empty and, when event prices are expected, the event list is too. For
		// example, if base prices arrive first while needUpdateBankEvents is true, it returns, and
		// the event callback later does the full update.
		if (this.ListBaseService.Count == 0 || (this.needUpdateBankEvents && this.ListEventService.Count == 0))
		{
			return;
		}
		using (List<BillingProduct>.Enumerator enumerator = this.ListBaseService.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				BillingProduct baseServiceData = enumerator.Current;
				// Matches a product to a tile by store id, searching the gold tiles before the
				// silver ones.
				BankServicePrefab bankServicePrefab = this.m_goldServices.FirstOrDefault((BankServicePrefab s) => s.m_Service != null && s.m_Service.GetPlatformSpecificServiceMarketName() == baseServiceData.Id);
				if (bankServicePrefab == null)
				{
					bankServicePrefab = this.m_silverServices.FirstOrDefault((BankServicePrefab s) => s.m_Service != null && s.m_Service.GetPlatformSpecificServiceMarketName() == baseServiceData.Id);
				}
				if (bankServicePrefab != null)
				{
					if (this.needUpdateBankEvents)
					{
						BillingProduct billingProduct = null;
						BankService service = instance.GetService(bankServicePrefab.m_Service.parent_service_id);
						if (service != null)
						{
							string parentServiceName = service.GetPlatformSpecificServiceMarketName();
							billingProduct = this.ListEventService.FirstOrDefault((BillingProduct x) => x.Id == parentServiceName);
						}
						// The two-price event label is used only when the parent price is found
						// and differs. For example, a base price of 4.99 with a parent price of
						// 9.99 calls UpdateEventLabel(base, parent), while equal prices fall back
						// to the plain label.
						if (billingProduct != null && billingProduct.FormattedPrice != baseServiceData.FormattedPrice)
						{
							bankServicePrefab.UpdateEventLabel(baseServiceData.FormattedPrice, billingProduct.FormattedPrice);
						}
						else
						{
							bankServicePrefab.UpdatePriceLabel(baseServiceData.FormattedPrice);
						}
					}
					else
					{
						bankServicePrefab.UpdatePriceLabel(baseServiceData.FormattedPrice);
					}
				}
			}
		}
	}
	private void UpdateBankEventsPrice(List<BillingProduct> products)
	{
		this.ListEventService = products;
		this.UpdateLabels();
	}
	private void UpdatePriceLabels(List<BillingProduct> products)
	{
		this.ListBaseService = products;
		this.UpdateLabels();
	}
	private void FillGroups()
	{
		this.FillSilverGroup();
		this.FillGoldGroup();
	}
	private void FillSilverGroup()
	{
		this.FillGroup(this.m_silverGroup, this.silver, true, ref this.m_silverServices);
	}
	private void FillGoldGroup()
	{
		this.FillGroup(this.m_goldGroup, !this.silver, false, ref this.m_goldServices);
	}
	private void FillGroup(UIGrid grid, bool active, bool _silver, ref List<BankServicePrefab> serviceList)
	{
		// Destroys existing tiles, then creates six new ones with 1-based indices. A click on any
		// tile closes the window.
		Tools.DestroyAllChildren(grid.transform);
		for (int i = 0; i < 6; i++)
		{
			GameObject gameObject = Tools.Instantiate(this.m_bankServicePrefab.gameObject, grid.gameObject);
			BankServicePrefab component = gameObject.GetComponent<BankServicePrefab>();
			component.Init(i + 1, _silver);
			component.ButtonBase.OnButtonClick += new Action<UIBaseControl>(this.OnButtonCloseClicked);
			serviceList.Add(component);
		}
		// The grid is activated so Reposition lays out the new tiles, and is then set to the
		// requested tab visibility.
		grid.gameObject.SetActive(true);
		grid.Reposition();
		grid.gameObject.SetActive(active);
	}
	protected override void OnClosed()
	{
		if (this.m_crossButton != null)
		{
			this.m_crossButton.OnButtonClick -= new Action<UIBaseControl>(this.OnButtonCloseClicked);
		}
		if (this.m_buySilverButton != null)
		{
			this.m_buySilverButton.OnButtonClick -= new Action<UIBaseControl>(this.SelectSilver);
		}
		if (this.m_buyGoldButton != null)
		{
			this.m_buyGoldButton.OnButtonClick -= new Action<UIBaseControl>(this.SelectGold);
		}
		foreach (BankServicePrefab current in this.m_silverServices)
		{
			// These null checks use Unity's comparison, so tiles that were already destroyed are
			// skipped.
			if (current != null)
			{
				if (current.ButtonBase != null)
				{
					current.ButtonBase.OnButtonClick -= new Action<UIBaseControl>(this.OnButtonCloseClicked);
				}
			}
		}
		foreach (BankServicePrefab current2 in this.m_goldServices)
		{
			if (current2 != null)
			{
				if (current2.ButtonBase != null)
				{
					current2.ButtonBase.OnButtonClick -= new Action<UIBaseControl>(this.OnButtonCloseClicked);
				}
			}
		}
		BankManager.Instance.UpdateCompleted -= new Action(this.CompleteUpdate);
		BankManager.Instance.OnEventComplete -= new Action(this.CompleteUpdate);
	}
	/// <summary>
	/// Handles both the cross button and every service tile.
	/// </summary>
	public void OnButtonCloseClicked(object data)
	{
		this.Close();
	}
}
