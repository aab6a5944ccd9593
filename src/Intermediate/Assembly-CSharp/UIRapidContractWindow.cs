/*
 * Shows the speed-up ("rapid") offer for one Contract passed as the window context: title, price
 * and timer labels, a countdown, the rapid price and the fixed reward. OnOpened fills the view and
 * subscribes to both buttons and to the contract's OnCloseRapidWindow event, and OnClosed removes
 * the same handlers, so the two must stay in step. Update redraws the countdown and price list
 * about once a second until the contract timer runs out. After that, m_CanRapid turns the build
 * button into a plain close button.
 */
using System;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using DG.Tweening;
using Drameren;
using UnityEngine;

public class UIRapidContractWindow : UIBaseWindow, IDefaultButtonContainer, ITestScriptEntity
{
	public UIBaseButton DefaultButton
	{
		get { return m_buildButton; }
	}

	protected override void OnOpened(object context)
	{
		// The context is expected to be a Contract, and every later call reads m_Contract.
		m_Contract = context as Contract;
		m_closeButton.OnButtonClick += OnCloseButtonClick;
		m_buildButton.OnButtonClick += OnBuildButtonClick;
		m_Contract.OnCloseRapidWindow += ForceCloseWindow;
		m_WindowCaption.SetText(m_Contract.TitleLabel);
		m_priceLabel.text = m_Contract.PriceLabel;
		m_timeLabel.text = m_Contract.TimerLabel;
		m_remainTime.text = Tools.GetHHMMSStime(TimeSpan.FromSeconds(m_Contract.Timer));
		CreateResourceList();
		CreateRewardList();
	}

	/// <summary>
	/// m_Cooldown starts at 0, so the first frame refreshes at once, and after that roughly once
	/// per second. Once m_CanRapid is false this block stops running, and the countdown text and
	/// price list freeze.
	/// </summary>
	private void Update()
	{
		m_Cooldown -= Time.deltaTime;
		if (m_Cooldown < 0 && m_CanRapid)
		{
			if (m_Contract.Timer <= 0)
			{
				// The tick that sees the timer reach zero still redraws the text and the price
				// list, and that last redraw switches the button to its close state.
				m_CanRapid = false;
			}

			m_remainTime.text = Tools.GetHHMMSStime(TimeSpan.FromSeconds(m_Contract.Timer));
			m_Cooldown = 1f;
			CreateResourceList();
		}
	}

	private void OnPress()
	{
		CloseWindow();
	}

	protected override void OnClosed()
	{
		m_closeButton.OnButtonClick -= OnCloseButtonClick;
		m_buildButton.OnButtonClick -= OnBuildButtonClick;
		m_Contract.OnCloseRapidWindow -= ForceCloseWindow;
	}

	private void CreateRewardList()
	{
		Tools.DestroyAllChildren(m_rewardList.transform);
		Pay reward = m_Contract.GetFixedReward();
		if (reward.m_GameMoney > 0)
		{
			UIResourceItem item = Tools.CreateBigResourceItem(m_rewardList.gameObject);
			item.EnableLack = false;
			item.Init(UIResourceItem.SILVER, reward.m_GameMoney);
		}

		if (reward.m_Experience > 0)
		{
			UIResourceItem item = Tools.CreateBigResourceItem(m_rewardList.gameObject);
			item.Init(LocMan.GetStr("experience_label"), 900005, reward.m_Experience);
		}

		foreach (ItemPrice priceData in reward.m_Items)
		{
			BaseItem inventoryItem = PrefabData<ItemManager>.Instance.GetItem(priceData.m_ItemId);
			// Items whose id the ItemManager does not know, or whose amount is zero or less, are
			// left out.
			if (inventoryItem != null && priceData.m_Amount > 0)
			{
				UIResourceItem item = Tools.CreateBigResourceItem(m_rewardList.gameObject);
				item.EnableLack = false;
				item.Init(LocMan.GetStr(inventoryItem.m_itemNameKey), priceData.m_ItemId, priceData.m_Amount);
			}
		}

		// Reputation is shown only for contracts tied to a city item, and only when the computed
		// amount, scaled by the contract's reputation factor, is not zero.
		if (m_Contract.ContractData.m_CityItemId != 0)
		{
			int reputation = Tools.GetReputationAmount(m_Contract.ContractData.m_CityItemId, reward.m_Items, m_Contract.Factors.GetResultReputationFactor());

			if (reputation != 0)
			{
				UIResourceItem item = Tools.CreateBigResourceItem(m_rewardList.gameObject);
				item.Init(LocMan.GetStr("city_reputation"), 900014, reputation);
			}
		}

		m_rewardList.Reposition();
	}

	private void CreateResourceList()
	{
		Tools.DestroyAllChildren(m_priceList.transform);
		Pay pay = m_Contract.RapidPrice;
		// The price counts as free only when both money amounts are zero and no item has a
		// positive amount. For example, RealMoney 0, GameMoney 0 and one item with amount 0 shows
		// the free object.
		if (pay.m_RealMoney == 0 && pay.m_GameMoney == 0 && (pay.m_Items == null || !pay.m_Items.Any(x => x.m_Amount > 0)))
		{
			m_PriceObject.SetActive(false);
			m_FreePriceObject.SetActive(true);
		}
		else
		{

			m_PriceObject.SetActive(true);
			m_FreePriceObject.SetActive(false);

			if (pay.m_RealMoney > 0)
			{
				UIResourceItem item = Tools.CreateSmallResourceItem(m_priceList.gameObject);
				item.Init(UIResourceItem.GOLD, pay.m_RealMoney);
				item.EnableLack = true;
			}

			if (pay.m_GameMoney > 0)
			{
				UIResourceItem item = Tools.CreateSmallResourceItem(m_priceList.gameObject);
				item.Init(UIResourceItem.SILVER, pay.m_GameMoney);
				item.EnableLack = true;
			}

			m_buildButton.GetComponentInChildren<UISprite>().spriteName = pay.m_RealMoney > 0 ? "gold_button" : "blue_button";
			if (pay.m_Items != null && pay.m_Items.Count() > 0)
			{
				foreach (ItemPrice price in pay.m_Items)
				{
					if (price.m_Amount > 0)
					{
						UIResourceItem item = Tools.CreateSmallResourceItem(m_priceList.gameObject);
						item.Init(price.m_ItemId, price.m_Amount);
						item.EnableLack = true;
					}
				}
			}
			m_priceList.repositionNow = true;
		}

		// This runs after both branches, so an expired timer replaces the label and sprite even
		// when the price is free.
		if (m_CanRapid)
		{
			m_ButtonLabel.text = LocMan.GetStr("speedup_button_simple");
		}
		else
		{
			m_buildButton.GetComponentInChildren<UISprite>().spriteName = "blue_button";
			m_ButtonLabel.text = LocMan.GetStr("button_close");
		}
	}


	private void CloseWindow()
	{
		Close();
	}

	private void OnCloseButtonClick(UIBaseControl obj)
	{
		ActionQueue.CancelActionQueue();
		CloseWindow();
	}

	private void ForceCloseWindow()
	{
		// Removed here as well as in OnClosed, so the contract stops calling this window as soon
		// as it asks it to close.
		m_Contract.OnCloseRapidWindow -= ForceCloseWindow;
		CloseWindow();
	}

	private void OnBuildButtonClick(UIBaseControl obj)
	{
		// When Rapid returns false the window stays open. After the timer has expired, the same
		// button only closes.
		if (m_CanRapid)
		{
			if (m_Contract.Rapid())
			{
				CloseWindow();
			}
		}
		else
		{
			CloseWindow();
		}
	}

	public void ShowRapidGuide(int[] SendedIDs)
	{
		// The guide is shown only if the list holds the contract's item id or its own id.
		// Otherwise the pending action queue is cancelled.
		if (!SendedIDs.Contains(m_Contract.ItemData.m_itemId) && !SendedIDs.Contains(m_Contract.Id))
		{
			ActionQueue.CancelActionQueue();
			return;
		}

		var button = m_buildButton.GetComponent<BaseGuide>();
		if (button != null)
		{
			button.ShowGuide();
		}
	}

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		// Only the speed-up component is handled. The event's string value is sent with Unity's
		// SendMessage to the build button's GameObject, and true reports that it was handled.
		if (componentIdentifier == ComponentId.ButtonSpeedUp)
		{
			m_buildButton.SendMessage(eventIdentifier.GetStringValue());
			return true;
		}

		return false;
	}

	[SerializeField] private UIBaseButton m_closeButton;
	[SerializeField] private UIAllignedGridPlus m_priceList;
	[SerializeField] private UILabel m_priceLabel;

	[SerializeField] private UIAllignedGridPlus m_rewardList;
	[SerializeField] private UILabel m_rewardLabel;

	[SerializeField] private UILabel m_timeLabel;
	[SerializeField] private UIWindowCaption m_WindowCaption;
	[SerializeField] private UILabel m_remainTime;

	[SerializeField] private UIBaseButton m_buildButton;

	[SerializeField] private UISlicedTiledSprite m_background;

	[SerializeField] private GameObject m_PriceObject;
	[SerializeField] private GameObject m_FreePriceObject;

	[SerializeField] private UILabel m_ButtonLabel;
	public Contract m_Contract;
	private float m_Cooldown;
	/// <summary>
	/// Cleared only by Update when the contract timer reaches zero. It decides both the button's
	/// look and what a click does.
	/// </summary>
	private bool m_CanRapid = true;
}
