/*
 * Draws one mine on the world map and turns its game state into visuals and click actions.
 * BindLogic links the sprite once to its mine logic and subscribes to mine, contract, route,
 * inventory, zone, selection-mode and clock-setting events. Most handlers call Refresh; a
 * non-forced refresh only sets a flag, so several requests in one frame collapse into a single
 * LateRefresh in LateUpdate. LateRefresh picks the prefab, shield state, timer and storage panel
 * layout. OnClick reads the same mine and contract state to choose a window or start route
 * selection. Update redraws the nearest contract's countdown once per second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TutorialInternal;
using UnityEngine;

public class MineMapSprite : MonoBehaviour, IHoverable
{
	/// <summary>
	/// Visual stages; ChangeSprite maps each one to a prefab name taken from the build preset.
	/// </summary>
	private enum MineSpriteState
	{
		Unbuilded,
		Building,
		Builded,
		Decaying
	}

	private const float UPDATE_INTERVAL = 1f;

	public int m_id;

	public int m_mineInstanceId;

	public int m_mineItemId;

	public int m_orderId;

	public int m_mineGroupId;

	public string m_buildPresetName;

	public int m_tileId;

	/// <summary>
	/// Collider defaults, used when the loaded prefab has no MineView; MineView copies them as its
	/// own field defaults.
	/// </summary>
	public static readonly Vector3 DEFAULT_COLLIDER_SIZE = new Vector3(130f, 130f, 0.2f);

	public static readonly Vector3 DEFAULT_COLLIDER_CENTER = new Vector3(3f, 58f, -10f);

	/// <summary>
	/// Storage panel offsets: default when the time label is hidden, and 36 units lower when it is
	/// shown.
	/// </summary>
	private static readonly Vector3 STORAGE_PANEL_DEFAULT_POSITION = new Vector3(0f, 0f);

	private static readonly Vector3 STORAGE_PANEL_BOTTOM_POSITION = new Vector3(0f, -36f);

	[SerializeField]
	private Transform m_shieldPosition;

	[SerializeField]
	private Transform m_guidePosition;

	[SerializeField]
	private Transform m_mineObjectPosition;

	[SerializeField]
	private TimeLabelDHMS m_TimeLabel;

	[SerializeField]
	private BoxCollider m_Collider;

	/// <summary>
	/// Rebuilt on every prefab swap from the tk2dSprite components under the mine object, so hover
	/// tinting follows the current prefab.
	/// </summary>
	public List<tk2dSprite> m_HoverSprites = new List<tk2dSprite>();

	private MapShield m_MineShield;

	/// <summary>
	/// Resource icon id passed to the shield when it is created; set once in BindLogic.
	/// </summary>
	private int m_ProductionItemId;

	private GameTile m_Tile;

	private MineBuildPreset m_buildPreset;

	/// <summary>
	/// Instance of the current mine prefab; ChangeSprite compares its name with the wanted prefab
	/// name to skip reloading.
	/// </summary>
	private GameObject m_mineView;

	private BaseGuide m_GuideObject;

	/// <summary>
	/// Active contract with the least remaining time among routes that end at this mine; its
	/// countdown is shown on m_TimeLabel.
	/// </summary>
	private Contract m_ActiveContractForTimeLabel;

	public MapObjectSpriteStoragePanel m_StoragePanel;

	/// <summary>
	/// Set by Refresh(false) and cleared in LateUpdate, so deferred refreshes run at most once per
	/// frame.
	/// </summary>
	private bool m_PendingRefresh;

	/// <summary>
	/// Game time at which Update next redraws the contract countdown.
	/// </summary>
	private float m_NextUpdateTime;

	public Color SpriteColor { get; set; }

	public Transform ShieldPosition => m_shieldPosition;

	public string BuildPresetName
	{
		get
		{
			return m_buildPresetName;
		}
		// Looks up the preset with the new name and then always shows the built-stage prefab,
		// whatever the mine's state is; a name with no preset leaves m_buildPreset null, so the
		// "land_unbuilded" prefab is used.
		set
		{
			m_buildPresetName = value;
			MineContainer mineContainer = GameManager.Instance.m_mineContainer;
			m_buildPreset = mineContainer.Presets.FirstOrDefault((MineBuildPreset p) => p.m_Name == m_buildPresetName);
			ChangeSprite(MineSpriteState.Builded);
		}
	}

	public MineLogic Mine { get; private set; }

	/// <summary>
	/// Puts the time label 10 units in front of the forest's top layer on z;
	/// RefreshStoragePanelPosition uses the same depth for the storage panel.
	/// </summary>
	private void Awake()
	{
		m_GuideObject = GetComponent<BaseGuide>();
		if (m_TimeLabel != null)
		{
			Vector3 localPosition = m_TimeLabel.transform.localPosition;
			localPosition.z = GameGrid.ForestTopLayer - 10f;
			m_TimeLabel.transform.localPosition = localPosition;
		}
	}

	/// <summary>
	/// Runs only on the first call with a non-null mine; later calls do nothing. The preset is
	/// looked up again here because m_buildPresetName may have been set in the inspector without
	/// going through the property. The production item id must be computed before any refresh
	/// creates the shield, because the shield reads it.
	/// </summary>
	public void BindLogic(MineLogic mine)
	{
		if (!(Mine != null) && mine != null)
		{
			m_buildPreset = GameManager.Instance.m_mineContainer.Presets.FirstOrDefault((MineBuildPreset p) => p.m_Name == m_buildPresetName);
			Mine = mine;
			Mine.OnUpdateTimer += OnUpdateMineTimer;
			m_ProductionItemId = GetProductionItemId();
			m_Tile = GameManager.Instance.m_gameGrid.GetTile(m_tileId);
			m_StoragePanel.Bind(Mine.Storage);
			UpdateForest(Mine.State);
			Mine.OnStateChange += OnMineStateChanged;
			mine.OnAvailabilityChange += OnMineAvailabilityChanged;
			ContractManager instance = ContractManager.Instance;
			instance.OnContractRegister += OnContractRegistered;
			// Hooks contracts that already exist for the routes; contracts registered later are
			// hooked in OnContractRegistered.
			foreach (RouteLogic route in Mine.Routes)
			{
				Contract contract = instance.GetContract(route.Id);
				if (contract != null)
				{
					contract.OnExecuted += OnContractExecuted;
					contract.OnComplete += OnContractCompleted;
					contract.OnClose += OnContractClosed;
				}
			}
			FindActiveContractForTimeLabel();
			// Inventory and bonus changes defer their refresh to LateUpdate. Zone and route
			// changes below refresh at once. These lambdas are never removed, so each one checks
			// this != null (Unity's overloaded equality) to skip refreshing after the component is
			// destroyed.
			InventoryManager.Instance.OnItemAdd += delegate
			{
				if (this != null)
				{
					Refresh(force: false);
				}
			};
			InventoryManager.Instance.OnItemRemove += delegate
			{
				if (this != null)
				{
					Refresh(force: false);
				}
			};
			InventoryManager.Instance.OnBonusChange += delegate
			{
				if (this != null)
				{
					Refresh(force: false);
				}
			};
			GlobalMapZoneManager.Instance.ZoneOpenedStateChange += delegate
			{
				if (this != null)
				{
					Refresh();
				}
			};
			foreach (RouteLogic route2 in Mine.Routes)
			{
				route2.StateChanged += delegate
				{
					if (this != null)
					{
						Refresh();
					}
				};
				route2.OccupiedChanged += delegate
				{
					if (this != null)
					{
						Refresh();
					}
				};
			}
			RouteManager.Instance.SelectionModeActivated += OnSelectionModeActivated;
			RouteManager.Instance.SelectionModeDeactivated += OnSelectionModeDeactivated;
			GameSettingsManager.Instance.ClockSettingChange += HandleClockSettingChange;
			// Deferred so that the first full redraw runs in LateUpdate after binding has
			// finished.
			Refresh(force: false);
		}
	}

	private void HandleClockSettingChange(bool obj)
	{
		SetTimerVisibility(m_ActiveContractForTimeLabel != null && GameSettingsManager.Instance.ShowClock);
		RefreshStoragePanelVisibility();
	}

	/// <summary>
	/// Keeps the candidate with the smallest RemainingTime. For example, active contracts with 30 s
	/// and 12 s left give the 12 s one. If none is active, the field stays null and the timer is
	/// hidden.
	/// </summary>
	private void FindActiveContractForTimeLabel()
	{
		m_ActiveContractForTimeLabel = null;
		foreach (RouteLogic route in Mine.Routes)
		{
			if (!(route.TailNode != Mine))
			{
				Contract contract = ContractManager.Instance.GetContract(route.Id);
				if (contract != null && contract.State == ContractState.Active && (m_ActiveContractForTimeLabel == null || contract.RemainingTime < m_ActiveContractForTimeLabel.RemainingTime))
				{
					m_ActiveContractForTimeLabel = contract;
					UpdateActiveContractTimeLabel();
				}
			}
		}
		SetTimerVisibility(m_ActiveContractForTimeLabel != null && GameSettingsManager.Instance.ShowClock);
		RefreshStoragePanelPosition();
	}

	/// <summary>
	/// Mine-driven countdown, separate from the contract countdown that Update redraws. Near zero,
	/// or with the clock setting off, the panel is moved again because the label may be changing
	/// visibility.
	/// </summary>
	private void OnUpdateMineTimer(MineLogic arg1, float seconds)
	{
		m_TimeLabel.SetTime(seconds);
		if (seconds < 0.1f || !GameSettingsManager.Instance.ShowClock)
		{
			RefreshStoragePanelPosition();
		}
	}

	private void OnMineShieldClicked(MapShield shield)
	{
		OnClick();
	}

	/// <summary>
	/// Ignored when unbound, during route selection, or while the mine is not opened. A completed
	/// contract that is waiting to be closed takes priority over every state-specific action. The
	/// guide is hidden after any handled click.
	/// </summary>
	private void OnClick()
	{
		if (!(Mine == null) && !RouteManager.Instance.SelectionModeActive && Mine.IsOpened)
		{
			if (IsAnyCompletedContractExists())
			{
				CloseCompletedContract();
			}
			else
			{
				switch (Mine.State)
				{
				case MineState.WaitingForBuilding:
					WindowsManager.Instance.OpenWindow("UIMineBuildWindow", Mine);
					break;
				case MineState.Building:
				case MineState.Upgrading:
					WindowsManager.Instance.OpenWindow("UIRapidWindow", Mine);
					break;
				case MineState.Decaying:
					WindowsManager.Instance.OpenWindow("UIMineSellWindow", Mine);
					break;
				case MineState.WaitAdministrator:
					WindowsManager.Instance.OpenWindow("UIMineAdminWindow", Mine);
					break;
				case MineState.WaitForBuildRoute:
				{
					// When every route is decaying, each one is finished first, so the route
					// filter below can find routes in the Empty or Building state.
					if (Mine.Routes.All((RouteLogic arg) => arg.State == RouteState.Decaying))
					{
						foreach (RouteLogic route2 in Mine.Routes)
						{
							route2.FinishDecaying();
						}
					}
					List<RouteLogic> list2 = Mine.Routes.Where((RouteLogic r) => r.HeadNode.IsAvailable && r.TailNode.IsAvailable && r.TailNode == Mine && (r.State == RouteState.Empty || r.State == RouteState.Building)).ToList();
					if (list2.Count > 0)
					{
						RouteManager.Instance.ActivateSelectionMode(list2);
					}
					else
					{
						UIInfoWindow.ContextData contextData = new UIInfoWindow.ContextData();
						contextData.m_Message = LocMan.GetStr("route_no_available_by_city_text");
						WindowsManager.Instance.OpenWindow("UIInfoWindow", contextData);
					}
					break;
				}
				case MineState.Working:
					if (IsAnyWorkingRouteExists())
					{
						// Opens the mine window only if some working route is unoccupied and
						// resource remains, or if capacity is zero or less. Otherwise it shows the
						// running contracts: one window for a single contract, another for
						// several.
						if (HasFreeRoute() && (Mine.RemainingResource > 0 || Mine.ResourceCapacity <= 0))
						{
							WindowsManager.Instance.OpenWindow("UIMineWindow", Mine, clearScreen: true);
							break;
						}
						List<Contract> activeContracts = GetActiveContracts();
						if (activeContracts.Count == 0)
						{
							Debug.LogWarning("List of active contracts is empty, but must be not.");
							return;
						}
						else if (activeContracts.Count == 1)
						{
							WindowsManager.Instance.OpenWindow("UIRapidContractWindow", activeContracts[0], clearScreen: true);
						}
						else
						{
							WindowsManager.Instance.OpenWindow("UIRapidMultiContractWindow", activeContracts, clearScreen: true);
						}
					}
					else
					{
						// Unlike the WaitForBuildRoute case, upgrading routes are also offered
						// here, and selection mode starts even when the list is empty.
						List<RouteLogic> list = Mine.Routes.Where((RouteLogic r) => r.HeadNode.IsAvailable && r.TailNode.IsAvailable && r.TailNode == Mine && (r.State == RouteState.Empty || r.State == RouteState.Building || r.State == RouteState.Upgrading)).ToList();
						RouteManager.Instance.ActivateSelectionMode(list);
					}
					break;
				}
			}
			HideGuide();
		}
	}

	/// <summary>
	/// Sorted by ascending Id, so CloseCompletedContract always collects the oldest-numbered
	/// waiting contract first.
	/// </summary>
	private List<Contract> GetCompletedContracts()
	{
		List<Contract> list = new List<Contract>();
		if (Mine != null)
		{
			ContractManager instance = ContractManager.Instance;
			foreach (RouteLogic route in Mine.Routes)
			{
				if (!(route.TailNode != Mine))
				{
					Contract contract = instance.GetContract(route.Id);
					if (contract != null && contract.State == ContractState.WaitingForClose)
					{
						list.Add(contract);
					}
				}
			}
			list.Sort((Contract x, Contract y) => x.Id - y.Id);
		}
		return list;
	}

	/// <summary>
	/// A route counts only if it ends at this mine, is working and is not occupied.
	/// </summary>
	private bool HasFreeRoute()
	{
		return Mine.Routes.Any((RouteLogic r) => r.TailNode == Mine && r.State == RouteState.Working && !r.Occupied);
	}

	private List<Contract> GetActiveContracts()
	{
		List<Contract> list = new List<Contract>();
		ContractManager instance = ContractManager.Instance;
		foreach (RouteLogic route in Mine.Routes)
		{
			if (!(route.TailNode != Mine))
			{
				Contract contract = instance.GetContract(route.Id);
				if (contract != null && contract.State == ContractState.Active)
				{
					list.Add(contract);
				}
			}
		}
		return list;
	}

	/// <summary>
	/// Gives the same answer as GetCompletedContracts().Count &gt; 0, but stops at the first match
	/// and builds no list.
	/// </summary>
	private bool IsAnyCompletedContractExists()
	{
		if (Mine != null)
		{
			ContractManager instance = ContractManager.Instance;
			foreach (RouteLogic route in Mine.Routes)
			{
				if (!(route.TailNode != Mine))
				{
					Contract contract = instance.GetContract(route.Id);
					if (contract != null && contract.State == ContractState.WaitingForClose)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	private void CloseCompletedContract()
	{
		// Map objects are refreshed only when the collection reports success.
		if (ContractRewardUtility.CollectContractReward(GetCompletedContracts().FirstOrDefault(), base.transform.position, ContractRewardCollectionDropMode.EmitDrop, ContractRewardCollectionExcessMode.SellExcess))
		{
			GameManager.Instance.RefreshMapObjects();
		}
	}

	private bool IsAnyWorkingRouteExists()
	{
		return Mine.Routes.Any((RouteLogic r) => r.TailNode == Mine && r.State == RouteState.Working);
	}

	/// <summary>
	/// True when no route ending at this mine is occupied, including when the mine has no such
	/// routes.
	/// </summary>
	private bool IsAllRoutesFree()
	{
		return !Mine.Routes.Any((RouteLogic r) => r.TailNode == Mine && r.Occupied);
	}

	/// <summary>
	/// Contracts share ids with routes, so a new contract belongs to this mine when one of its
	/// routes has the same id.
	/// </summary>
	private void OnContractRegistered(ContractManager manager, Contract contract)
	{
		if (Mine.Routes.Any((RouteLogic r) => r.Id == contract.Id))
		{
			contract.OnExecuted += OnContractExecuted;
			contract.OnComplete += OnContractCompleted;
			contract.OnClose += OnContractClosed;
			FindActiveContractForTimeLabel();
		}
	}

	private void OnMineStateChanged(MineLogic mine, MineState state)
	{
		Refresh();
		UpdateForest(state);
	}

	private void OnMineAvailabilityChanged(MineLogic sender)
	{
		Refresh();
	}

	/// <summary>
	/// Each contract handler unsubscribes itself, so it fires at most once for each subscription.
	/// </summary>
	private void OnContractExecuted(Contract sender)
	{
		sender.OnExecuted -= OnContractExecuted;
		FindActiveContractForTimeLabel();
		Refresh();
	}

	private void OnContractClosed(Contract contract)
	{
		contract.OnClose -= OnContractClosed;
		Refresh();
	}

	private void OnContractCompleted(Contract contract)
	{
		contract.OnComplete -= OnContractCompleted;
		FindActiveContractForTimeLabel();
		Refresh();
	}

	/// <summary>
	/// Prefers the first reward item id found across the available contracts. With no item rewards
	/// it falls back to fixed ids: first when any contract pays game money, then when any gives
	/// experience, and 0 otherwise. A HashSet's element order is not guaranteed, so with several
	/// items the choice is not defined by contract order.
	/// </summary>
	private int GetProductionItemId()
	{
		bool flag = false;
		bool flag2 = false;
		HashSet<int> hashSet = new HashSet<int>();
		foreach (ContractItem availableContractsDatum in Mine.GetAvailableContractsData())
		{
			if (availableContractsDatum.m_rewardMoneyGame > 0)
			{
				flag = true;
			}
			foreach (ItemPrice rewardItem in availableContractsDatum.m_rewardItems)
			{
				hashSet.Add(rewardItem.m_ItemId);
			}
			if (availableContractsDatum.m_experience > 0)
			{
				flag2 = true;
			}
		}
		if (hashSet.Count > 0)
		{
			return hashSet.ElementAt(0);
		}
		if (flag)
		{
			return 900009;
		}
		if (flag2)
		{
			return 900005;
		}
		return 0;
	}

	/// <summary>
	/// Any state other than None switches this tile and its top-left and top-right neighbours to
	/// the second forest variant; None restores the base forest. Tiles without a forest are
	/// skipped.
	/// </summary>
	private void UpdateForest(MineState state)
	{
		if (m_Tile != null)
		{
			if (state != MineState.None)
			{
				if (m_Tile.Forest != null)
				{
					m_Tile.Forest.EnableSecondForest();
				}
				GameTile neighbor = m_Tile.GetNeighbor(GameTile.NeighborTile.TopLeft);
				if (neighbor != null && neighbor.Forest != null)
				{
					neighbor.Forest.EnableSecondForest();
				}
				GameTile neighbor2 = m_Tile.GetNeighbor(GameTile.NeighborTile.TopRight);
				if (neighbor2 != null && neighbor2.Forest != null)
				{
					neighbor2.Forest.EnableSecondForest();
				}
			}
			else
			{
				if (m_Tile.Forest != null)
				{
					m_Tile.Forest.EnableBaseForest();
				}
				GameTile neighbor3 = m_Tile.GetNeighbor(GameTile.NeighborTile.TopLeft);
				if (neighbor3 != null && neighbor3.Forest != null)
				{
					neighbor3.Forest.EnableBaseForest();
				}
				GameTile neighbor4 = m_Tile.GetNeighbor(GameTile.NeighborTile.TopRight);
				if (neighbor4 != null && neighbor4.Forest != null)
				{
					neighbor4.Forest.EnableBaseForest();
				}
			}
		}
	}

	/// <summary>
	/// Forced calls redraw at once; otherwise the redraw waits for LateUpdate.
	/// </summary>
	public void Refresh(bool force = true)
	{
		if (force)
		{
			LateRefresh();
		}
		else
		{
			m_PendingRefresh = true;
		}
	}

	private void ChangeSprite(MineSpriteState spriteState)
	{
		string text = "land_unbuilded";
		if (m_buildPreset != null)
		{
			switch (spriteState)
			{
			case MineSpriteState.Unbuilded:
				text = m_buildPreset.m_unbuildedSpriteName;
				break;
			case MineSpriteState.Building:
				text = m_buildPreset.m_buildingSpriteName;
				break;
			case MineSpriteState.Builded:
				text = m_buildPreset.m_buildedSpriteName;
				if (m_buildPreset.BuildedLevelPresets != null && Mine != null)
				{
					MineLevelPreset mineLevelPreset = m_buildPreset.BuildedLevelPresets.FirstOrDefault((MineLevelPreset p) => p.UpgradeLevel == Mine.UpgradeLevel);
					if (mineLevelPreset != null)
					{
						text = mineLevelPreset.PrefabName;
					}
				}
				break;
			case MineSpriteState.Decaying:
				text = m_buildPreset.m_decayingSpriteName;
				break;
			}
		}
		// Returns early when the current instance already has the wanted name, so repeated
		// refreshes in the same state do not reload the prefab.
		if (!(m_mineView == null) && !(m_mineView.name != text))
		{
			return;
		}
		Vector3 size = MineMapSprite.DEFAULT_COLLIDER_SIZE;
		Vector3 center = MineMapSprite.DEFAULT_COLLIDER_CENTER;
		m_HoverSprites.Clear();
		// Old children are removed before loading. If the load fails, only a warning is logged,
		// the collider falls back to the defaults, and the hover list is built from whatever
		// children are left.
		Drameren.Tools.DestroyAllChildren(m_mineObjectPosition);
		if (DynamicContentProvider.Load("Prefabs/Mines/" + text) is GameObject gameObject)
		{
			m_mineView = Drameren.Tools.Instantiate(gameObject, m_mineObjectPosition.gameObject);
			m_mineView.transform.localPosition = Vector3.zero;
			m_mineView.name = text;
		}
		else
		{
			Debug.LogWarning("Cannot load prefab " + text);
		}
		m_HoverSprites = m_mineObjectPosition.GetComponentsInChildren<tk2dSprite>().ToList();
		if (m_mineView != null)
		{
			MineView component = m_mineView.GetComponent<MineView>();
			if (component != null)
			{
				size = component.m_MineMapSpriteColliderSize;
				center = component.m_MineMapSpriteColliderCenter;
			}
		}
		if (m_Collider != null)
		{
			m_Collider.size = size;
			m_Collider.center = center;
		}
	}

	private void CreateMineShield()
	{
		// Does nothing if a shield already exists; the implicit bool conversion also treats a
		// destroyed shield as missing.
		if (!m_MineShield)
		{
			if (DynamicContentProvider.Load("Prefabs/MapShield") is GameObject original)
			{
				m_MineShield = UnityEngine.Object.Instantiate(original).GetComponent<MapShield>();
				if (m_MineShield != null)
				{
					m_MineShield.transform.parent = m_shieldPosition;
					m_MineShield.OnShieldClick += OnMineShieldClicked;
					m_MineShield.ResourceTextureId = m_ProductionItemId;
				}
			}
		}
	}

	private void DestroyMineShield()
	{
		if ((bool)m_MineShield)
		{
			m_MineShield.OnShieldClick -= OnMineShieldClicked;
			UnityEngine.Object.Destroy(m_MineShield.gameObject);
			m_MineShield = null;
		}
	}

	/// <summary>
	/// Selection mode always forces the un-hovered look. Each sprite keeps its own alpha, so faded
	/// sprites stay faded while tinted.
	/// </summary>
	public void OnHover(bool hover)
	{
		if (RouteManager.Instance.SelectionModeActive)
		{
			hover = false;
		}
		Color hoverColor = GameManager.Instance.m_MapCamera.m_HoverColor;
		foreach (tk2dSprite hoverSprite in m_HoverSprites)
		{
			float a = hoverSprite.color.a;
			Color color = (hover ? hoverColor : Color.white);
			color.a = a;
			hoverSprite.color = color;
		}
	}

	private void UpdateMineShield(ShieldState state)
	{
		if (state == ShieldState.Hiden || state == ShieldState.Destroy)
		{
			DestroyMineShield();
			return;
		}
		CreateMineShield();
		// The gold shield starts above level 3: level 4 is gold, level 3 is not. Shield properties
		// are written only when a value changed.
		bool flag = Mine.UpgradeLevel > 3;
		if (m_MineShield.State != state || m_MineShield.IsGold != flag)
		{
			m_MineShield.IsGold = flag;
			m_MineShield.State = state;
		}
	}

	private void OnSelectionModeActivated()
	{
		Refresh();
	}

	private void OnSelectionModeDeactivated()
	{
		Refresh();
	}

	private void UpdateActiveContractTimeLabel()
	{
		if (m_ActiveContractForTimeLabel != null)
		{
			m_TimeLabel.SetTime(m_ActiveContractForTimeLabel.RemainingTime);
		}
	}

	/// <summary>
	/// Throttled with m_NextUpdateTime to once per second of game time, and skipped until the game
	/// manager is initialized.
	/// </summary>
	private void Update()
	{
		if (GameManager.Instance.IsInitialized && Time.time >= m_NextUpdateTime)
		{
			m_NextUpdateTime = Time.time + 1f;
			UpdateActiveContractTimeLabel();
		}
	}

	private void LateUpdate()
	{
		if (m_PendingRefresh)
		{
			m_PendingRefresh = false;
			LateRefresh();
		}
	}

	/// <summary>
	/// Requires a bound Mine; it is read without a null check. Work order: choose the prefab and
	/// the shield state, then apply the shield, storage panel visibility, panel position and tint.
	/// </summary>
	private void LateRefresh()
	{
		ShieldState state = ShieldState.Hiden;
		if (!Mine.IsOpened)
		{
			base.gameObject.SetActive(value: false);
			state = ShieldState.Hiden;
		}
		else if (IsAnyCompletedContractExists())
		{
			Contract contract = GetCompletedContracts().FirstOrDefault();
			base.gameObject.SetActive(value: true);
			ChangeSprite(MineSpriteState.Builded);
			// Full is used when no part of the reward can be collected at the moment; otherwise
			// the player is prompted to click.
			state = ((!ContractRewardUtility.CanCollectAnyPartOfReward(contract)) ? ShieldState.Full : ShieldState.NeedClick);
		}
		else
		{
			switch (Mine.State)
			{
			case MineState.WaitingForBuilding:
				base.gameObject.SetActive(value: true);
				ChangeSprite(MineSpriteState.Unbuilded);
				state = ShieldState.UnbuildedMine;
				break;
			case MineState.Building:
			case MineState.BuildingCompleted:
			case MineState.UpgradingCompleted:
			case MineState.Upgrading:
				SetTimerVisibility(GameSettingsManager.Instance.ShowClock);
				base.gameObject.SetActive(value: true);
				ChangeSprite(MineSpriteState.Building);
				state = ShieldState.Building;
				if (m_mineView != null)
				{
					// Uses SendMessage with DontRequireReceiver, so prefabs without
					// MineView.EnableWorking ignore the call.
					m_mineView.SendMessage("EnableWorking", true, SendMessageOptions.DontRequireReceiver);
				}
				break;
			case MineState.WaitAdministrator:
				SetTimerVisibility(isVisibile: false);
				base.gameObject.SetActive(value: true);
				ChangeSprite(MineSpriteState.Builded);
				state = ShieldState.Administrator;
				break;
			case MineState.WaitForBuildRoute:
				SetTimerVisibility(isVisibile: false);
				base.gameObject.SetActive(value: true);
				ChangeSprite(MineSpriteState.Builded);
				// Unlike OnClick, this check does not require the route to end at this mine.
				state = ((!Mine.Routes.Any((RouteLogic r) => r.HeadNode.IsAvailable && r.TailNode.IsAvailable && (r.State == RouteState.Empty || r.State == RouteState.Building))) ? ShieldState.Hiden : ShieldState.NeedRoad);
				if (m_mineView != null)
				{
					m_mineView.SendMessage("EnableWorking", false, SendMessageOptions.DontRequireReceiver);
				}
				break;
			case MineState.Working:
				FindActiveContractForTimeLabel();
				base.gameObject.SetActive(value: true);
				ChangeSprite(MineSpriteState.Builded);
				// Worked order: with capacity 100 and 100 consumed, the shield is hidden. With
				// capacity 0 the exhaustion test is skipped. Next, no working route gives
				// NeedRoad, any occupied route hides the shield, and otherwise it shows Idle.
				state = ((Mine.ConsumedResource >= Mine.ResourceCapacity && Mine.ResourceCapacity != 0) ? ShieldState.Hiden : ((!IsAnyWorkingRouteExists()) ? ShieldState.NeedRoad : ((!IsAllRoutesFree()) ? ShieldState.Hiden : ShieldState.Idle)));
				if (IsAllRoutesFree())
				{
					if (m_mineView != null)
					{
						m_mineView.SendMessage("EnableWorking", false, SendMessageOptions.DontRequireReceiver);
					}
				}
				else if (m_mineView != null)
				{
					m_mineView.SendMessage("EnableWorking", true, SendMessageOptions.DontRequireReceiver);
				}
				break;
			case MineState.Decaying:
				base.gameObject.SetActive(value: true);
				ChangeSprite(MineSpriteState.Decaying);
				state = ShieldState.Blocked;
				break;
			default:
				base.gameObject.SetActive(value: false);
				state = ShieldState.Hiden;
				break;
			}
		}
		UpdateMineShield(state);
		RefreshStoragePanelVisibility();
		RefreshStoragePanelPosition();
		// Decaying mines are tinted blue, all others white.
		SpriteColor = ((Mine.State != MineState.Decaying) ? Color.white : Color.blue);
	}

	public BaseGuide ShowGuide(float time)
	{
		if (m_GuideObject != null)
		{
			m_GuideObject.ShowGuide(time);
		}
		return m_GuideObject;
	}

	public void HideGuide()
	{
		if (m_GuideObject != null)
		{
			m_GuideObject.HideGuide();
		}
	}

	/// <summary>
	/// With the clock setting off, the panel is hidden in every state; otherwise it is shown only
	/// while the mine is Working. SetActive is called only when the state actually changes.
	/// </summary>
	private void RefreshStoragePanelVisibility()
	{
		if (m_StoragePanel != null && !GameSettingsManager.Instance.ShowClock)
		{
			m_StoragePanel.gameObject.SetActive(value: false);
		}
		else if (Mine.State == MineState.Working)
		{
			if (!m_StoragePanel.gameObject.activeSelf)
			{
				m_StoragePanel.gameObject.SetActive(value: true);
			}
		}
		else if (m_StoragePanel.gameObject.activeSelf)
		{
			m_StoragePanel.gameObject.SetActive(value: false);
		}
	}

	private void RefreshStoragePanelPosition()
	{
		if (m_StoragePanel != null)
		{
			Vector3 localPosition = ((!(m_TimeLabel != null) || !m_TimeLabel.gameObject.activeSelf) ? STORAGE_PANEL_DEFAULT_POSITION : STORAGE_PANEL_BOTTOM_POSITION);
			localPosition.z = GameGrid.ForestTopLayer - 10f;
			m_StoragePanel.GetComponent<Transform>().localPosition = localPosition;
		}
	}

	/// <summary>
	/// Every visibility change moves the storage panel, because its position depends on whether the
	/// label is active.
	/// </summary>
	private void SetTimerVisibility(bool isVisibile)
	{
		if (m_TimeLabel != null)
		{
			m_TimeLabel.gameObject.SetActive(isVisibile);
			RefreshStoragePanelPosition();
		}
	}
}
