/*
 * Shows a map zone's cities, mines and purchase options, and opens the zone when it is bought.
 * OnOpened takes the zone from the context and calls Refresh. Refresh rebuilds the city, mine and
 * purchase or lock blocks from fresh item instances, then ArrangeContent stacks the visible blocks
 * and resizes the background. The purchase buttons build a single-currency price and pass it to
 * Purchase, which withdraws it, reports statistics, opens the zone, plays a sound and closes the
 * window.
 */
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIOpenZoneWindow : UIBaseWindow
{
	[SerializeField] private UIBaseButton m_CloseButton;

	[SerializeField] private UILabel m_LockLabel;

	[SerializeField] private UIWidget m_BackgroundWidget;
	[SerializeField] private UIResizer m_FrameWidget;

	[SerializeField] private UIZoneCityItem    m_CityItemPrefab;
	[SerializeField] private UIZoneMineItem    m_MineItemPrefab;
	[SerializeField] private UIZonePurchaseItem m_PurchaseItemPrefab;

	[SerializeField] private Transform m_CityBlock;
	[SerializeField] private Transform m_MineBlock;
	[SerializeField] private Transform m_PurchaseBlock;
	[SerializeField] private Transform m_LockBlock;

	[SerializeField] private UIGridPlus m_CityGrid;
	[SerializeField] private UIGridPlus m_MineGrid;
	[SerializeField] private UIGridPlus m_PurchaseGrid;

	/// <summary>
	/// Heights in local units that ArrangeContent subtracts for the top gap and for each visible
	/// block.
	/// </summary>
	[SerializeField] private float m_SpaceBlockSize;
	[SerializeField] private float m_CityBlockSize;
	[SerializeField] private float m_MineBlockSize;
	[SerializeField] private float m_PurchaseBlockSize;
	[SerializeField] private float m_LockBlockSize;

	private GlobalMapZone               m_Zone;

	/// <summary>
	/// Instances created by the last Refresh; each refresh destroys and clears them before building
	/// new ones.
	/// </summary>
	private List<UIZoneCityItem>    m_CityItems     = new List<UIZoneCityItem>();
	private List<UIZoneMineItem>    m_MineItems     = new List<UIZoneMineItem>();
	private List<UIZonePurchaseItem>    m_PurchaseItems     = new List<UIZonePurchaseItem>();

	protected override void OnOpened(object baseContext)
	{
		// A context that is not a GlobalMapZone gives null, and the city and mine blocks then stay
		// hidden.
		this.m_Zone = (baseContext as GlobalMapZone);

	    this.Refresh();
	    // OnClosed removes this handler, so reopening the window does not subscribe it twice.
	    this.m_CloseButton.OnButtonClick += OnCloseButtonClicked;
	}

	protected override void OnClosed()
	{
		this.m_CloseButton.OnButtonClick -= OnCloseButtonClicked;
	}

	public void Refresh()
	{
		this.RefreshCityContent();
		this.RefreshMineContent();
		this.RefreshPurchaseContent();

		this.ArrangeContent();
	}

	private void RefreshCityContent()
	{
		// Clearing the list after Destroy keeps the next refresh from touching these rows again.
		for(int i = 0; i < m_CityItems.Count; i++)
			Destroy(m_CityItems[i].gameObject);

		m_CityItems.Clear();

		if(m_Zone != null)
		{
			// Only cities whose item id appears in the zone's m_cityItemIds get a row, in the
			// order of m_cities.
			var cities = CityScreenManager.Instance.m_cities.Where(arg => m_Zone.Item.m_cityItemIds.Contains(arg.m_item.m_itemId)).ToArray();

			foreach(var city in cities)
			{
				var item = this.CreateCityItem();
				m_CityItems.Add(item);

				item.Bind(city.m_item);
			}
		}

		this.m_CityBlock.gameObject.SetActive(m_Zone != null && m_CityItems.Count > 0);
	}

	private void RefreshMineContent()
	{
		for(int i = 0; i < m_MineItems.Count; i++)
			Destroy(m_MineItems[i].gameObject);

		m_MineItems.Clear();

		if(this.m_Zone != null)
		{
			// A mine group gets a row only if its Id is in the zone's list and it has an active
			// mine, whose item data the row shows.
			var mines  = MineManager.Instance.Groups
					.Where(arg => m_Zone.Item.m_mineGroupIds.Contains(arg.Id) && arg.ActiveMine != null);
			
			foreach(var group in mines)
			{	
				var item = this.CreateMineItem();
				this.m_MineItems.Add(item);
				item.Bind(group.ActiveMine.ItemData);
			}
		}
		
		this.m_MineBlock.gameObject.SetActive(m_Zone != null && m_MineItems.Count > 0);
	}

	private void RefreshPurchaseContent()
	{
		for(int i = 0; i < m_PurchaseItems.Count; i++)
			Destroy(m_PurchaseItems[i].gameObject);

		m_PurchaseItems.Clear();

		if(m_Zone)
		{
			// Below the zone's required level, only the lock block shows, with that level in its
			// text. At or above it, a silver row is added if m_priceGame is positive and a gold
			// row if m_priceReal is positive, so a zone with both prices at zero shows an empty
			// purchase block.
			if(PlayerProfileManager.Instance.PlayerLevel >= m_Zone.Item.PlayerLevel)
			{
				if(m_Zone.Item.m_priceGame>0)
				{
					var gameItem  = this.CreatePurchaseItem();
					m_PurchaseItems.Add(gameItem);

					gameItem.name = "00 Silver";

					gameItem.PurchaseButtonClicked += OnPurchaseSilverButtonClicked;
					gameItem.Refresh(UIResourceItem.SILVER, m_Zone.Item.m_priceGame);
				}	

				if(m_Zone.Item.m_priceReal>0)
				{
					var realItem = this.CreatePurchaseItem();
					m_PurchaseItems.Add(realItem);

					realItem.name = "01 Gold";

					realItem.PurchaseButtonClicked += OnPurchaseGoldButtonClicked;
					realItem.Refresh(UIResourceItem.GOLD, m_Zone.Item.m_priceReal);
				}

				m_PurchaseBlock.gameObject.SetActive(true);
				m_LockBlock.gameObject.SetActive(false);
			}
			else
			{
				m_LockLabel.text = LocMan.GetStrFormat("player_req_level", m_Zone.Item.PlayerLevel);
				m_PurchaseBlock.gameObject.SetActive(false);
				m_LockBlock.gameObject.SetActive(true);
			}
		}
		else
		{
			m_PurchaseBlock.gameObject.SetActive(false);
			m_LockBlock.gameObject.SetActive(false);
		}
	}

	private void ArrangeContent()
	{
		// Blocks stack downward from -m_SpaceBlockSize, each visible block taking its own size.
		// With a gap of 20, a city block of 100, the mine block hidden and a purchase block of 80,
		// the city sits at y -20, the purchase block at -120, and the final y is -200.
		var localPosition = new Vector3(0.0f, -m_SpaceBlockSize);

		if(this.m_CityBlock.gameObject.activeSelf)
		{
			this.m_CityBlock.localPosition = localPosition;
			localPosition.y -= m_CityBlockSize;
		}

		if(this.m_MineBlock.gameObject.activeSelf)
		{
			this.m_MineBlock.localPosition = localPosition;
			localPosition.y -= m_MineBlockSize;
		}

		if(this.m_PurchaseBlock.gameObject.activeSelf)
		{
			this.m_PurchaseBlock.localPosition = localPosition;
			localPosition.y -= m_PurchaseBlockSize;
		}

		if(this.m_LockBlock.gameObject.activeSelf)
		{
			this.m_LockBlock.localPosition = localPosition;
			localPosition.y -= m_LockBlockSize;
		}

		var size = this.m_BackgroundWidget.transform.localScale;
		// The background's y scale becomes the total stacked height, 200 in that example, before
		// the frame resizes and the grids lay out their rows.
		size.y = Mathf.Abs(localPosition.y);
		this.m_BackgroundWidget.transform.localScale = size;

		this.m_FrameWidget.UpdateSize();

		this.m_CityGrid.Reposition();
		this.m_MineGrid.Reposition();
		this.m_PurchaseGrid.Reposition();
	}

	private void OnCloseButtonClicked(UIBaseControl sender)
	{
		this.Close();
	}

	private void OnPurchaseGoldButtonClicked(UIZonePurchaseItem sender)
	{
		// Both purchase handlers act only for a zone that is not yet opened.
		if(m_Zone!=null && m_Zone.Opened==false)
		{
			var price = new Drameren.Pay()
			{
				m_RealMoney = m_Zone.Item.m_priceReal
			};

			this.Purchase(price);
		}
	}

	void OnPurchaseSilverButtonClicked(UIZonePurchaseItem sender)
	{
		if(m_Zone != null && m_Zone.Opened == false)
		{
			var price = new Drameren.Pay()
			{
				m_GameMoney = m_Zone.Item.m_priceGame
			};

			this.Purchase(price);
		}
	}

	private void Purchase(Drameren.Pay price)
	{
		if(Tools.CheckWithdraw(price))
		{
			// PurchasedMoneyReal is read before the withdrawal so the report can include how much
			// it changed; 50 before and 45 after reports 5.
			var purchase = PlayerProfileManager.Instance.PurchasedMoneyReal;

			Tools.Withdraw(price, GameTransactionContextType.zone, m_Zone.Item.m_itemId);

			StatisticsManager.Instance.ReportMapZoneOpen(m_Zone.Item.m_itemId, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchase));

			// The zone opens only after CheckWithdraw passes; otherwise nothing happens and the
			// window stays open.
			this.m_Zone.Open();

			SoundManager.Instance.PlaySound("sfx_021");

			this.Close();
		}
	}

	private UIZoneCityItem CreateCityItem()
	{		
		var item = Instantiate(m_CityItemPrefab);
		// Parenting to the grid and resetting position and scale puts the new row at the grid
		// origin at unit size until ArrangeContent repositions the grid.
		item.transform.parent        = this.m_CityGrid.transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale    = Vector3.one;

		return item;
	}

	private UIZoneMineItem CreateMineItem()
	{		
		var item = Instantiate(m_MineItemPrefab);
		item.transform.parent        = this.m_MineGrid.transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale    = Vector3.one;

		return item;
	}

	private UIZonePurchaseItem CreatePurchaseItem()
	{		
		var item = Instantiate(m_PurchaseItemPrefab);
		item.transform.parent        = this.m_PurchaseGrid.transform;
		item.transform.localPosition = Vector3.zero;
		item.transform.localScale    = Vector3.one;

		return item;
	}
}
