/*
 * Presents one map building on screen and turns clicks on it into windows or reward collection.
 * BindLogic must run first: it stores the MapBuildingLogic, subscribes to logic, contract and
 * inventory events, creates the shield and triggers the first refresh. Refresh applies
 * availability at once but only sets a flag, so LateUpdate runs LateRefresh at most once per frame
 * however many events fired. LateRefresh picks the broken or working visuals, the shield anchor
 * and the shield state from the building state and its active contract. OnDestroy removes the
 * contract and inventory subscriptions.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MapBuildingView : MonoBehaviour, IHoverable
{
	public Transform m_UnbuildedShieldPosition;
	public Transform m_BuildedShieldPosition;
	public TimeLabelDHMS m_TimeLabel;
	public GameObject m_BrokenObject;
	public GameObject m_WorkingObject;
	private MapBuildingLogic m_Logic;
	private MapShield m_MineShield;

	[SerializeField]
	private GameObject[] m_WorkingObjects;

	[SerializeField]
	private tk2dSpriteAnimator[] m_Animations;

	[SerializeField]
	private ParticleSystem[] m_Particles;

	private bool m_PendingRefresh = false;

	private List<tk2dSprite> m_HoverSprites = new List<tk2dSprite>();

	/// <summary>
	/// The unbuilded anchor is used only while the building is Unbuilded; every other state uses
	/// the built anchor.
	/// </summary>
	public GameObject ShieldPosition
	{
		get
		{
			if (m_Logic.State == MapBuildingState.Unbuilded) return m_UnbuildedShieldPosition.gameObject;
			return m_BuildedShieldPosition.gameObject;
		}
	}

	/// <summary>
	/// Order matters: CreateShield reads m_Logic to build a contract preview, and Refresh and
	/// LateRefresh use both m_Logic and m_MineShield, so the logic is stored first and the shield
	/// is created before the first Refresh.
	/// </summary>
	public void BindLogic(MapBuildingLogic logic)
	{
		m_Logic = logic;
		m_Logic.OnUpdateTime += new Action<float>(OnUpdateMapBuildingTimer);
		m_Logic.OnStateChange += new Action<MapBuildingLogic, MapBuildingState>(OnStateChanged);
		m_Logic.OnAvailabilityChange += OnAvailabiltyChanged;

		if (m_TimeLabel != null)
		{
			Vector3 p = m_TimeLabel.transform.localPosition;
			// Moves the time label to 10 below GameGrid.ForestTopLayer in local z.
			p.z = GameGrid.ForestTopLayer - 10;
			m_TimeLabel.transform.localPosition = p;
		}

		SetTimerVisibility(false);

		ContractManager contractManager = ContractManager.Instance;
		contractManager.OnContractRegister += OnContractRegistered;
		contractManager.OnContractUnregister += OnContractUnregistered;

		// Hover tinting covers the sprites of both the broken and the working variants, which are
		// collected once here.
		if (m_BrokenObject != null)
		{
			m_HoverSprites.AddRange(m_BrokenObject.GetComponentsInChildren<tk2dSprite>());
		}

		if (m_WorkingObject != null)
		{
			m_HoverSprites.AddRange(m_WorkingObject.GetComponentsInChildren<tk2dSprite>());
		}

		InventoryManager.Instance.OnItemAdd += OnInventoryChanged;
		InventoryManager.Instance.OnItemRemove += OnInventoryChanged;
		InventoryManager.Instance.OnBonusChange += OnInventoryChanged;

		CreateShield();
		Refresh();

		UpdateForest();
	}

	private void OnAvailabiltyChanged(MapBuildingLogic obj)
	{
		// Only activation happens here; an unavailable building is deactivated inside Refresh.
		if (m_Logic.IsAvailable)
		{
			gameObject.SetActive(true);
		}
		Refresh();
	}

	private void CreateShield()
	{
		GameObject shieldPrefab = DynamicContentProvider.Load("Prefabs/MapShield") as GameObject;
		if (shieldPrefab != null)
		{
			m_MineShield = Instantiate(shieldPrefab).GetComponent<MapShield>();
			if (m_MineShield != null)
			{
				m_MineShield.transform.parent = m_UnbuildedShieldPosition;
				m_MineShield.OnShieldClick += OnShieldClicked;

				// A temporary Contract is built from the building's contract item only to read its
				// fixed reward and choose the shield's resource icon.
				ContractData data = new ContractData(m_Logic, m_Logic.ContractItem);
				Contract contract = new Contract(data);

				Drameren.Pay pay = contract.GetFixedReward();
				// The icon follows the first non-zero part of the reward, checked in the order
				// game money, real money, experience, items. For items, the first item's id is
				// used as the texture id, and an empty reward gets its own fixed id.
				if (pay.IsEmpty())
				{
					m_MineShield.ResourceTextureId = 900020;
				}
				else
				{
					if (pay.m_GameMoney != 0)
					{
						m_MineShield.ResourceTextureId = 900009;
					}
					else if (pay.m_RealMoney != 0)
					{
						m_MineShield.ResourceTextureId = 900003;
					}
					else if (pay.m_Experience != 0)
					{
						m_MineShield.ResourceTextureId = 900005;
					}
					else if (pay.m_Items.Count() > 0)
					{
						ItemPrice itemPrice = pay.m_Items.FirstOrDefault();
						if (itemPrice != null)
						{
							m_MineShield.ResourceTextureId = itemPrice.m_ItemId;
						}
					}
				}

				// The shield starts hidden; LateRefresh sets its real state when the first pending
				// refresh runs.
				m_MineShield.State = ShieldState.Hiden;
			}
		}
	}

	public void OnHover(bool hover)
	{
		//no highlight in camera mode
		if (RouteManager.Instance.SelectionModeActive)
		{
			hover = false;
		}

		var color = GameManager.Instance.m_MapCamera.m_HoverColor;

		foreach (var sprite in m_HoverSprites)
		{
			var alpha = sprite.color.a;

			// Only RGB changes and each sprite keeps its own alpha; for example, a sprite at alpha
			// 0.5 takes the hover color and stays at 0.5.
			var needColor = hover ? color : Color.white;
			needColor.a = alpha;
			sprite.color = needColor;
		}
	}

	private void OnShieldClicked(MapShield obj)
	{
		OnClick();
	}

	private void UpdateShield(ShieldState newShieldState)
	{
		m_MineShield.State = newShieldState;
	}

	/// <summary>
	/// Switches the working objects, sprite animators and particle emission together; null arrays
	/// and null entries are skipped.
	/// </summary>
	public void EnableWorking(bool enable)
	{
		if (m_WorkingObjects != null)
		{
			foreach (GameObject obj in m_WorkingObjects)
			{
				if (obj != null)
				{
					obj.SetActive(enable);
				}
			}
		}

		if (m_Animations != null)
		{
			foreach (tk2dSpriteAnimator animation in m_Animations)
			{
				if (animation != null)
				{
					animation.enabled = enable;
				}
			}
		}

		if (m_Particles != null)
		{
			foreach (ParticleSystem particle in m_Particles)
			{
				if (particle != null)
				{
					particle.enableEmission = enable;
				}
			}
		}
	}

	public void Refresh()
	{
		// An unavailable building is hidden and loses its shield and working effects immediately,
		// before the deferred pass.
		if (!m_Logic.IsAvailable)
		{
			gameObject.SetActive(false);
			UpdateShield(ShieldState.Hiden);
			EnableWorking(false);
		}
		else
		{
			gameObject.SetActive(true);
		}

		// Setting a flag instead of calling LateRefresh merges several refreshes in one frame into
		// a single pass. Unity does not call LateUpdate on an inactive object, so the pending pass
		// for a hidden building waits until it is active again.
		m_PendingRefresh = true;
	}

	/// <summary>
	/// Unbuilded shows the broken object with the shield on the unbuilded anchor. Building and
	/// Upgrading only switch the shield to Building. Working moves the shield to the built anchor
	/// and shows the working object.
	/// </summary>
	private void LateRefresh()
	{
		if (m_Logic.State == MapBuildingState.Unbuilded)
		{
			m_MineShield.transform.parent = m_UnbuildedShieldPosition;
			m_MineShield.transform.localPosition = Vector3.zero;
			gameObject.SetActive(true);

			if (m_BrokenObject != null) m_BrokenObject.SetActive(true);
			if (m_WorkingObject != null) m_WorkingObject.SetActive(false);

			UpdateShield(ShieldState.UnbuildedMapObject);
			EnableWorking(false);
		}
		else if (m_Logic.State == MapBuildingState.Building || m_Logic.State == MapBuildingState.Upgrading)
		{
			gameObject.SetActive(true);
			UpdateShield(ShieldState.Building);
			EnableWorking(false);
		}
		else if (m_Logic.State == MapBuildingState.Working)
		{
			m_MineShield.transform.parent = m_BuildedShieldPosition;
			m_MineShield.transform.localPosition = Vector3.zero;
			gameObject.SetActive(true);
			if (m_BrokenObject != null) m_BrokenObject.SetActive(false);
			if (m_WorkingObject != null) m_WorkingObject.SetActive(true);

			if (m_Logic.ActiveContract != null)
			{
				// A contract waiting for completion is completed here, so the check just below can
				// already see it as WaitingForClose.
				if (m_Logic.ActiveContract.State == ContractState.WaitingForComplete)
				{
					m_Logic.ActiveContract.Complete();
				}

				if (m_Logic.ActiveContract.State == ContractState.WaitingForClose)
				{
					// A finished contract shows one of two finished shield states, depending on
					// whether any part of its reward can still be collected.
					UpdateShield(ContractRewardUtility.CanCollectAnyPartOfReward(m_Logic.ActiveContract)
						? ShieldState.FinishedButNotCompletelyCompleted
						: ShieldState.Finished);
				}
				else
				{
					UpdateShield(ShieldState.Hiden);

				}
				EnableWorking(true);

			}
			else
			{
				// A working building without an active contract counts as idle, with the Idle
				// shield and no working effects.
				UpdateShield(ShieldState.Idle);
				EnableWorking(false);
			}
		}
	}

	private void UpdateForest()
	{
		// Applies only when the building is not Unbuilded. Each existing forest, on the tile
		// itself and on its TopLeft, TopRight, Right and Left neighbours, is switched to its
		// second forest.
		if (m_Logic != null && m_Logic.GameTile != null && m_Logic.State != MapBuildingState.Unbuilded)
		{
			if (m_Logic.GameTile.Forest != null)
			{
				m_Logic.GameTile.Forest.EnableSecondForest();
			}

			var neighbor = m_Logic.GameTile.GetNeighbor(GameTile.NeighborTile.TopLeft);
			if (neighbor != null && neighbor.Forest != null)
			{
				neighbor.Forest.EnableSecondForest();
			}

			neighbor = m_Logic.GameTile.GetNeighbor(GameTile.NeighborTile.TopRight);
			if (neighbor != null && neighbor.Forest != null)
			{
				neighbor.Forest.EnableSecondForest();
			}

			neighbor = m_Logic.GameTile.GetNeighbor(GameTile.NeighborTile.Right);
			if (neighbor != null && neighbor.Forest != null)
			{
				neighbor.Forest.EnableSecondForest();
			}

			neighbor = m_Logic.GameTile.GetNeighbor(GameTile.NeighborTile.Left);
			if (neighbor != null && neighbor.Forest != null)
			{
				neighbor.Forest.EnableSecondForest();
			}
		}
	}

	private void OnContractRegistered(ContractManager manager, Contract contract)
	{
		// Only a contract whose Id equals the building's Id belongs to this view.
		if (contract.Id == m_Logic.Id)
		{
			contract.OnExecutionComplete += OnContractCompleted;
			contract.OnComplete += OnContractCompleted;
			contract.OnClose += OnContractClosed;

			// Removing before adding leaves a single timer subscription even if the same contract
			// is registered twice.
			contract.OnUpdateTime -= OnUpdateContractTimer;
			contract.OnUpdateTime += OnUpdateContractTimer;

			Refresh();
		}
	}

	private void OnContractUnregistered(ContractManager manager, Contract contract)
	{
		if (contract.Id == m_Logic.Id)
		{
			contract.OnExecutionComplete -= OnContractCompleted;
			contract.OnComplete -= OnContractCompleted;
			contract.OnClose -= OnContractClosed;

			contract.OnUpdateTime -= OnUpdateContractTimer;

			Refresh();
		}
	}

	private void OnContractCompleted(Contract contract)
	{
		Refresh();
	}

	private void OnContractClosed(Contract contract)
	{
		Refresh();
	}

	private void OnUpdateContractTimer(float time)
	{
	}

	private void OnStateChanged(MapBuildingLogic logic, MapBuildingState state)
	{
		switch (state)
		{
			// The build timer is shown when building starts and hidden once the building is
			// working; other states leave it as it is.
			case MapBuildingState.Building:
				SetTimerVisibility(true);
				break;
			case MapBuildingState.Working:
				SetTimerVisibility(false);
				break;
		}

		Refresh();
		UpdateForest();
	}

	private void OnUpdateMapBuildingTimer(float seconds)
	{
		if (m_TimeLabel != null)
		{
			m_TimeLabel.SetTime(seconds);
		}
	}

	public void OnClick()
	{
		var error = new OptionalOut<GameError>();

		// The unlock check comes first, so a locked building reports its error even in selection
		// mode.
		bool unlocked = m_Logic.ItemData.CheckUnlock(error);
		if (!unlocked)
		{
			GameErrorHandler.Handle(error.Value);
			return;
		}

		if (RouteManager.Instance.SelectionModeActive)
		{
			return;
		}

		if (m_Logic.State == MapBuildingState.Unbuilded)
		{
			WindowsManager.Instance.OpenWindow("UIMapBuildingBuildWindow", m_Logic, false);
		}
		else if (m_Logic.State == MapBuildingState.Building)
		{
			WindowsManager.Instance.OpenWindow("UIRapidWindow", m_Logic, false);
		}
		else if (m_Logic.State == MapBuildingState.Working)
		{
			if (m_Logic.ActiveContract != null)
			{
				if (m_Logic.ActiveContract.State == ContractState.WaitingForStart)
				{
					WindowsManager.Instance.OpenWindow("UIMapBuildingRapidWindow", m_Logic, false);
				}
				else if (m_Logic.ActiveContract.State == ContractState.WaitingForClose ||
					m_Logic.ActiveContract.State == ContractState.WaitingForComplete)
				{
					// The contract is completed before its reward is collected; when
					// CollectContractReward returns true, all map objects are refreshed.
					m_Logic.ActiveContract.Complete();

					if (ContractRewardUtility.CollectContractReward(
						m_Logic.ActiveContract, transform.position, ContractRewardCollectionDropMode.EmitDrop,
						ContractRewardCollectionExcessMode.SellExcess))
					{
						GameManager.Instance.RefreshMapObjects();
					}
				}
			}
			else
			{

				WindowsManager.Instance.OpenWindow("UIMapBuildingExchangeWindow", m_Logic, false);
			}
		}
		else if (m_Logic.State == MapBuildingState.Upgrading)
		{
			WindowsManager.Instance.OpenWindow("UIRapidWindow", m_Logic, false);
		}
	}

	public MapShield GetShield()
	{
		return m_MineShield;
	}

	private void OnInventoryChanged(InventorySlot slot, int amount)
	{
		Refresh();
	}

	void OnDestroy()
	{
		// When there is no GameManager instance, all unsubscriptions are skipped.
		if (GameManager.Instance == null) return;

		ContractManager contractManager = ContractManager.Instance;
		contractManager.OnContractRegister -= OnContractRegistered;
		contractManager.OnContractUnregister -= OnContractUnregistered;

		InventoryManager.Instance.OnItemAdd -= OnInventoryChanged;
		InventoryManager.Instance.OnItemRemove -= OnInventoryChanged;
		InventoryManager.Instance.OnBonusChange -= OnInventoryChanged;
	}

	void LateUpdate()
	{
		if (m_PendingRefresh)
		{
			m_PendingRefresh = false;
			LateRefresh();
		}
	}

	private void SetTimerVisibility(bool value)
	{
		if (m_TimeLabel != null)
		{
			m_TimeLabel.gameObject.SetActive(value);
		}

	}
}
