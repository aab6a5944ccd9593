/*
 * Builds the list of air engines that can serve the current contract, lets the player step through
 * it with prev/next buttons, and puts the selected entry to use. SetContractItem or Refresh
 * rebuilds Items through BuildItemsList, keeps the current selection if it is still in the list
 * (otherwise picks the first entry), and redraws. Items holds TransportEngine objects, or at most
 * one TransportItem for a rentable engine. The selection is the shared state: SelectItem changes
 * it, RefreshDisplay draws it according to its runtime type, and the exploit and info buttons act
 * on it.
 */
using Dependencies.Logger;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class UIAirTransportWindowEngineSelector : MonoBehaviour
{
	/// <summary>
	/// Raised only from SelectItem, and only when the selection actually changes; the second
	/// argument is the new selection and may be null.
	/// </summary>
	public event Action<UIAirTransportWindowEngineSelector, System.Object> SelectedItemChange;

	[SerializeField] private UIBaseButton m_InfoButton;
	[SerializeField] private UIBaseButton m_PrevButton;
	[SerializeField] private UIBaseButton m_NextButton;
	[SerializeField] private UIBaseButton m_ExploitButton;
	[SerializeField] private UIBaseImage[] m_ItemImages;
	[SerializeField] private GameObject m_ItemFrame;
	[SerializeField] private UILabel m_NameLabel;
	[SerializeField] private UIEngineWindowRating m_Rating;
	[SerializeField] private GameObject m_RentBadge;
	[SerializeField] private GameObject m_ExploitMessageObject;
	[SerializeField] private UISpriteSlider m_DurabilityBar;

	public UIBaseButton InfoButton { get { return m_InfoButton; } }
	public UIBaseButton PrevButton { get { return m_PrevButton; } }
	public UIBaseButton NextButton { get { return m_NextButton; } }
	public UIBaseButton ExploitButton { get { return m_ExploitButton; } }
	public UIBaseImage[] ItemImages { get { return m_ItemImages; } }
	public GameObject ItemFrame { get { return m_ItemFrame; } }
	public UILabel NameLabel { get { return m_NameLabel; } }
	public UIEngineWindowRating Rating { get { return m_Rating; } }
	public GameObject RentBadge { get { return m_RentBadge; } }
	public GameObject ExploitMessageObject { get { return m_ExploitMessageObject; } }
	public UISpriteSlider DurabilityBar { get { return m_DurabilityBar; } }
	public ContractItem ContractItem { get; private set; }
	/// <summary>
	/// Null until Refresh first runs; the prev/next handlers and DisplayEngine read it, so the list
	/// must be built before an engine can be shown.
	/// </summary>
	public List<object> Items { get; private set; }
	public object SelectedItem { get; private set; }

	public UIAirTransportWindowEngineSelector()
	{
	}
	void Awake()
	{
		ExploitButton.Caption = LocMan.GetStr("reserve_window_use_btn");
		// SelectedItem is still null here unless something selected earlier, so this normally
		// draws the empty state, which never reads Items.
		RefreshDisplay();
		PrevButton.OnButtonClick += OnPrevBottonClicked;
		NextButton.OnButtonClick += OnNextBottonClicked;
		InfoButton.OnButtonClick += OnInfoButtonClicked;
		ExploitButton.OnButtonClick += OnExploitButtonClicked;
	}
	public void SetContractItem(ContractItem contractItem)
	{
		ContractItem = contractItem;
		Refresh();
	}
	public void Refresh()
	{
		if (ContractItem != null)
		{
			Items = BuildItemsList();
		}
		else
		{
			// A missing contract gives an empty list, so the check below selects FirstOrDefault,
			// which is null, and the empty state is shown.
			Items = new List<object>(0);
		}
		// Keeps the player's choice across rebuilds when the same object is still listed;
		// otherwise falls back to the first entry, or null for an empty list.
		if (!Items.Contains(SelectedItem))
		{
			SelectItem(Items.FirstOrDefault());
		}
		RefreshDisplay();
	}
	/// <summary>
	/// Chooses entries by priority: every distinct exploitable engine; else, if an air arrival slot
	/// is free, one non-exploitable engine; else only a 1x1 non-exploitable engine; else a rentable
	/// engine item. Only the first case can give more than one entry.
	/// </summary>
	private List<object> BuildItemsList()
	{
		var items = new List<object>();

		var reserveableEngines = GetDistinctExploitableEngines();
		if (reserveableEngines.Count > 0)
		{
			for (var i = 0; i < reserveableEngines.Count; ++ i)
			{
				items.Add(reserveableEngines[i]);
			}
		}
		else
		{
			var haveFreeArrivalSlot = TransportManager.Instance.ExploitController.GetFreeSlotsCount(TransportType.Air) > 0;
			if (haveFreeArrivalSlot)
			{
				var e = GetNonExploitableEngine();
				if (e != null)
				{
					items.Add(e);
				}
			}
			else
			{
				var e = GetNonExploitableEngine();
				// GetNonExploitableEngine already prefers 1x1 engines, so a larger engine here
				// means no 1x1 candidate exists, and the code falls through to the rent item.
				if (e != null && e.SlotSize == ArrivalSlotSize.size_1x1)
				{
					items.Add(e);
				}
				else
				{
					var i = GetRentEngineItem();
					if (i != null)
					{
						items.Add(i);
					}
				}
			}
		}

		return items;
	}
	/// <summary>
	/// Filters free, unbroken, exploitable air engines whose item id the contract accepts, then
	/// collapses duplicates. Two engines with the same ItemData, modification level and durability
	/// class count as one, and the first one enumerated is kept.
	/// </summary>
	private List<TransportEngine> GetDistinctExploitableEngines()
	{
		var enginesInGarage = TransportManager.Instance.Engines.Where(e =>
			e.ItemData.m_transportType == TransportType.Air &&
			!e.Occupied &&
			!e.Broken &&
			e.Exploitable &&
			ContractItem.m_transportIds.Contains(e.ItemData.m_itemId));

		var reserveableEngines = new List<TransportEngine>();
		foreach (var engine in enginesInGarage)
		{
			var haveSameEngine = reserveableEngines.Any(arg =>
				arg.ItemData == engine.ItemData &&
				arg.Modification.Level == engine.Modification.Level &&
				arg.GetDurabilityClass() == engine.GetDurabilityClass());
			if (!haveSameEngine)
			{
				reserveableEngines.Add(engine);
			}
		}

		reserveableEngines.Sort(CompareEngines);

		return reserveableEngines;
	}
	/// <summary>
	/// Orders by sort index ascending, then item id ascending, then modification level descending,
	/// then durability class ascending. For example, with equal sort index and id, x at level 3 and
	/// y at level 1 returns -1, so the higher level comes first.
	/// </summary>
	private static int CompareEngines(TransportEngine x, TransportEngine y)
	{
		if (x.ItemData.m_sortIndex != y.ItemData.m_sortIndex)
		{
			return x.ItemData.m_sortIndex > y.ItemData.m_sortIndex ? 1 : -1;
		}

		if (x.ItemData.m_itemId != y.ItemData.m_itemId)
		{
			return x.ItemData.m_itemId > y.ItemData.m_itemId ? 1 : -1;
		}

		if (x.Modification.Level != y.Modification.Level)
		{
			return x.Modification.Level > y.Modification.Level ? -1 : 1;
		}

		int xClass = x.GetDurabilityClass(), yClass = y.GetDurabilityClass();
		if (xClass != yClass)
		{
			return xClass > yClass ? 1 : -1;
		}

		return 0;
	}
	/// <summary>
	/// Two passes: first a matching non-exploitable engine with a 1x1 slot size, then any matching
	/// non-exploitable engine of any size.
	/// </summary>
	private TransportEngine GetNonExploitableEngine()
	{
		TransportEngine engine = TransportManager.Instance.Engines.FirstOrDefault(arg =>
				arg.ItemData.m_transportType == TransportType.Air &&
				!arg.Occupied &&
				!arg.Broken &&
				!arg.Exploitable &&
				arg.SlotSize == ArrivalSlotSize.size_1x1 &&
				ContractItem.m_transportIds.Contains(arg.ItemData.m_itemId));
		if (engine == null)
		{
			engine = TransportManager.Instance.Engines.FirstOrDefault(arg =>
				arg.ItemData.m_transportType == TransportType.Air &&
				!arg.Occupied &&
				!arg.Broken &&
				!arg.Exploitable &&
				ContractItem.m_transportIds.Contains(arg.ItemData.m_itemId));
		}

		return engine;
	}
	private TransportItem GetRentEngineItem()
	{
		// Takes the first leasehold air item whose id is among the contract's transport ids, or
		// null if none matches.
		TransportItem rentItem = PrefabData<ItemManager>.Instance.GetItems<TransportItem>(true).FirstOrDefault(arg => arg.m_Leasehold && arg.m_transportType == TransportType.Air && ContractItem.m_transportIds.Contains(arg.m_itemId));
		return rentItem;
	}
	void OnExploitButtonClicked(UIBaseControl sender)
	{
		// Only a TransportEngine can be exploited; when a rent item is selected the cast gives
		// null and the click does nothing.
		var engine = (SelectedItem as TransportEngine);
		if(engine != null && TransportManager.Instance.ExploitController.StartExploiting(engine, null))
		{
			// Rebuilds the list after a successful start, since the engine's state has changed; if
			// it no longer qualifies, Refresh selects the first remaining entry.
			Refresh();
		}
	}
	void OnInfoButtonClicked(UIBaseControl sender)
	{
		UiUtility.ShowObjectInformationWindow(SelectedItem);
	}
	void OnPrevBottonClicked(UIBaseControl sender)
	{
		OffsetSelectedItem(-1);
	}
	void OnNextBottonClicked(UIBaseControl sender)
	{
		OffsetSelectedItem(1);
	}
	private void OffsetSelectedItem(int indexOffset)
	{
		// IndexOf returns -1 when nothing is selected, so the buttons then do nothing.
		int indexOld = Items.IndexOf(SelectedItem);
		if (indexOld >= 0)
		{
			// Adding Count keeps the dividend non-negative, because C# % keeps the sign. With 3
			// items, stepping back from index 0 gives (0 - 1 + 3) % 3 = 2, which wraps to the last
			// entry.
			int indexNew = (indexOld + indexOffset + Items.Count) % Items.Count;
			SelectItem(Items[indexNew]);
		}
	}
	public void SelectItem(System.Object item)
	{
		// Both sides are typed object, so this is a reference comparison; selecting the already
		// selected object neither redraws nor raises the event.
		if(SelectedItem != item)
		{
			SelectedItem = item;
			RefreshDisplay();

			if (SelectedItemChange != null)
			{
				SelectedItemChange(this, SelectedItem);
			}
		}
	}
	private void RefreshDisplay()
	{
		if(SelectedItem is TransportEngine)
		{
			DisplayEngine(SelectedItem as TransportEngine);
		}
		else if (SelectedItem is TransportItem)
		{
			DisplayEngineItem(SelectedItem as TransportItem);
		}
		else
		{
			DisplayEmpty();
		}
	}
	private void DisplayEngine(TransportEngine engine)
	{
		foreach (var itemImage in m_ItemImages)
		{
			itemImage.TextureId = engine.ItemData.m_itemId;
		}
		// The message appears only for engines that cannot be exploited, such as the fallback
		// engine from GetNonExploitableEngine.
		ExploitMessageObject.SetActive(!engine.Exploitable);
		ItemFrame.SetActive(true);
		InfoButton.gameObject.SetActive(true);
		NameLabel.text = LocMan.GetStr(engine.ItemData.m_itemNameKey);
		Rating.SetValue(engine.Modification.Level, engine.Modification.MaxLevel, engine.ItemData.m_InventoryBack == ItemInventoryBack.Gold);
		RentBadge.SetActive(engine.ItemData.m_Leasehold);
		// Navigation is shown only when there is something to step to.
		NextButton.gameObject.SetActive(Items.Count > 1);
		PrevButton.gameObject.SetActive(Items.Count > 1);
		var durability = engine.GetCurrentDurabilityNormalized();
		DurabilityBar.Value = durability;
		DurabilityBar.Color = TransportDamageUtility.CalculateDurabilityClassColor(durability);
		DurabilityBar.gameObject.SetActive(true);
	}
	private void DisplayEngineItem(TransportItem item)
	{
		foreach (var itemImage in m_ItemImages)
		{
			itemImage.TextureId = item.m_itemId;
		}
		ExploitMessageObject.SetActive(false);
		ItemFrame.SetActive(true);
		InfoButton.gameObject.SetActive(true);
		NameLabel.text = LocMan.GetStr(item.m_itemNameKey);
		// A rent item has no modification or wear of its own, so the rating is zeroed and the bar
		// is shown full at 1.
		Rating.SetValue(0, 0, false);
		RentBadge.SetActive(item.m_Leasehold);
		NextButton.gameObject.SetActive(Items.Count > 1);
		PrevButton.gameObject.SetActive(Items.Count > 1);
		var durability = 1f;
		DurabilityBar.Value = durability;
		DurabilityBar.Color = TransportDamageUtility.CalculateDurabilityClassColor(durability);
		DurabilityBar.gameObject.SetActive(true);
	}
	private void DisplayEmpty()
	{
		foreach (var itemImage in m_ItemImages)
		{
			// Every image gets the same fixed texture id when nothing is selected.
			itemImage.TextureId = 990008;
		}
		ExploitMessageObject.SetActive(false);
		ItemFrame.SetActive(false);
		InfoButton.gameObject.SetActive(false);
		NameLabel.text = string.Empty;
		Rating.SetValue(0, 0, false);
		RentBadge.SetActive(false);
		NextButton.gameObject.SetActive(false);
		PrevButton.gameObject.SetActive(false);
		DurabilityBar.gameObject.SetActive(false);
	}
}
