/*
 * Drives an item panel for something that can be repaired: it shows the waiting or in-progress
 * state, counts down the repair time every frame, and sends the main button to the right window.
 * Init must run before anything else, because Refresh, Update's timer and the button handler all
 * read m_RepaiableItem. Init also subscribes to the item's repair-state changes; each change
 * redraws the panel and raises OnRepairComplete or OnStartRepairing. When exploit mode is on and
 * the item is exploitable, the main button ends exploitation instead of handling repair.
 */
using Dependencies.Logger;
using System;
using System.Linq;
using UnityEngine;

public class UIRepairableItem : MonoBehaviour
{
	public UIItemPanelView m_PanelView;
	/// <summary>
	/// Assigned by Init; OnDisable removes the state-change subscription that Init adds.
	/// </summary>
	public IRepairableItem m_RepaiableItem;
	public bool m_ShowTopCableFix = true;
	private bool m_IsTransportWindowPanel;
	private bool m_UseExploitable;


	public event Action<UIRepairableItem> OnRepairComplete;
	public event Action<UIRepairableItem> OnStartRepairing;
	public event Action<GameObject> OnExploitChange;

	private void Awake()
	{
		this.m_PanelView = base.GetComponent<UIItemPanelView>();
		this.m_PanelView.OnMainButtonClick += this.OnMainButtonClick;
		this.m_PanelView.OnInfoButtonClick += this.OnInfoButtonClick;
		// A click on the panel body and a click on the main button run the same handler.
		this.m_PanelView.OnPanelButtonClick += this.OnMainButtonClick;
		this.m_PanelView.OnTooltip += this.OnTooltip;
	}

	private void OnDisable()
	{
		// Drops every OnRepairComplete subscriber, while OnStartRepairing and OnExploitChange keep
		// theirs. State changes are not followed again until Init runs.
		this.OnRepairComplete = null;
		if (this.m_RepaiableItem != null)
		{
			this.m_RepaiableItem.OnRepairStateChange -= this.OnEngineStateChanged;
		}
	}

	private void OnDestroy()
	{
		if (this.m_PanelView != null)
		{
			this.m_PanelView.OnMainButtonClick -= this.OnMainButtonClick;
			this.m_PanelView.OnInfoButtonClick -= this.OnInfoButtonClick;
			this.m_PanelView.OnPanelButtonClick -= this.OnMainButtonClick;
			this.m_PanelView.OnTooltip -= this.OnTooltip;
		}
	}

	public void Init(IRepairableItem item, bool transportPanel = false, bool useExploitable = false)
	{
		this.m_UseExploitable = useExploitable;
		this.m_IsTransportWindowPanel = transportPanel;
		this.m_RepaiableItem = item;
		this.m_PanelView.SetEmpty();
		this.m_RepaiableItem.OnRepairStateChange += this.OnEngineStateChanged;
		this.m_PanelView.m_IconBackground.gameObject.SetActive(true);
		// Turned on here but overwritten below according to the item type.
		this.m_PanelView.m_InfoButton.gameObject.SetActive(true);
		if (this.m_RepaiableItem is TransportEngine)
		{
			TransportEngine transportEngine = (TransportEngine)this.m_RepaiableItem;
			this.m_PanelView.m_RatingObject.gameObject.SetActive(true);
			this.m_PanelView.m_RatingObject.SetMaxRating(transportEngine.Modification.MaxLevel);
			this.m_PanelView.m_RatingObject.SetRating(transportEngine.Modification.Level);
		}
		else
		{
			this.m_PanelView.m_RatingObject.gameObject.SetActive(false);
		}
		this.m_PanelView.m_itemImageTransport.gameObject.SetActive(true);
		this.m_PanelView.m_itemImageGoods.gameObject.SetActive(false);
		this.m_PanelView.m_itemImageTransport.TextureId = m_RepaiableItem.Item.m_itemId;
		this.m_PanelView.m_ItemNameLabel.text = LocMan.GetStr(this.m_RepaiableItem.Item.m_itemNameKey);
		this.m_PanelView.m_InfoPanel.gameObject.SetActive(true);
		this.m_PanelView.m_ContractInfo.gameObject.SetActive(false);
		// The info button is hidden for items of type Thing.
		bool active = this.m_RepaiableItem.Item.Type != BaseItem.ItemType.Thing;
		this.m_PanelView.m_InfoButton.gameObject.SetActive(active);
		if (this.m_IsTransportWindowPanel)
		{
			this.m_PanelView.m_TopCableFix.gameObject.SetActive(false);
		}
		else
		{
			this.m_PanelView.m_TopCableFix.gameObject.SetActive(this.m_ShowTopCableFix && true);
		}
		if (this.m_RepaiableItem.Item.m_InventoryBack == ItemInventoryBack.Gold)
		{
			this.m_PanelView.SetBackground(UIItemPanelView.BackgroundType.Gold);
		}
		else
		{
			this.m_PanelView.SetBackground(UIItemPanelView.BackgroundType.Default);
		}
		this.m_PanelView.SetMainContentOffset(default(Vector3));
		if (this.m_PanelView.DurabilityBar != null)
		{
			this.m_PanelView.DurabilityBar.gameObject.SetActive(false);
		}
		this.Refresh();
	}

	private void OnInfoButtonClick(UIItemPanelView obj)
	{
		if (this.m_RepaiableItem != null)
		{
			if (this.m_RepaiableItem is RepairableItemProxy)
			{
				// A proxy groups several items, and its first wrapped item stands in for the whole
				// group in the info window.
				UiUtility.ShowObjectInformationWindow((this.m_RepaiableItem as RepairableItemProxy).RepairableItems.FirstOrDefault<IRepairableItem>());
			}
			else
			{
				UiUtility.ShowObjectInformationWindow(this.m_RepaiableItem);
			}
		}
	}

	private void Update()
	{
		if (this.m_RepaiableItem != null)
		{
			this.RefreshRemainingTime();
		}
	}

	private void OnEngineStateChanged(IRepairableItem arg1, RepairState state)
	{
		this.Refresh();
		if (state == RepairState.Complete && this.OnRepairComplete != null)
		{
			this.OnRepairComplete(this);
		}
		if (state == RepairState.Repairing && this.OnStartRepairing != null)
		{
			this.OnStartRepairing(this);
		}
	}

	private void OnMainButtonClick(UIItemPanelView obj)
	{
		// Exploit mode is checked before the repair state, so an exploitable item never opens a
		// repair window from this button.
		if (this.m_UseExploitable && this.m_RepaiableItem.Exploitable)
		{
			TransportEngine transportEngine = this.m_RepaiableItem as TransportEngine;
			if (transportEngine != null)
			{
				TransportManager.Instance.ExploitController.FinishExploiting(transportEngine, null);
				if (this.OnExploitChange != null)
				{
					this.OnExploitChange(base.gameObject);
				}
			}
		}
		else if (this.m_RepaiableItem.RepairState == RepairState.WaitingForRepair)
		{
			TransportItem transportItem = this.m_RepaiableItem.Item as TransportItem;
			if (transportItem != null)
			{
				// Counts engines with the same item id that are broken and in the Broken state.
				// With 2 or more, the multi-item window UIRepairWindowEX opens; with 1 (or 0), the
				// single-item window opens.
				int num = (from x in TransportManager.Instance.Engines
				where x.ItemData.m_itemId == this.m_RepaiableItem.Item.m_itemId && x.Broken && x.State == TransportEngineState.Broken
				select x).Count<TransportEngine>();
				if (num > 1)
				{
					WindowsManager.Instance.OpenWindow("UIRepairWindowEX", this.m_RepaiableItem, false, false);
				}
				else
				{
					WindowsManager.Instance.OpenWindow("UIRepairWindow", this.m_RepaiableItem, false, false);
				}
			}
			else
			{
				WagonItem wagonItem = this.m_RepaiableItem.Item as WagonItem;
				if (wagonItem != null)
				{
					// Does the same count for wagons, except that a wagon must also be waiting for
					// repair.
					int num2 = (from x in TransportManager.Instance.Wagons
					where x.ItemData.m_itemId == this.m_RepaiableItem.Item.m_itemId && x.Broken && x.RepairState == RepairState.WaitingForRepair
					select x).Count<TransportWagon>();
					if (num2 > 1)
					{
						WindowsManager.Instance.OpenWindow("UIRepairWindowEX", this.m_RepaiableItem, false, false);
					}
					else
					{
						WindowsManager.Instance.OpenWindow("UIRepairWindow", this.m_RepaiableItem, false, false);
					}
				}
				else
				{
					// Repairable items that are neither engines nor wagons always open the
					// single-item window.
					WindowsManager.Instance.OpenWindow("UIRepairWindow", this.m_RepaiableItem, false, false);
				}
			}
		}
		else if (this.m_RepaiableItem.RepairState == RepairState.Repairing)
		{
			// While a repair is running, the button opens the speed-up window.
			WindowsManager.Instance.OpenWindow("UIRapidWindow", this.m_RepaiableItem, false, false);
		}
	}

	private void OnTooltip(UIItemPanelView arg1, bool show)
	{
		if (show)
		{
			if (this.m_RepaiableItem == null)
			{
				return;
			}
			if (GUIManager.Instance.TooltipCamera != null)
			{
				GUIManager.Instance.TooltipCamera.ShowTooltipWithText(LocMan.GetStr(this.m_RepaiableItem.Item.m_itemDescriptionKey));
			}
		}
		else if (GUIManager.Instance.TooltipCamera != null)
		{
			GUIManager.Instance.TooltipCamera.HideTooltipWithText();
		}
	}

	public void Refresh()
	{
		// Only the waiting and repairing states change the panel; in any other state it keeps
		// whatever it showed before.
		if (this.m_RepaiableItem.RepairState == RepairState.WaitingForRepair)
		{
			this.m_PanelView.m_RepairPanel.gameObject.SetActive(false);
			this.m_PanelView.m_InfoLabel.gameObject.SetActive(true);
			// For example, an amount of 3 shows the counted text with "3", and an amount of 1
			// shows the plain "need repair" text.
			if (this.m_RepaiableItem.Amount > 1)
			{
				this.m_PanelView.m_InfoLabel.text = LocMan.GetStrFormat("need_repair_count", new object[]
				{
					this.m_RepaiableItem.Amount.ToString()
				});
			}
			else
			{
				this.m_PanelView.m_InfoLabel.text = LocMan.GetStr("need_repair");
			}
			this.m_PanelView.m_MainButton.gameObject.SetActive(true);
			if (this.m_UseExploitable && this.m_RepaiableItem.Exploitable)
			{
				this.m_PanelView.m_MainButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Blue, LocMan.GetStr("reserve_window_to_reserve_btn")));
			}
			else
			{
				// The button turns red when the repair costs any real money, and stays blue when
				// the real-money part is 0 or less.
				this.m_PanelView.m_MainButton.Init(new PanelButtonConfig((this.m_RepaiableItem.RepairPrice.m_RealMoney <= 0) ? PanelButtonConfig.BackgroundColor.Blue : PanelButtonConfig.BackgroundColor.Red, LocMan.GetStr("start_repair_button_text")));
			}
		}
		else if (this.m_RepaiableItem.RepairState == RepairState.Repairing)
		{
			this.m_PanelView.m_RepairPanel.gameObject.SetActive(true);
			this.m_PanelView.m_InfoLabel.gameObject.SetActive(false);
			this.m_PanelView.m_RepairTextLabel.text = LocMan.GetStr("repair_in_progress");
			this.m_PanelView.m_MainButton.gameObject.SetActive(true);
			if (this.m_UseExploitable && this.m_RepaiableItem.Exploitable)
			{
				this.m_PanelView.m_MainButton.Init(new PanelButtonConfig(PanelButtonConfig.BackgroundColor.Blue, LocMan.GetStr("reserve_window_to_reserve_btn")));
			}
			else
			{
				// The same colour rule applies, using the rapid-repair price.
				this.m_PanelView.m_MainButton.Init(new PanelButtonConfig((this.m_RepaiableItem.RapidRepairPrice.m_RealMoney <= 0) ? PanelButtonConfig.BackgroundColor.Blue : PanelButtonConfig.BackgroundColor.Red, LocMan.GetStr("speedup_button_simple")));
			}
		}
	}

	private void RefreshRemainingTime()
	{
		if (this.m_RepaiableItem.RepairState == RepairState.Repairing)
		{
			// Runs every frame from Update, but changes the timer label only while a repair is in
			// progress.
			this.m_PanelView.m_RepairTimerLabel.text = Drameren.Tools.GetHHMMSStime(this.m_RepaiableItem.RemainingTime);
		}
	}
}
