/*
 * A window that lists contracts and city administration tax collections in three tabs, sortable by
 * reward resource or by remaining time, with a paid collect-all button. OnOpened wraps each
 * contract and each available city's administration quarter in a SortContract, wires the buttons
 * and ContractManager events, and starts a coroutine. That coroutine sets the saved tab and sort a
 * frame later, attaches the checkbox handlers and runs the first Refresh. Events and tab changes
 * only set m_PendingRefreshFlag, and Update then calls Refresh at most once per frame. Refresh
 * filters and orders the wrappers, rebinds the existing item views and schedules any missing ones,
 * which Update instantiates one per frame.
 */
using Drameren;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIContractsWindow : UIBaseWindow
{
	[SerializeField]
	private UIGrid m_ItemsGrid;
	[SerializeField]
	private UIDraggablePanel m_DraggablePanel;
	[SerializeField]
	private UIBaseButton m_CloseButton;
	[SerializeField]
	private UIBaseButton m_ScrollUpButton;
	[SerializeField]
	private UIBaseButton m_ScrollDownButton;
	[SerializeField]
	private UIBaseButton m_GetAllButton;
	[SerializeField]
	private UILabel m_GetAllButtonLabel;
	/// <summary>
	/// These are indexed by WindowState value, with 0 for Transport, 1 for CityQuarter and 2 for
	/// MapBuilding; ModeLights and m_ModeRedLights use the same indices.
	/// </summary>
	[SerializeField]
	private UICheckbox[] ModeSelectors = new UICheckbox[3];
	[SerializeField]
	private UISprite[] ModeLights = new UISprite[3];
	[SerializeField]
	private GameObject[] m_ModeRedLights = new GameObject[3];
	/// <summary>
	/// Indexed by SortState value, with 0 for ByResource and 1 for ByTime, as is m_SortLights.
	/// </summary>
	[SerializeField]
	private UICheckbox[] m_SortSelectors = new UICheckbox[2];
	[SerializeField]
	private UISprite[] m_SortLights = new UISprite[2];
	[SerializeField]
	private GameObject m_PrefabItem;
	[SerializeField]
	private UISprite m_GetAllButtonSprite;

	/// <summary>
	/// Refresh sets this when at least one contract or tax is ready; it chooses the gold or grey
	/// collect-all sprite.
	/// </summary>
	private bool m_CollectAllCheck;
	/// <summary>
	/// Set after a paid collect-all that gathered something. It blocks further collect-all clicks
	/// and keeps Refresh from lighting indicators until OnOpened resets it.
	/// </summary>
	private bool m_AllCollected;
	/// <summary>
	/// The number of item views still to instantiate; Update creates one per frame and decrements
	/// this count.
	/// </summary>
	private int m_ItemsCountToCreate;
	private WindowState m_CurrentWindowState;
	private SortState m_CurrentSortState;
	/// <summary>
	/// Item views in grid order, reused by index across refreshes.
	/// </summary>
	private List<UIContractItem> m_ContractItemsList = new List<UIContractItem>();
	/// <summary>
	/// The filtered and ordered subset of m_SortContractData shown in the current tab.
	/// </summary>
	private List<SortContract> m_CurrentContractsList = new List<SortContract>();
	/// <summary>
	/// Wrappers built on open; Refresh re-reads state through them rather than rebuilding them.
	/// </summary>
	private List<SortContract> m_SortContractData = new List<SortContract>();
	private bool m_PendingRefreshFlag;

	protected override void OnOpened(object context)
	{
		// Clears any item views left in the grid before the list is rebuilt.
		Tools.DestroyAllChildren(m_ItemsGrid.transform);
		foreach (Contract contract in ContractManager.Instance.Contracts)
		{
			m_SortContractData.Add(SortContract.CreateSortContract(contract));
		}
		// Drops wrappers whose contract data is missing or fails m_DataCheck.
		m_SortContractData.RemoveAll((SortContract x) => (x.m_ContractData == null || !x.m_ContractData.m_DataCheck));
		foreach (CityScreenLogic city in CityScreenManager.Instance.m_cities.Where((CityScreenLogic x) => x.CityLogic.IsAvailable))
		{
			m_SortContractData.Add(SortContractAdministration.CreateSortContract(city.AdministartionQuarter));
		}
		m_AllCollected = false;
		StartCoroutine(OnOpenedCoroutine());
		// Shows the collect-all price, read from the global parameters, on the button.
		m_GetAllButtonLabel.text = LocMan.GetStrFormat("contracts_window_button", GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.CollectAllContractsPrice).ToString());
		m_CloseButton.OnButtonClick += OnCloseClick;
		m_ScrollUpButton.OnButtonClick += OnScrollUp;
		m_ScrollDownButton.OnButtonClick += OnScrollDown;
		m_GetAllButton.OnButtonClick += OnGetAllButtonClick;
		ContractManager.Instance.OnContractExecuted += OnContractExecuted;
		ContractManager.Instance.OnContractRegister += OnContractRegister;
		ContractManager.Instance.OnContractUnregister += OnContractUnregister;
		ContractManager.Instance.OnContractExecutionCompleted += OnContractExecutionCompleted;
	}

	/// <summary>
	/// Pays the collect-all price once for everything that is ready. It completes waiting contracts
	/// of transport type 0 or 4, collects rewards of contracts in WaitingForClose silently while
	/// keeping excess, and pulls taxes from available quarters. Affordability is checked first, but
	/// the money is withdrawn only if something was actually collected.
	/// </summary>
	private void GetAll()
	{
		Pay pay = new Pay();
		pay.m_RealMoney = GameManager.Instance.m_globalParameters.GetInt(GlobalParameters.Type.CollectAllContractsPrice);
		if (!Tools.CheckWithdraw(pay))
		{
			return;
		}
		bool anyCollected = false;
		// Iterates a copy, so changes to the manager's contract collection during the loop do not
		// disturb the iteration.
		foreach (Contract item in ContractManager.Instance.Contracts.ToList())
		{
			// A contract completed here is checked again just below, so it is collected in the
			// same pass if it has reached WaitingForClose.
			if (item.ItemData.m_transportType == 4 || item.ItemData.m_transportType == 0)
			{
				if (item.State == ContractState.WaitingForComplete)
				{
					item.Complete();
				}
			}
			if (item.State == ContractState.WaitingForClose)
			{
				ContractRewardUtility.CollectContractReward(item, Vector3.zero, ContractRewardCollectionDropMode.Silent, ContractRewardCollectionExcessMode.KeepExcess);
				anyCollected = true;
			}
		}
		foreach (CityScreenLogic item2 in CityScreenManager.Instance.m_cities.Where((CityScreenLogic x) => x.CityLogic.IsAvailable))
		{
			AdministrationQuarterLogic aq = item2.AdministartionQuarter;
			if (aq.CanTaxPull())
			{
				Drop drop = aq.BuildTaxDrop();
				drop.Collect();
				aq.TaxPull();
				anyCollected = true;
			}
		}
		// Contracts still in WaitingForClose after both loops are passed to
		// UISellContractExcessWindow.
		List<Contract> contractdlya = ContractManager.Instance.Contracts.Where((Contract arg) => arg.State == ContractState.WaitingForClose).ToList();
		if (contractdlya.Count > 0)
		{
			UISellContractExcessWindow.ContextData contextData = new UISellContractExcessWindow.ContextData();
			contextData.m_Contracts = contractdlya;
			WindowsManager.Instance.OpenWindow("UISellContractExcessWindow", contextData);
		}
		if (anyCollected)
		{
			Tools.Withdraw(pay, GameTransactionContextType.quarter, 0);
			m_AllCollected = true;
			m_PendingRefreshFlag = true;
		}
	}

	/// <summary>
	/// Ignored after a successful collect-all. Otherwise GetAll runs through the purchase
	/// confirmation window when confirmation is enabled and not locked, or directly when it is not.
	/// </summary>
	private void OnGetAllButtonClick(UIBaseControl obj)
	{
		if (m_AllCollected)
		{
			return;
		}
		if (!GUIManager.Instance.PurchaseConfirmLocked && GUIManager.Instance.PurchaseConfirmEnabled)
		{
			UiUtility.ShowPurchaseConfirmWindow(GetAll);
		}
		else
		{
			GetAll();
		}
	}

	/// <summary>
	/// Converts the position from this window's camera to the top-layer camera so the flying items
	/// start at that point. It then collects the reward, selling any excess.
	/// </summary>
	private bool EmitLootFromContract(Contract contract, Vector3 startPosition)
	{
		Vector3 vector = Tools.ConvertFromOneCameraToAnother(WindowCamera, GUIManager.Instance.m_TopLayerCamera, startPosition);
		return ContractRewardUtility.CollectContractReward(contract, vector, ContractRewardCollectionDropMode.EmitFlyingItems, ContractRewardCollectionExcessMode.SellExcess);
	}

	/// <summary>
	/// Builds the tax drop, collects it and plays the fly animation from the converted position.
	/// </summary>
	private void EmitLootFromAdministration(AdministrationQuarterLogic administration, Vector3 startPosition)
	{
		Vector3 vector = Tools.ConvertFromOneCameraToAnother(WindowCamera, GUIManager.Instance.m_TopLayerCamera, startPosition);
		Drop aqdrop = administration.BuildTaxDrop();
		aqdrop.Collect();
		UiUtility.ShowFlyAnimationForDrop(vector, aqdrop);
	}

	/// <summary>
	/// Every ContractManager handler only flags a refresh, so several events in one frame lead to a
	/// single Refresh in the next Update.
	/// </summary>
	private void OnContractExecutionCompleted(ContractManager arg1, Contract arg2)
	{
		m_PendingRefreshFlag = true;
	}

	private void OnContractUnregister(ContractManager arg1, Contract arg2)
	{
		m_PendingRefreshFlag = true;
	}

	private void OnContractRegister(ContractManager arg1, Contract arg2)
	{
		m_PendingRefreshFlag = true;
	}

	private void OnContractCompleted(ContractManager arg1, Contract arg2)
	{
		m_PendingRefreshFlag = true;
	}

	private void ContractClosed(ContractManager arg1, Contract arg2)
	{
		m_PendingRefreshFlag = true;
	}

	private void OnContractExecuted(ContractManager arg1, Contract arg2)
	{
		m_PendingRefreshFlag = true;
	}

	/// <summary>
	/// The saved tab and sort are checked before their handlers are attached, and the first Refresh
	/// is called directly.
	/// </summary>
	private System.Collections.IEnumerator OnOpenedCoroutine()
	{
		yield return new WaitForEndOfFrame();
		ModeSelectors[(int)m_CurrentWindowState].isChecked = true;
		ModeSelectors[0].onStateChange += OnTransportSectionSelected;
		ModeSelectors[1].onStateChange += OnCityQuarterSectionSelected;
		ModeSelectors[2].onStateChange += OnMapBuildingSectionSelected;
		m_SortSelectors[(int)m_CurrentSortState].isChecked = true;
		m_SortSelectors[0].onStateChange += OnByResourceStateSelected;
		m_SortSelectors[1].onStateChange += OnByTimeStateSelected;
		Refresh();
	}

	/// <summary>
	/// Section handlers act only when a checkbox becomes checked; the unchecking of the previous
	/// tab is ignored.
	/// </summary>
	private void OnTransportSectionSelected(bool change)
	{
		if (change)
		{
			SwitchWindowState(WindowState.Transport);
		}
	}

	private void OnCityQuarterSectionSelected(bool change)
	{
		if (change)
		{
			SwitchWindowState(WindowState.CityQuarter);
		}
	}

	private void OnMapBuildingSectionSelected(bool change)
	{
		if (change)
		{
			SwitchWindowState(WindowState.MapBuilding);
		}
	}

	/// <summary>
	/// A sort change, like a tab change, resets the scroll position and defers the rebuild to
	/// Update.
	/// </summary>
	private void OnByResourceStateSelected(bool change)
	{
		if (change)
		{
			m_CurrentSortState = SortState.ByResource;
			m_PendingRefreshFlag = true;
			m_DraggablePanel.ResetPosition();
		}
	}

	private void OnByTimeStateSelected(bool change)
	{
		if (change)
		{
			m_CurrentSortState = SortState.ByTime;
			m_PendingRefreshFlag = true;
			m_DraggablePanel.ResetPosition();
		}
	}

	/// <summary>
	/// Lights the lamp of the current tab and of the current sort in green; all others are switched
	/// off.
	/// </summary>
	private void RefreshTabs()
	{
		ModeLights[0].spriteName = ((m_CurrentWindowState == WindowState.Transport) ? "lamp_green" : "lamp_off");
		ModeLights[1].spriteName = ((m_CurrentWindowState == WindowState.CityQuarter) ? "lamp_green" : "lamp_off");
		ModeLights[2].spriteName = ((m_CurrentWindowState == WindowState.MapBuilding) ? "lamp_green" : "lamp_off");
		m_SortLights[0].spriteName = ((m_CurrentSortState == SortState.ByResource) ? "lamp_green" : "lamp_off");
		m_SortLights[1].spriteName = ((m_CurrentSortState == SortState.ByTime) ? "lamp_green" : "lamp_off");
	}

	/// <summary>
	/// Selecting the tab that is already current does nothing.
	/// </summary>
	private void SwitchWindowState(WindowState state)
	{
		if (m_CurrentWindowState != state)
		{
			m_CurrentWindowState = state;
			m_PendingRefreshFlag = true;
			m_DraggablePanel.ResetPosition();
		}
	}

	/// <summary>
	/// Rebuilds the visible list. It sets the per-tab red indicators and the collect-all sprite,
	/// refreshes the wrappers, filters them for the tab, sorts them, then rebinds the views and
	/// updates the lamps.
	/// </summary>
	private void Refresh()
	{
		// One flag per tab, indexed like m_ModeRedLights.
		bool[] array = new bool[3]
		{
			false,
			false,
			false
		};
		m_CollectAllCheck = false;
		if (!m_AllCollected)
		{
			foreach (Contract item in ContractManager.Instance.Contracts)
			{
				// A contract ready to complete or close lights CityQuarter for type 0, MapBuilding
				// for type 4, and Transport for any other type.
				if (item.State == ContractState.WaitingForClose || item.State == ContractState.WaitingForComplete)
				{
					if (item.ItemData.m_transportType == 0)
					{
						array[1] = true;
						m_CollectAllCheck = true;
					}
					else if (item.ItemData.m_transportType == 4)
					{
						array[2] = true;
						m_CollectAllCheck = true;
					}
					else
					{
						array[0] = true;
						m_CollectAllCheck = true;
					}
				}
			}
			// Taxes ready in any available city enable the collect-all button but light no tab.
			if (CityScreenManager.Instance.m_cities.Any((CityScreenLogic x) => x.CityLogic.IsAvailable && x.AdministartionQuarter.CanTaxPull()))
			{
				m_CollectAllCheck = true;
			}
		}
		m_GetAllButtonSprite.spriteName = (m_CollectAllCheck ? "gold_button" : "grey_button");
		m_ModeRedLights[0].SetActive(array[0]);
		m_ModeRedLights[1].SetActive(array[1]);
		m_ModeRedLights[2].SetActive(array[2]);
		// Lets each wrapper look its contract up again before filtering and sorting read it.
		foreach (SortContract item2 in m_SortContractData)
		{
			item2.RefreshContract();
		}
		// CityQuarter shows type 0 and the administration wrappers (type -23), and MapBuilding
		// shows type 4. Transport, the default case that also covers Base, shows every other type.
		// Among those, air contracts appear only while their contract exists and is not Idle,
		// Restarting or Closed.
		switch (m_CurrentWindowState)
		{
			case WindowState.CityQuarter:
				m_CurrentContractsList = m_SortContractData.Where((SortContract x) => x.m_ContractType == 0 || x.m_ContractType == -23).ToList();
				break;
			case WindowState.MapBuilding:
				m_CurrentContractsList = m_SortContractData.Where((SortContract x) => x.m_ContractType == 4).ToList();
				break;
			default:
				m_CurrentContractsList = m_SortContractData.Where((SortContract x) => x.m_ContractType != 4 && x.m_ContractType != 0 && x.m_ContractType != -23 && ((x.m_AirContract && x.m_Contract != null && x.m_Contract.State != ContractState.Idle && x.m_Contract.State != ContractState.Restarting && x.m_Contract.State != ContractState.Closed) || !x.m_AirContract)).ToList();
				break;
		}
		// Sorting is ascending. ByResource puts real money (-3) first, then game money and taxes
		// (-2), then no reward (-1), with item rewards placed by their item's m_sortIndex. ByTime
		// puts the shortest remaining time first.
		switch (m_CurrentSortState)
		{
			case SortState.ByResource:
				m_CurrentContractsList = m_CurrentContractsList.OrderBy((SortContract x) => x.m_SortId).ToList();
				break;
			case SortState.ByTime:
				m_CurrentContractsList = m_CurrentContractsList.OrderBy((SortContract x) => x.m_RemainingTime).ToList();
				break;
		}
		RefreshContractItems();
		RefreshTabs();
	}

	/// <summary>
	/// Detaches from the ContractManager events so the closed window stops receiving them.
	/// </summary>
	protected override void OnClosed()
	{
		ContractManager.Instance.OnContractExecuted -= OnContractExecuted;
		ContractManager.Instance.OnContractRegister -= OnContractRegister;
		ContractManager.Instance.OnContractUnregister -= OnContractUnregister;
		ContractManager.Instance.OnContractExecutionCompleted -= OnContractExecutionCompleted;
		base.OnClosed();
	}

	private void OnCloseClick(UIBaseControl obj)
	{
		Close();
	}

	private void OnScrollUp(UIBaseControl obj)
	{
		m_DraggablePanel.Scroll(1.5f);
	}

	private void OnScrollDown(UIBaseControl obj)
	{
		m_DraggablePanel.Scroll(-1.5f);
	}

	/// <summary>
	/// Creating at most one item view per frame spreads instantiation of a long list over several
	/// frames.
	/// </summary>
	private void Update()
	{
		if (m_PendingRefreshFlag)
		{
			Refresh();
			m_PendingRefreshFlag = false;
		}
		if (m_ItemsCountToCreate > 0)
		{
			CreateContractItems();
			m_ItemsCountToCreate--;
		}
	}

	/// <summary>
	/// Binds existing views by index to the current list and hides surplus views. It then
	/// repositions the grid and schedules any views still missing.
	/// </summary>
	private void RefreshContractItems()
	{
		for (int i = 0; i < m_ContractItemsList.Count; i++)
		{
			if (i < m_CurrentContractsList.Count)
			{
				// Administration wrappers bind the quarter itself; every other entry binds its
				// ContractData.
				if (m_CurrentContractsList[i] is SortContractAdministration)
				{
					SortContractAdministration sortContractAdministration = m_CurrentContractsList[i] as SortContractAdministration;
					m_ContractItemsList[i].Init(sortContractAdministration.m_Administration);
				}
				else
				{
					m_ContractItemsList[i].Init(m_CurrentContractsList[i].m_ContractData);
				}
				m_ContractItemsList[i].gameObject.SetActive(true);
			}
			else
			{
				m_ContractItemsList[i].gameObject.SetActive(false);
			}
		}
		m_ItemsGrid.Reposition();
		if (m_CurrentContractsList.Count > m_ContractItemsList.Count)
		{
			int num = m_CurrentContractsList.Count - m_ContractItemsList.Count;
			// Max keeps a larger count still pending from an earlier refresh. For example, 5 views
			// and 8 entries schedule 3 views.
			m_ItemsCountToCreate = Mathf.Max(m_ItemsCountToCreate, num);
		}
	}

	/// <summary>
	/// Instantiates one view under the grid, numbers it by its position in m_ContractItemsList,
	/// binds it to the matching entry if there is one, and subscribes the reward handlers.
	/// </summary>
	private void CreateContractItems()
	{
		UIContractItem component = Tools.Instantiate(m_PrefabItem, m_ItemsGrid.gameObject).GetComponent<UIContractItem>();
		if (component != null)
		{
			component.m_ContractItemNumber = m_ContractItemsList.Count;
			m_ContractItemsList.Add(component);
			// The list may have shrunk since the view was scheduled, so a view past its end is
			// created hidden.
			if (component.m_ContractItemNumber < m_CurrentContractsList.Count)
			{
				if (m_CurrentContractsList[component.m_ContractItemNumber] is SortContractAdministration)
				{
					SortContractAdministration sortContractAdministration = m_CurrentContractsList[component.m_ContractItemNumber] as SortContractAdministration;
					component.Init(sortContractAdministration.m_Administration);
				}
				else
				{
					component.Init(m_CurrentContractsList[component.m_ContractItemNumber].m_ContractData);
				}
				component.gameObject.SetActive(true);
			}
			else
			{
				component.gameObject.SetActive(false);
			}
			m_ItemsGrid.Reposition();
			component.OnCompleteContract += HandleOnCompleteContract;
			component.OnAdministrationCollectTax += EmitLootFromAdministration;
		}
	}

	private void HandleOnCompleteContract(Contract contract, Vector3 pos)
	{
		EmitLootFromContract(contract, pos);
	}

	/// <summary>
	/// A wrapper that gives contracts and tax sources a common sort key, tab type and remaining
	/// time.
	/// </summary>
	private class SortContract
	{
		public Contract m_Contract;
		public int m_SortId;
		public int m_ContractType;
		public ContractData m_ContractData;
		public bool m_AirContract;

		public virtual float m_RemainingTime
		{
			get
			{
				if (m_Contract != null)
				{
					return m_Contract.RemainingTime;
				}
				return 0f;
			}
		}

		/// <summary>
		/// When no contract is held or the held one is Closed, the contract is looked up by id
		/// again, so the wrapper follows what ContractManager now holds under that id.
		/// </summary>
		public virtual void RefreshContract()
		{
			if (m_Contract == null || m_Contract.State == ContractState.Closed)
			{
				m_Contract = ContractManager.Instance.GetContract(m_ContractData.m_Id);
			}
		}

		/// <summary>
		/// The sort key comes from the fixed reward: the first reward item's m_sortIndex, else -3
		/// for real money, else -2 for game money, else -1.
		/// </summary>
		public static SortContract CreateSortContract(Contract contract)
		{
			int sortId = -1;
			Pay reward = contract.GetFixedReward();
			if (reward.m_Items != null && reward.m_Items.Count() > 0)
			{
				ItemPrice firstItem = reward.m_Items.First();
				BaseItem baseItem = PrefabData<ItemManager>.Instance.GetItem(firstItem.m_ItemId);
				sortId = baseItem.m_sortIndex;
			}
			else if (reward.m_RealMoney > 0)
			{
				sortId = -3;
			}
			else if (reward.m_GameMoney > 0)
			{
				sortId = -2;
			}
			SortContract sortContract = new SortContract();
			sortContract.m_AirContract = contract is AirContract;
			sortContract.m_SortId = sortId;
			sortContract.m_Contract = contract;
			sortContract.m_ContractData = sortContract.m_Contract.ContractData;
			sortContract.m_ContractType = sortContract.m_Contract.ItemData.m_transportType;
			return sortContract;
		}
	}

	/// <summary>
	/// Represents an administration quarter as a list entry. Type -23 puts it in the CityQuarter
	/// tab, sort id -2 groups it with game-money rewards, and its remaining time is the tax timer.
	/// </summary>
	private class SortContractAdministration : SortContract
	{
		public AdministrationQuarterLogic m_Administration;

		public override float m_RemainingTime
		{
			get
			{
				if (m_Administration != null)
				{
					return m_Administration.m_remainingTaxTime;
				}
				return 0f;
			}
		}

		/// <summary>
		/// There is no contract id to look up, so the quarter reference is kept as it is.
		/// </summary>
		public override void RefreshContract()
		{
		}

		public static SortContractAdministration CreateSortContract(AdministrationQuarterLogic administration)
		{
			return new SortContractAdministration
			{
				m_Administration = administration,
				m_SortId = -2,
				m_ContractType = -23
			};
		}
	}

	private enum SortState
	{
		ByResource = 0,
		ByTime = 1
	}

	/// <summary>
	/// The values index ModeSelectors, ModeLights and m_ModeRedLights. Base is not a tab; Refresh's
	/// default Transport filter covers it.
	/// </summary>
	private enum WindowState
	{
		Base = -1,
		Transport = 0,
		CityQuarter = 1,
		MapBuilding = 2
	}
}
