/*
 * Shows one map quarter on the map and keeps its visuals in step with a MapQuarterLogic instance.
 * BindLogic stores the logic and subscribes to its time, state and availability events, to
 * contract registration and to the clock setting. It then creates a MapShield and runs Refresh and
 * UpdateForest; none of this happens until BindLogic has run in play mode. Refresh is the one
 * place that turns quarter state and active contract state into object activation, shield state
 * and anchor, and timer label and storage panel visibility. Shield clicks route to OnClick, which
 * uses the same states to open a window or complete the contract.
 */
using UnityEngine;

public class MapQuarterView : MonoBehaviour {
    public Transform m_UnbuildedShieldPosition;
    public Transform m_BuildedShieldPosition;
    public TimeLabelDHMS m_TimeLabel;

    public GameObject m_BrokenObject;
    public GameObject m_WorkingObject;

    public MapObjectSpriteStoragePanel m_StoragePanel;
    
    protected MapQuarterLogic m_Logic;
    protected MapShield m_Shield;

    /// <summary>
    /// Gives the anchor for the shield: the unbuilt anchor only while the quarter waits for
    /// building, and the built anchor for every other state.
    /// </summary>
    public GameObject ShieldPosition
    {
        get
        {
            if (m_Logic.State == MapQuarterState.WaitingForBuilding)
            {
                return m_UnbuildedShieldPosition.gameObject;
            }
            return m_BuildedShieldPosition.gameObject;
        }
    }

    /// <summary>
    /// Sets the timer label's z to ForestTopLayer minus 10 at load; BindLogic repeats the same
    /// adjustment when it binds.
    /// </summary>
    protected virtual void Awake()
    {
        if (m_TimeLabel)
        {
            Vector3 labelPos = m_TimeLabel.transform.localPosition;
            labelPos.z = GameGrid.ForestTopLayer - 10f;
            m_TimeLabel.transform.localPosition = labelPos;
        }
    }
    
    /// <summary>
    /// Outside play mode only the logic reference is stored, so no events, shield or refresh exist
    /// in that case. CreateShield must run before Refresh, because Refresh reparents m_Shield and
    /// sets its state.
    /// </summary>
    public virtual void BindLogic(MapQuarterLogic logic)
    {
        m_Logic = logic;
        
        if (Application.isPlaying)
        {
            m_Logic.OnUpdateTime += OnUpdateMapBuildingTimer;
            m_Logic.OnStateChange += OnStateChanged;
            m_Logic.OnAvailabilityChange += OnAvailabiltyChanged;
            if (m_TimeLabel != null)
            {
                Vector3 labelPos = m_TimeLabel.transform.localPosition;
                labelPos.z = GameGrid.ForestTopLayer - 10f;
                m_TimeLabel.transform.localPosition = labelPos;
            }

            if (m_TimeLabel != null)
            {
                // The label starts hidden; RefreshTimerVisibility, reached through Refresh below,
                // decides whether it shows.
                m_TimeLabel.gameObject.SetActive(false);
            }

            if (m_StoragePanel != null)
            {
                m_StoragePanel.Bind(logic.Storage);
            }
            
            UpdateStoragePanelVisibility();

            ContractManager contractManager = ContractManager.Instance;
            contractManager.OnContractRegister += OnContractRegistered;
            contractManager.OnContractUnregister += OnContractUnregistered;
            
            GameSettingsManager.Instance.ClockSettingChange += HandleClockSettingChange;

            CreateShield();
            Refresh();
            UpdateForest();
        }
    }

    /// <summary>
    /// Removes the contract manager and clock setting subscriptions made in BindLogic, and does
    /// nothing when GameManager.Instance is null.
    /// </summary>
    void OnDestroy()
    {
        if (GameManager.Instance == null) return;

        ContractManager.Instance.OnContractRegister -= OnContractRegistered;
        ContractManager.Instance.OnContractUnregister -= OnContractUnregistered;
        GameSettingsManager.Instance.ClockSettingChange -= HandleClockSettingChange;
    }

    /// <summary>
    /// A clock setting change affects both the timer label rule and the storage panel rule, so both
    /// are re-evaluated; the bool argument is not read.
    /// </summary>
    private void HandleClockSettingChange(bool obj)
    {
        RefreshTimerVisibility();
        UpdateStoragePanelVisibility();
    }

    /// <summary>
    /// The panel shows only when ShowClock is on and IsLocked(false) is false; with ShowClock off
    /// it stays hidden whatever the lock state.
    /// </summary>
    private void UpdateStoragePanelVisibility()
    {
        if (m_StoragePanel != null)
        {
            m_StoragePanel.gameObject.SetActive(GameSettingsManager.Instance.ShowClock && !m_Logic.IsLocked(false));
        }
    }

    /// <summary>
    /// Only reactivation happens here; the unavailable case is left to Refresh, which deactivates
    /// the object and hides the shield.
    /// </summary>
    private void OnAvailabiltyChanged(MapQuarterLogic obj)
    {
        if (m_Logic.IsAvailable == true)
        {
            gameObject.SetActive(true);
        }
        Refresh();
    }

    /// <summary>
    /// ResourceTextureId is set before State so the shield has the quarter's resource id for its
    /// icon. Starting in Hiden means the first visible state that Refresh sets plays the shield's
    /// popup animation.
    /// </summary>
    private void CreateShield()
    {
        GameObject prefab = DynamicContentProvider.Load("Prefabs/MapShield") as GameObject;
        if (prefab != null)
        {
            m_Shield = (GameObject.Instantiate(prefab) as GameObject).GetComponent<MapShield>();
            if (m_Shield != null)
            {
                m_Shield.transform.parent = m_UnbuildedShieldPosition;
                m_Shield.OnShieldClick += OnShieldClicked;

                m_Shield.ResourceTextureId = m_Logic.ItemData.m_resourceItemId;
                m_Shield.State = ShieldState.Hiden;
            }
        }
    }

    private void OnShieldClicked(MapShield obj)
    {
        OnClick();
    }
    
    protected void UpdateShield(ShieldState newShieldState)
    {
        m_Shield.State = newShieldState;
    }
    
    /// <summary>
    /// States are checked in priority order: unavailable first, then WaitingForBuilding, then
    /// Building or Upgrading, then Working. Any other quarter state changes nothing here except the
    /// timer and storage panel refresh at the end.
    /// </summary>
    public virtual void Refresh()
    {
        if (m_Logic.IsAvailable == false)
        {
            gameObject.SetActive(false);
            UpdateShield(ShieldState.Hiden);
        }
        else if (m_Logic.State == MapQuarterState.WaitingForBuilding)
        {
            // Reparenting and zeroing localPosition centres the shield on the anchor for this
            // state. The Building branch does not move it, so it stays where the previous state
            // put it.
            m_Shield.transform.parent = m_UnbuildedShieldPosition;
            m_Shield.transform.localPosition = Vector3.zero;

            gameObject.SetActive(true);

            if (m_BrokenObject != null)
            {
                m_BrokenObject.SetActive(true);
            }

            if (m_WorkingObject != null)
            {
                m_WorkingObject.SetActive(false);
            }

            UpdateShield(ShieldState.UnbuildedMine);
        }
        else if (m_Logic.State == MapQuarterState.Building || m_Logic.State == MapQuarterState.Upgrading)
        {
            gameObject.SetActive(true);

            UpdateShield(ShieldState.Building);
        }
        else if (m_Logic.State == MapQuarterState.Working)
        {
            m_Shield.transform.parent = m_BuildedShieldPosition;
            m_Shield.transform.localPosition = Vector3.zero;

            gameObject.SetActive(true);

            if (m_BrokenObject != null)
            {
                m_BrokenObject.SetActive(false);
            }

            if (m_WorkingObject != null)
            {
                m_WorkingObject.SetActive(true);
            }
            
            // While a contract exists, the shield shows only when the contract waits for close or
            // complete, which gives the glowing NeedClick state. During Executing it is hidden,
            // and the timer label shows instead when the clock setting is on.
            if (m_Logic.ActiveContract != null)
            {
                if (m_Logic.ActiveContract.State == ContractState.WaitingForClose ||
                    m_Logic.ActiveContract.State == ContractState.WaitingForComplete)
                {
                    UpdateShield(ShieldState.NeedClick);
                }
                else
                {
                    UpdateShield(ShieldState.Hiden);
                }
            }
            else if (m_Logic.IsLocked(false))
            {
                UpdateShield(ShieldState.Hiden);    
            }
             else
            {
                UpdateShield(ShieldState.Idle);
            }
        }

        RefreshTimerVisibility();
        UpdateStoragePanelVisibility();
    }

    /// <summary>
    /// The label is hidden when the quarter is unavailable or waiting for building. It shows for
    /// Building or Upgrading when ShowClock is on, and for Working only when ShowClock is on and
    /// the active contract is Executing. Any other state leaves the label as it was.
    /// </summary>
    private void RefreshTimerVisibility()
    {
        if (m_TimeLabel)
        {
            if (m_Logic.IsAvailable == false)
            {
                m_TimeLabel.gameObject.SetActive(false);
                return;
            }

            if (m_Logic.State == MapQuarterState.WaitingForBuilding)
            {
                m_TimeLabel.gameObject.SetActive(false);
                return;
            }

            if (m_Logic.State == MapQuarterState.Building || m_Logic.State == MapQuarterState.Upgrading)
            {
                m_TimeLabel.gameObject.SetActive(GameSettingsManager.Instance.ShowClock);
            }

            if (m_Logic.State == MapQuarterState.Working)
            {
                m_TimeLabel.gameObject.SetActive(GameSettingsManager.Instance.ShowClock &&  (m_Logic.ActiveContract != null && m_Logic.ActiveContract.State == ContractState.Executing));
            }
        }
    }

    /// <summary>
    /// Once the quarter is past WaitingForBuilding, the second forest layer is enabled on the
    /// quarter's own tile and on its TopLeft, TopRight, Right and Left neighbours. Missing tiles or
    /// forests are skipped, and nothing here switches the layer back off.
    /// </summary>
    private void UpdateForest()
    {
        if (m_Logic == null || m_Logic.GameTile == null)
        {
            return;
        }

        if (m_Logic.State != MapQuarterState.WaitingForBuilding)
        {
            if (m_Logic.GameTile.Forest != null)
            {
                m_Logic.GameTile.Forest.EnableSecondForest();
            }

            GameTile neighbor = m_Logic.GameTile.GetNeighbor(GameTile.NeighborTile.TopLeft);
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

    /// <summary>
    /// A contract belongs to this quarter when contract.Id equals the logic Id. Execution complete,
    /// complete and close all lead back to Refresh.
    /// </summary>
    void OnContractRegistered(ContractManager manager, Contract contract)
    {
        if (contract.Id == m_Logic.Id)
        {
            contract.OnExecutionComplete += OnContractCompleted;
            contract.OnComplete += OnContractCompleted;
            contract.OnClose += OnContractClosed;

            //avoid multisubscribing
            contract.OnUpdateTime -= OnUpdateContractTimer;
            contract.OnUpdateTime += OnUpdateContractTimer;

            Refresh();
        }
    }

    /// <summary>
    /// Removes the four handlers that OnContractRegistered adds, using the same id match.
    /// </summary>
    void OnContractUnregistered(ContractManager manager, Contract contract)
    {
        if (contract.Id == m_Logic.Id)
        {
            contract.OnExecutionComplete -= OnContractCompleted;
            contract.OnComplete -= OnContractCompleted;
            contract.OnClose -= OnContractClosed;
            contract.OnUpdateTime -= OnUpdateContractTimer;
        }
    }

    void OnContractCompleted(Contract contract)
    {
        Refresh();
    }

    void OnContractClosed(Contract contract)
    {
        Refresh();
    }

    /// <summary>
    /// Contract time and building time both write into the same label. The last timer to fire sets
    /// the text, and visibility is decided separately by RefreshTimerVisibility.
    /// </summary>
    void OnUpdateContractTimer(float time)
    {
        if (m_TimeLabel != null)
        {
            m_TimeLabel.SetTime(time);
        }
    }

    /// <summary>
    /// Refresh runs before UpdateForest, and the forest step reads only the new state. A change
    /// into Building therefore enables the second forest at that moment.
    /// </summary>
    void OnStateChanged(MapQuarterLogic logic, MapQuarterState state)
    {
        Refresh();
        UpdateForest();
    }

    void OnUpdateMapBuildingTimer(float seconds)
    {
        if (m_TimeLabel != null)
        {
            m_TimeLabel.SetTime(seconds);
        }
    }

    /// <summary>
    /// While the quarter waits for building, a click opens the build window; during Building or
    /// Upgrading it opens the speed-up window. During Working it opens a contract chooser, opens a
    /// speed-up window for the running contract, or completes the contract and collects its reward.
    /// </summary>
    public void OnClick()
    {
        switch (m_Logic.State)
        {
            case MapQuarterState.WaitingForBuilding:
                {
                    WindowsManager.Instance.OpenWindow("UIMapQuarterBuildWindow", m_Logic, false, false);
                    break;
                }
            case MapQuarterState.Building:
            case MapQuarterState.Upgrading:
                {
                    WindowsManager.Instance.OpenWindow("UIRapidWindow", m_Logic, false, false);
                    break;
                }
            case MapQuarterState.Working:
                {
                    if (m_Logic.ActiveContract == null)
                    {
                        // IsLocked(true) is used here, while Refresh and the storage panel use
                        // IsLocked(false). A locked quarter gets a localized info message instead
                        // of a contract window.
                        if (m_Logic.IsLocked(true))
                        {
                            UIInfoWindowEx.ContextData data = new UIInfoWindowEx.ContextData();
                            data.m_Message = LocMan.GetStr("limit_block_item_error");
                            WindowsManager.Instance.OpenWindow("UIInfoWindowEx", data, true, false);
                        }
                        else
                        {
                            // The window is chosen by contract count. Exactly 1 opens the
                            // transport window and more than 2 opens the full window, while 0 or 2
                            // reach the few-contracts window.
                            if (m_Logic.ItemData.m_contracts.Length == 1)
                            {
                                WindowsManager.Instance.OpenWindow("UICollectionTransportWindow", m_Logic, false, false);
                            }
                            else if (m_Logic.ItemData.m_contracts.Length > 2)
                            {
                                WindowsManager.Instance.OpenWindow("UIMapQuarterWindow", m_Logic, false, false);
                            }
                            else
                            {
                                WindowsManager.Instance.OpenWindow("UIMapQuarterWindowFewContracts", m_Logic, false, false);
                            }
                        }
                    }
                    else
                    {
                        //if the contract is waiting to start
                        if (m_Logic.ActiveContract.State == ContractState.Executing)
                        {
                            //show only rapid contract window without anything else
                            if (m_Logic.ItemData.m_contracts.Length == 1)
                            {
                                // A single-contract quarter opens the transport variant of the
                                // rapid window; otherwise the generic rapid contract window opens.
                                // Both receive the active contract rather than the logic.
                                WindowsManager.Instance.OpenWindow("UIRapidCollectionTransportWindow", m_Logic.ActiveContract,
                                true, false);
                            }
                            else
                            {
                                WindowsManager.Instance.OpenWindow("UIRapidContractWindow", m_Logic.ActiveContract,
                                    true, false);
                            }
                        }
                        //else if the contract is ready to complete
                        else if (m_Logic.ActiveContract.State == ContractState.WaitingForComplete
                                 || m_Logic.ActiveContract.State == ContractState.WaitingForClose)
                        {
                            //complete it
                            m_Logic.ActiveContract.Complete();

                            //and collect reward
                            if (ContractRewardUtility.CollectContractReward(m_Logic.ActiveContract, transform.position,
                                ContractRewardCollectionDropMode.EmitDrop, ContractRewardCollectionExcessMode.SellExcess))
                            {
                                // Refresh runs only when CollectContractReward returns true.
                                // Collection emits the drop at this view's world position and
                                // sells any excess.
                                Refresh();
                            }

                            // Leaves the switch directly, with the same effect as reaching the
                            // break after the if chain.
                            break;
                        }
                        else
                        {
                            Debug.LogWarning("No Handler for Contract State = " + m_Logic.ActiveContract.State);
                        }
                    }
                    break;
                }
            default:
                {
                    Debug.LogWarning("No Handler for Quarter State = " + m_Logic.State);
                    break;
                }
        }
    }
}
