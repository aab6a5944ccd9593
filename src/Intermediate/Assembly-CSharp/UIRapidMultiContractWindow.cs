/*
 * Shows two contracts side by side, each with its own caption, price, timer, rapid price and
 * reward lists. OnOpened takes the first two entries of a List<Contract> as the left and right
 * contracts, wires both panels and subscribes to each contract's OnCloseRapidWindow, and OnClosed
 * undoes every subscription. The two private builders take a panel's widgets as arguments, so each
 * panel is drawn only from its own contract. Update refreshes both countdowns and price lists
 * about once a second with no stop condition. Each rapid button reads its contract's Timer at
 * click time rather than a stored flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;
using Logger = Drameren.Utils.Logger;

public class UIRapidMultiContractWindow : UIBaseWindow, IDefaultButtonContainer
{
	public UIBaseButton m_LeftCloseButton;
	public UIAllignedGridPlus m_LeftPriceList;
	public UILabel m_LeftPriceLabel;

	public UIAllignedGridPlus m_LeftRewardList;
	public UILabel m_LeftRewardLabel;

	public UILabel m_LeftTimeLabel;
	public UILabel m_LeftWindowCaptionLabel;
	public UILabel m_LeftRemainTime;
	public UIBaseButton m_LeftRapidButton;
	public UIBaseButton m_RightCloseButton;
	public UIAllignedGridPlus m_RightPriceList;
	public UILabel m_RightPriceLabel;

	public UIAllignedGridPlus m_RightRewardList;
	public UILabel m_RightRewardLabel;

	public UILabel m_RightTimeLabel;
	public UILabel m_RightWindowCaptionLabel;
	public UILabel m_RightRemainTime;
	public UIBaseButton m_RightRapidButton;
	public UILabel m_LeftButtonLabel;
	public UILabel m_RightButtonLabel;

	public GameObject m_LeftPriceObject;
	public GameObject m_LeftFreePriceObject;
	public GameObject m_RightPriceObject;
	public GameObject m_RightFreePriceObject;

	private Contract m_LeftContract;
	private Contract m_RightContract;
	private float m_Cooldown;

	public UIBaseButton DefaultButton
	{
		get { return m_LeftRapidButton; }
	}

	/// <summary>
	/// There is no flag here, so both panels keep refreshing every second even after a timer
	/// reaches zero. The first frame refreshes at once because m_Cooldown starts at 0.
	/// </summary>
	private void Update()
	{
		m_Cooldown -= Time.deltaTime;
		if (m_Cooldown < 0)
		{
			m_Cooldown = 1f;
			m_LeftRemainTime.text = Tools.GetHHMMSStime(TimeSpan.FromSeconds(m_LeftContract.Timer));
			m_RightRemainTime.text = Tools.GetHHMMSStime(TimeSpan.FromSeconds(m_RightContract.Timer));
			CreateResourceList(m_LeftContract, m_LeftPriceList, m_LeftRapidButton, m_LeftButtonLabel, m_LeftPriceObject, m_LeftFreePriceObject);
			CreateResourceList(m_RightContract, m_RightPriceList, m_RightRapidButton, m_RightButtonLabel, m_RightPriceObject, m_RightFreePriceObject);
		}
	}

	protected override void OnOpened(object context)
	{
		// Index 0 feeds the left panel and index 1 the right, and any further entries are ignored.
		var _contrats = context as List<Contract>;

		m_LeftContract = _contrats[0];
		m_RightContract = _contrats[1];

		m_LeftCloseButton.OnButtonClick += OnCloseButtonClick;
		m_LeftRapidButton.OnButtonClick += OnLeftRapidButtonClick;

		m_RightCloseButton.OnButtonClick += OnCloseButtonClick;
		m_RightRapidButton.OnButtonClick += OnRightRapidButtonClick;

		// Either contract can close the whole window, which also closes the other panel.
		m_LeftContract.OnCloseRapidWindow += ForceCloseWindow;
		m_RightContract.OnCloseRapidWindow += ForceCloseWindow;

		m_LeftWindowCaptionLabel.text = m_LeftContract.TitleLabel;
		m_LeftPriceLabel.text = m_LeftContract.PriceLabel;
		m_LeftTimeLabel.text = m_LeftContract.TimerLabel;
		m_LeftRemainTime.text = Tools.GetHHMMSStime(TimeSpan.FromSeconds(m_LeftContract.Timer));

		m_RightWindowCaptionLabel.text = m_RightContract.TitleLabel;
		m_RightPriceLabel.text = m_RightContract.PriceLabel;
		m_RightTimeLabel.text = m_RightContract.TimerLabel;
		m_RightRemainTime.text = Tools.GetHHMMSStime(TimeSpan.FromSeconds(m_RightContract.Timer));

		CreateResourceList(m_LeftContract, m_LeftPriceList, m_LeftRapidButton, m_LeftButtonLabel, m_LeftPriceObject, m_LeftFreePriceObject);
		CreateRewardList(m_LeftContract, m_LeftRewardList);

		CreateResourceList(m_RightContract, m_RightPriceList, m_RightRapidButton, m_RightButtonLabel, m_RightPriceObject, m_RightFreePriceObject);
		CreateRewardList(m_RightContract, m_RightRewardList);
	}

	private void OnPress()
	{
		CloseWindow();
	}

	protected override void OnClosed()
	{
		m_LeftCloseButton.OnButtonClick -= OnCloseButtonClick;
		m_LeftRapidButton.OnButtonClick -= OnLeftRapidButtonClick;
		m_RightCloseButton.OnButtonClick -= OnCloseButtonClick;
		m_RightRapidButton.OnButtonClick -= OnRightRapidButtonClick;
		m_LeftContract.OnCloseRapidWindow -= ForceCloseWindow;
		m_RightContract.OnCloseRapidWindow -= ForceCloseWindow;
	}

	private void CreateRewardList(Contract contract, UIAllignedGridPlus container)
	{
		Tools.DestroyAllChildren(container.transform);
		Pay reward = contract.GetFixedReward();
		if (reward.m_GameMoney > 0)
		{
			UIResourceItem item = Tools.CreateBigResourceItem(container.gameObject);
			item.EnableLack = false;
			item.Init(UIResourceItem.SILVER, reward.m_GameMoney);
		}

		if (reward.m_Experience > 0)
		{
			UIResourceItem item = Tools.CreateBigResourceItem(container.gameObject);
			item.Init(LocMan.GetStr("experience_label"), 900005, reward.m_Experience);
		}
		// A null item list skips both the item rows and the reputation row, since reputation is
		// computed from those items.
		if (reward.m_Items != null)
		{
			foreach (ItemPrice price in reward.m_Items)
			{
				if (price.m_Amount > 0)
				{
					UIResourceItem item = Tools.CreateBigResourceItem(container.gameObject);
					item.EnableLack = false;
					// The row's caption comes from the item's name key, read through a cast to
					// ResourceItem.
					item.Init(LocMan.GetStr((PrefabData<ItemManager>.Instance.GetItem(price.m_ItemId) as ResourceItem).m_itemNameKey), price.m_ItemId, price.m_Amount);
				}
			}

			if (contract.ContractData.m_CityItemId != 0)
			{
				int reputation = Tools.GetReputationAmount(contract.ContractData.m_CityItemId, reward.m_Items, contract.Factors.GetResultReputationFactor());
				if (reputation != 0)
				{
					UIResourceItem item = Tools.CreateBigResourceItem(container.gameObject);
					// The reputation row here gets an empty caption, unlike the experience row
					// above.
					item.Init(string.Empty, 900014, reputation);
				}
			}

		}
		container.Reposition();
	}

	/// <summary>
	/// Fills one panel's price list and sets that panel's button. The caller passes the matching
	/// left or right widgets, and mixing them would draw one contract's price in the other panel.
	/// </summary>
	private void CreateResourceList(Contract contract, UIAllignedGridPlus container, UIBaseButton button, UILabel buttonLabel, GameObject priceObject, GameObject freePriceObject)
	{
		Tools.DestroyAllChildren(container.transform);
		Pay pay = contract.RapidPrice;
		// Free when both money amounts are zero and no item has a positive amount. A null item
		// list counts as no items.
		if (pay.m_RealMoney == 0 && pay.m_GameMoney == 0 && (pay.m_Items == null || !pay.m_Items.Any(x => x.m_Amount > 0)))
		{
			priceObject.SetActive(false);
			freePriceObject.SetActive(true);
		}
		else
		{
			priceObject.SetActive(true);
			freePriceObject.SetActive(false);
			if (pay.m_RealMoney > 0)
			{
				UIResourceItem item = Tools.CreateSmallResourceItem(container.gameObject);
				item.Init(UIResourceItem.GOLD, pay.m_RealMoney);
				item.EnableLack = true;
			}

			if (pay.m_GameMoney > 0)
			{
				UIResourceItem item = Tools.CreateSmallResourceItem(container.gameObject);
				item.Init(UIResourceItem.SILVER, pay.m_GameMoney);
				item.EnableLack = true;
			}
			if (pay.m_Items != null)
			{
				foreach (ItemPrice price in pay.m_Items)
				{
					if (price.m_Amount > 0)
					{
						UIResourceItem item = Tools.CreateSmallResourceItem(container.gameObject);
						item.Init(price.m_ItemId, price.m_Amount);
						item.EnableLack = true;
					}
				}
			}
		}
		// The button state comes from the live timer on every call. Above zero it offers the
		// speed-up, gold when real money is charged and blue otherwise. At zero or below it
		// becomes a blue close button.
		if (contract.Timer > 0)
		{
			buttonLabel.text = LocMan.GetStr("speedup_button_simple");
			button.GetComponentInChildren<UISprite>().spriteName = pay.m_RealMoney > 0 ? "gold_button" : "blue_button";
		}
		else
		{
			buttonLabel.text = LocMan.GetStr("button_close");
			button.GetComponentInChildren<UISprite>().spriteName = "blue_button";
		}

		// Set in both branches, so an emptied list is laid out again too.
		container.repositionNow = true;
	}


	private void CloseWindow()
	{
		Close();
	}

	/// <summary>
	/// Shared by both close buttons, and it closes without cancelling the action queue.
	/// </summary>
	private void OnCloseButtonClick(UIBaseControl obj)
	{
		CloseWindow();
	}

	private void ForceCloseWindow()
	{
		// Both handlers are removed because either contract may be the one firing.
		m_LeftContract.OnCloseRapidWindow -= ForceCloseWindow;
		m_RightContract.OnCloseRapidWindow -= ForceCloseWindow;
		CloseWindow();
	}

	private void OnLeftRapidButtonClick(UIBaseControl obj)
	{
		// Rapid is attempted only while this contract's timer is running, and the window closes
		// only if it succeeds. After expiry the button just closes.
		if (m_LeftContract.Timer > 0)
		{
			if (m_LeftContract.Rapid())
			{
				CloseWindow();
			}
		}
		else
		{
			CloseWindow();
		}
	}

	/// <summary>
	/// Mirrors the left handler for the right contract.
	/// </summary>
	private void OnRightRapidButtonClick(UIBaseControl obj)
	{
		if (m_RightContract.Timer > 0)
		{
			if (m_RightContract.Rapid())
			{
				CloseWindow();
			}
		}
		else
		{
			CloseWindow();
		}
	}



}
