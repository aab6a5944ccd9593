using System;
using System.Linq;
using UnityEngine;

public class UIResourceItem : MonoBehaviour
{
	public const int CLOCK = -1;
	public const int GOLD = -2;
	public const int SILVER = -3;
	public const int EXPERIENCE = -4;
	public const int REPUTATION = -5;
	public const int TRAIN_TRANSPORT = -6;
	public const int WATER_TRANSPORT = -7;
	public const int AIR_TRANSPORT = -8;
	public const int USER_RATING = -9;

	[SerializeField] protected UIBaseButton m_infoButton;
	[SerializeField] protected UIBaseButton m_FindButton;
	[SerializeField] protected UIBaseImage m_resourceIcon;
	[SerializeField] protected UILabel m_resourceNameLabel;
	[SerializeField] protected UILabel m_resourceLabel;
	[SerializeField] protected Color m_NormalColor = Color.white;
	[SerializeField] protected Color m_LackColor = Color.red;

	public Action<int> m_OnFindButtonClick;

	protected int m_ItemId;
	protected int m_Amount;
	protected string m_name;
	protected bool m_ShowTooltip;
	protected bool m_EnableLack;
	protected bool m_EnableLackWithPrice = true;
	protected bool m_EnableFindButton;
	protected MapObjectStorage m_MineStorage;

	public bool ShowTooltip { get { return m_ShowTooltip; } set { m_ShowTooltip = value; } }

	public bool EnableLack { get { return m_EnableLack; } set { m_EnableLack = value; UpdateAmount(m_Amount); } }

	public bool EnableLackWithPrice { get { return m_EnableLackWithPrice; } set { m_EnableLackWithPrice = value; UpdateAmount(m_Amount); } }

	public bool EnableFindButton
	{
		get { return m_EnableFindButton; }
		set
		{
			m_EnableFindButton = value;
			if (m_FindButton != null)
			{
				m_FindButton.gameObject.SetActive(value);
			}
		}
	}

	public bool EnablePrice
	{
		get { return m_resourceLabel == null || m_resourceLabel.gameObject.activeSelf; }
		set
		{
			if (m_resourceLabel != null)
			{
				m_resourceLabel.gameObject.SetActive(value);
			}
		}
	}

	public void LinkMapObjectStorage(MapObjectStorage storage)
	{
		m_MineStorage = storage;
		UpdateAmount(m_Amount);
	}

	public virtual void Init(int itemId, int amount, bool showTooltip = false)
	{
		m_ItemId = itemId;
		m_ShowTooltip = showTooltip;
		int iconId = itemId;
		string name = string.Empty;
		BaseItem item = itemId > 0 ? ItemManager.Instance.GetItem(itemId) : null;
		if (item != null)
		{
			name = LocMan.GetStr(item.m_itemNameKey);
		}
		else
		{
			int index = -itemId - 1;
			int[] icons = { 900001, 900003, 900004, 900005, 900014, 900016, 900017, 900018, 900021 };
			string[] keys = { "time_label", "money_real_label", "money_game_label", "experience_label", "city_reputation", "train_transport_label", "water_transport_label", "air_transport_label", "user_rating_label" };
			if (index >= 0 && index < icons.Length)
			{
				iconId = icons[index];
				name = LocMan.GetStr(keys[index]);
			}
		}
		SetView(name, iconId);
		UpdateAmount(amount);
		Subscribe();
	}

	public virtual void Init(string name, int iconId, int amount)
	{
		m_ItemId = 0;
		SetView(name, iconId);
		UpdateAmount(amount);
	}

	public virtual void Init(string name, int iconId, string amountText)
	{
		m_ItemId = 0;
		SetView(name, iconId);
		if (m_resourceLabel != null)
		{
			m_resourceLabel.color = m_NormalColor;
			m_resourceLabel.text = amountText;
		}
	}

	public virtual void Init(ItemPrice itemPrice)
	{
		Init(itemPrice.m_ItemId, itemPrice.m_Amount, true);
	}

	public virtual void UpdateAmount(int amount)
	{
		m_Amount = amount;
		if (m_resourceLabel == null)
		{
			return;
		}
		if (m_ItemId == CLOCK)
		{
			m_resourceLabel.color = m_NormalColor;
			m_resourceLabel.text = Drameren.Tools.GetHHMMSStime(TimeSpan.FromSeconds(amount));
			return;
		}
		int owned = GetOwnedAmount();
		bool lack = m_EnableLack && owned >= 0 && owned < amount;
		if (lack && m_EnableLackWithPrice && m_ItemId != GOLD && amount.ToString().Length < 3)
		{
			m_resourceLabel.color = m_NormalColor;
			m_resourceLabel.text = string.Format("[{0}]{1}[-]/{2}", Drameren.Tools.ColorToHex(m_LackColor), owned, amount);
		}
		else
		{
			m_resourceLabel.color = lack && m_ItemId != GOLD ? m_LackColor : m_NormalColor;
			m_resourceLabel.text = amount.ToString();
		}
	}

	// What the player has of this resource, or -1 where the resource is nothing to own.
	private int GetOwnedAmount()
	{
		switch (m_ItemId)
		{
			case GOLD: return PlayerProfileManager.Instance.MoneyReal;
			case SILVER: return PlayerProfileManager.Instance.MoneyGame;
			case TRAIN_TRANSPORT: return TransportManager.Instance.Engines.Count(arg => arg.Type == TransportType.Train);
			case WATER_TRANSPORT: return TransportManager.Instance.Engines.Count(arg => arg.Type == TransportType.Water);
			case AIR_TRANSPORT: return TransportManager.Instance.Engines.Count(arg => arg.Type == TransportType.Air);
		}
		if (m_ItemId <= 0)
		{
			return -1;
		}
		InventorySlot slot = InventoryManager.Instance.GetSlot(m_ItemId);
		int items = slot != null ? slot.Amount : 0;
		return m_MineStorage != null ? items + m_MineStorage.GetItemsAmount(m_ItemId) : items;
	}

	// Each Init sets an amount and shows it; EnablePrice = false after Init hides it again.
	private void SetView(string name, int iconId)
	{
		m_name = name;
		EnablePrice = true;
		if (m_resourceIcon != null)
		{
			m_resourceIcon.TextureId = iconId;
		}
		if (m_resourceNameLabel != null)
		{
			m_resourceNameLabel.text = name;
		}
	}

	private bool m_Subscribed;

	private void Subscribe()
	{
		if (m_Subscribed)
		{
			return;
		}
		m_Subscribed = true;
		if (m_infoButton != null)
		{
			m_infoButton.OnTooltipShow += OnInfoButtonTooltip;
			m_infoButton.OnButtonClick += OnInfoButtonClicked;
			m_infoButton.OnButtonDrag += OnInfoButtonDrag;
		}
		if (m_FindButton != null)
		{
			m_FindButton.OnButtonClick += OnFindButtonClicked;
			m_FindButton.gameObject.SetActive(m_EnableFindButton);
		}
		if (PlayerProfileManager.Instance != null)
		{
			PlayerProfileManager.Instance.OnUpdateMoney += OnUpdateMoney;
		}
		if (InventoryManager.Instance != null)
		{
			InventoryManager.Instance.OnItemAdd += OnUpdateItem;
			InventoryManager.Instance.OnItemRemove += OnUpdateItem;
		}
	}

	private void OnUpdateMoney()
	{
		UpdateAmount(m_Amount);
	}

	private void OnUpdateItem(InventorySlot slot, int amount)
	{
		UpdateAmount(m_Amount);
	}

	protected void OnInfoButtonTooltip(UIBaseControl sender, bool show)
	{
		UITooltipCamera tooltip = GUIManager.Instance != null ? GUIManager.Instance.TooltipCamera : null;
		if (tooltip == null)
		{
			return;
		}
		if (show && m_ShowTooltip)
		{
			tooltip.ShowTooltipWithText(m_name);
		}
		else
		{
			tooltip.HideTooltipWithText();
		}
	}

	protected void OnInfoButtonClicked(UIBaseControl sender)
	{
		OnInfoButtonTooltip(sender, true);
	}

	protected void OnInfoButtonDrag(UIBaseControl sender, Vector2 delta)
	{
		OnInfoButtonTooltip(sender, false);
	}

	protected void OnFindButtonClicked(UIBaseControl sender)
	{
		if (m_OnFindButtonClick != null)
		{
			m_OnFindButtonClick(m_ItemId);
		}
	}

	public virtual void OnDestroy()
	{
		if (!m_Subscribed)
		{
			return;
		}
		if (PlayerProfileManager.Instance != null)
		{
			PlayerProfileManager.Instance.OnUpdateMoney -= OnUpdateMoney;
		}
		if (InventoryManager.Instance != null)
		{
			InventoryManager.Instance.OnItemAdd -= OnUpdateItem;
			InventoryManager.Instance.OnItemRemove -= OnUpdateItem;
		}
	}
}
