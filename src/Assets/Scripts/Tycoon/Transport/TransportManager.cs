/*
 * Keeps the registry of owned engines and wagons, the ground and air transports running in the
 * current location, and placeholder records for transports saved in other locations, and ties them
 * to the exploit controller and to location changes. Transport and wagon items that reach the
 * inventory are turned into engines and wagons by CreateEngine and CreateWagon, which register
 * them, subscribe to their breakdown and repair events and let the controller use them; the
 * inventory items are then withdrawn. Contracts ask GetTransportProfiles for candidate
 * engine-and-wagon sets, and CreateTransport binds a chosen set to a route and a view. Tick drops
 * finished transports and air transports marked for destruction, then advances engines, wagons and
 * transports. Store and Restore write all of this to a dictionary, and the two once-only flags
 * they carry keep OnInstanceStart from auto-occupying slots and force-repairing everything more
 * than once per save.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Drameren;

public class TransportManager : BaseManager, IStorable, ITickable
{
    /// <summary>
    /// Reason GetTransportProfiles returned an empty list; it is None whenever at least one profile
    /// was produced.
    /// </summary>
    public enum GetTransportProfileError
    {
        None,
        WagonNotFound,
        EngineNotFound
    }

    /// <summary>
    /// The register and unregister events fire after the list has changed, so handlers already see
    /// the updated collections.
    /// </summary>
    public event System.Action<TransportEngine> OnEngineRegister;
    public event System.Action<TransportEngine> OnEngineUnregister;
    public event System.Action<TransportWagon> OnWagonRegister;
    public event System.Action<TransportWagon> OnWagonUnregister;
    public event System.Action<TransportLogic> OnTransportRegister;
    public event System.Action<TransportLogic> OnTransportUnRegister;
    /// <summary>
    /// Raised after the exploit controller has finished exploiting the broken engine.
    /// </summary>
    public event System.Action<TransportEngine> EngineBraked;
    public event System.Action<TransportEngine> OnEngineRepairStarted;
    /// <summary>
    /// Shared by engines and wagons, which is why it carries IRepairableItem rather than a concrete
    /// type.
    /// </summary>
    public event System.Action<IRepairableItem> RepairFinished;
    public event System.Action<IRepairableItem, RepairState> OnWagonRepairStateChange;
    /// <summary>
    /// Carries no arguments; it fires after ExchangeEngine has destroyed the old engine and created
    /// the new one.
    /// </summary>
    public event System.Action OnEngineExchange;

    /// <summary>
    /// Seconds that OpenNewTransportWindowCoroutine waits, with all GUI input locked, before
    /// opening the new-transport window.
    /// </summary>
    private const float NEW_TRANSPORT_WINDOW_DELAY = 1f;
    /// <summary>
    /// Save keys for the two once-only flags below; Store writes them as 1 or 0 and Restore treats
    /// any non-zero value as set.
    /// </summary>
    private const string KEY_OCCUPY_ONCE_20 = "occupy_slots_auto";
    private const string KEY_REPAIR_ONCE_21 = "repair_flag_21";

    /// <summary>
    /// Set once OnInstanceStart has auto-occupied free slots; saved and restored so that this step
    /// runs only once per save.
    /// </summary>
    private bool m_OccupyFreeSlotsOnceFlag;
    /// <summary>
    /// Set once OnInstanceStart has force-repaired all engines and wagons; saved and restored like
    /// the flag above.
    /// </summary>
    private bool m_RepairTransportOnceFlag;

    /// <summary>
    /// Looked up through GameManager on every access and null when there is no GameManager, so
    /// callers that may run before setup or during teardown must check it.
    /// </summary>
    public static TransportManager Instance
    {
        get
        {
            return GameManager.Instance != null ? GameManager.Instance.GetManager<TransportManager>() : null;
        }
    }

    #region Transport Related Fields

    /// <summary>
    /// Returns the live list itself; code that adds or removes through it bypasses the id check,
    /// the events and exploit-controller registration done by the Register methods.
    /// </summary>
    public List<TransportLogic> Transport
    {
        get
        {
            return m_Transport;
        }
    }
    public List<TransportDummy> TransportDummies
    {
        get
        {
            return m_TransportDummies;
        }
    }
    public List<AirTransportLogic> AirTransport
    {
        get
        {
            return m_AirTransport;
        }
    }
    public List<AirTransportDummy> AirTransportDummies
    {
        get
        {
            return m_AirTransportDummies;
        }
    }
    public List<TransportEngine> Engines
    {
        get
        {
            return m_Engines;
        }
    }
    public List<TransportWagon> Wagons
    {
        get
        {
            return m_Wagons;
        }
    }
    public List<TieLayer> Tielayers
    {
        get
        {
            return m_Tielayers;
        }
    }
    public List<Kater> Katers
    {
        get
        {
            return m_Katers;
        }
    }
    public bool BreakageEnabled
    {
        get
        {
            return m_BreakageEnabled;
        }
        set
        {
            m_BreakageEnabled = value;
        }
    }
    /// <summary>
    /// While Active, ExtractObjectFromInventorySlot opens the new-transport window after
    /// NEW_TRANSPORT_WINDOW_DELAY instead of at once.
    /// </summary>
    public CounterLock NewTransportWindowDelayEnabled
    {
        get
        {
            return m_NewTransportWindowDelayEnabled;
        }
    }
    public TransportExploitController ExploitController
    {
        get
        {
            return m_ExploitController;
        }
    }
    public TransportModificationController ModificationController
    {
        get
        {
            return m_ModificationController;
        }
    }
    public TransportCraftController CraftController
    {
        get
        {
            return m_CraftController;
        }
    }
    public TransportHealController HealController
    {
        get
        {
            return m_HealController;
        }
    }

    /// <summary>
    /// Restore puts transports saved for the current location here and those of other locations
    /// into m_TransportDummies; Tick removes entries once their state is Finished.
    /// </summary>
    private List<TransportLogic> m_Transport = new List<TransportLogic>(); //All transports
    private List<TransportDummy> m_TransportDummies = new List<TransportDummy>();
    private List<TransportEngine> m_Engines = new List<TransportEngine>(); //All engines
    private List<TransportWagon> m_Wagons = new List<TransportWagon>(); ////All wagons

    private List<TieLayer> m_Tielayers = new List<TieLayer>();
    private List<Kater> m_Katers = new List<Kater>();

    /// <summary>
    /// int.MinValue means the highest id has not been computed yet; GenerateUniqueId scans engines
    /// and wagons the first time it sees a negative value.
    /// </summary>
    private int m_CachedLastGeneratedId = int.MinValue;

    private bool m_BreakageEnabled = true;
    private TransportExploitController m_ExploitController = new TransportExploitController();
    private TransportModificationController m_ModificationController = new TransportModificationController();
    private TransportCraftController m_CraftController = new TransportCraftController();
    private TransportHealController m_HealController = new TransportHealController();
    private List<AirTransportLogic> m_AirTransport = new List<AirTransportLogic>();
    private List<AirTransportDummy> m_AirTransportDummies = new List<AirTransportDummy>();
    /// <summary>
    /// Read in ExtractObjectFromInventorySlot to choose between opening the new-transport window at
    /// once or after a delay.
    /// </summary>
    private CounterLock m_NewTransportWindowDelayEnabled = new CounterLock();

    /// <summary>
    /// Built once in Init from the global durability weights.
    /// </summary>
    public WeightRandom TransportDurabilityRandom { get; private set; }

    /// <summary>
    /// Gets the transport.
    /// </summary>
    /// <returns>The transport.</returns>
    /// <param name="id">Identifier.</param>
    public TransportLogic GetTransport(int id)
    {
        // Linear search by id; returns null when no running transport has that id.
        return m_Transport.FirstOrDefault(item => item.Id == id);
    }

    /// <summary>
    /// Gets the engine.
    /// </summary>
    /// <returns>The engine.</returns>
    /// <param name="id">Identifier.</param>
    public TransportEngine GetEngine(int id)
    {
        return m_Engines.FirstOrDefault(item => item.Id == id);
    }

    /// <summary>
    /// Gets the wagon.
    /// </summary>
    /// <returns>The wagon.</returns>
    /// <param name="id">Identifier.</param>
    public TransportWagon GetWagon(int id)
    {
        return m_Wagons.FirstOrDefault(item => item.Id == id);
    }

    /// <summary>
    /// Gets the train transport.
    /// </summary>
    /// <returns>The train transport.</returns>
    public TransportEngine[] GetTrainTransport()
    {
        // Leased engines are left out; GetEngines with isLeashold set to true returns those
        // instead.
        return m_Engines.Where(e => e.ItemData.m_transportType == TransportType.Train && e.ItemData.m_Leasehold == false).ToArray();
    }

    /// <summary>
    /// Gets the water transport.
    /// </summary>
    /// <returns>The water transport.</returns>
    public TransportEngine[] GetWaterTransport()
    {
        return m_Engines.Where(e => e.ItemData.m_transportType == TransportType.Water && e.ItemData.m_Leasehold == false).ToArray();
    }

    /// <summary>
    /// Gets the air transport.
    /// </summary>
    /// <returns>The air transport.</returns>
    public TransportEngine[] GetAirTransport()
    {
        return m_Engines.Where(e => e.ItemData.m_transportType == TransportType.Air && e.ItemData.m_Leasehold == false).ToArray();
    }

    /// <summary>
    /// Gets the engines.
    /// </summary>
    /// <returns>The engines.</returns>
    /// <param name="transportType">Transport type.</param>
    /// <param name="isLeashold">If set to <c>true</c> is leashold.</param>
    public TransportEngine[] GetEngines(TransportType transportType, bool isLeashold = false)
    {
        // The leasehold flag must match exactly, so the default false returns owned engines only.
        return m_Engines.Where(e => e.ItemData.m_transportType == transportType && e.ItemData.m_Leasehold == isLeashold).ToArray();
    }

    public override void Init()
    {
        base.Init();
        // Turns the configured weight array into a weighted random source stored in
        // TransportDurabilityRandom.
        float[] weights = GameManager.Instance.m_globalParameters.GetTransportDurabilityWheights();
        WeightDistribution distribution = new WeightDistribution(weights);
        TransportDurabilityRandom = new WeightRandom(distribution);
    }

    public override void OnInstanceStart()
    {
        base.OnInstanceStart();
        // Outside the default location extraction runs silently, so no new-transport window pops
        // up while a location is being played.
        bool silent = GameManager.LocationItemId != Location.DEFAULT_ITEM_ID;
        // Inventory is converted first, so engines created here are already registered with the
        // exploit controller when slots are auto-occupied below.
        ExtractObjectsFromInventory(silent);
        // Drops placeholders for the location being entered or for locations no longer working;
        // LocationClose repeats the check when a location closes.
        ValidateDummyTransport();
        LocationManager.Instance.LocationClose += OnLocationClosed;

        // Collects every quarter of every city that can provide transport slots and hands them to
        // the exploit controller.
        var providers = new List<ITransportSlotProvider>();
        foreach (CityScreenLogic city in CityScreenManager.Instance.m_cities)
        {
            foreach (BaseQuarterLogic quarter in city.Quarters)
            {
                if (quarter is ITransportSlotProvider)
                {
                    providers.Add(quarter as ITransportSlotProvider);
                }
            }
        }
        Instance.ExploitController.RegisterProviders(providers);

        // Both one-time actions depend on flags restored by Restore, so a save that has already
        // run them skips them here.
        if (!m_OccupyFreeSlotsOnceFlag)
        {
            ExploitController.OccupyFreeSlotsAutomatically();
            m_OccupyFreeSlotsOnceFlag = true;
        }
        if (!m_RepairTransportOnceFlag)
        {
            RepairAllTransport();
            m_RepairTransportOnceFlag = true;
        }
    }

    /// <summary>
    /// Options the transport profiles.
    /// </summary>
    /// <returns>The transport profiles.</returns>
    /// <param name="contractItem">Contract item.</param>
    public List<TransportProfile> GetTransportProfiles(ContractItem contractItem, out GetTransportProfileError error)
    {
        // Wagon items usable for the contract: unlocked, available, owned, listed in the contract
        // and not tenders, in ascending sort order.
        WagonItem[] wagonItems = PrefabData<ItemManager>.Instance.GetItems<WagonItem>(true).Where(w => w.CheckUnlock()
                                                                                                    && w.IsAvailable()
                                                                                                    && w.m_Leasehold == false
                                                                                                    && contractItem.m_wagonIds.Any(itemId => itemId == w.m_itemId)
                                                                                                    && w.m_isTender == false)
                                                                                                .OrderBy(e => e.m_sortIndex)
                                                                                                .ToArray();

        // Engine items of the contract's transport type that pass the same checks and either take
        // no wagons (limit 0) or accept at least one of the wagon items above; highest sort index
        // first.
        TransportItem[] allTransportItems = PrefabData<ItemManager>.Instance.GetItems<TransportItem>(true)
                                                                            .Where(e => e.m_transportType == (TransportType)contractItem.m_transportType
                                                                                   && e.CheckUnlock()
                                                                                   && e.IsAvailable()
                                                                                   && e.m_Leasehold == false
                                                                                   && contractItem.m_transportIds.Any(itemId => itemId == e.m_itemId)
                                                                                   && (e.m_WagonCountLimit == 0 || wagonItems.Any(item => e.m_wagonIds.Any(wagonId => wagonId == item.m_itemId))))
                                                                            .OrderByDescending(e => e.m_sortIndex)
                                                                            .ToArray();
        List<TransportEngine> compatibleEngines = new List<TransportEngine>(allTransportItems.Length);
        foreach (var transportItem in allTransportItems)
        {
            // Free, unbroken, exploitable engines of this item are grouped by modification
            // parameters, and each group contributes only its least damaged engine. Example: three
            // engines with equal parameters and damage 10, 5 and 30 give the one with 5; on a tie
            // the strict comparison keeps the first one seen.
            var available = Engines.Where(e => e.Occupied == false && e.Broken == false && e.Exploitable && transportItem.m_itemId == e.ItemData.m_itemId);
            var availableGroupedByParameters = available.GroupBy(e => e.Modification.Parameters);
            foreach (var groupOfSameParameters in availableGroupedByParameters)
            {
                TransportEngine bestEngine = null;
                foreach (var engine in groupOfSameParameters)
                {
                    if (bestEngine == null || engine.CurrentDamage < bestEngine.CurrentDamage)
                    {
                        bestEngine = engine;
                    }
                }
                if (bestEngine != null)
                {
                    compatibleEngines.Add(bestEngine);
                }
            }
        }

        List<TransportProfile> profiles = new List<TransportProfile>();
        foreach (TransportEngine engine in compatibleEngines)
        {
            if (engine.ItemData.m_transportType == TransportType.Train)
            {
                // Free, unbroken wagons allowed by both the contract filter and this engine,
                // higher sort index first, then lower damage, capped at the engine's wagon limit.
                // Example: limit 2 and wagons (sort 3, damage 8), (sort 3, damage 2), (sort 1,
                // damage 0) yield the damage 2 wagon then the damage 8 wagon. Each profile is
                // built on its own, so one free wagon can appear in several profiles.
                TransportWagon[] compatibleWagons = Wagons.Where(w => w.Occupied == false
                                                    && w.Broken == false
                                                    && wagonItems.Any(item => item.m_itemId == w.ItemData.m_itemId)
                                                    && engine.CompatibelWagonIds.Any(wagonId => wagonId == w.ItemData.m_itemId))
                                                        .OrderByDescending(w => w.ItemData.m_sortIndex)
                                                        .ThenBy(w => w.CurrentDamage)
                                                        .Take(engine.WagonCountLimit)
                                                        .ToArray();
                // A train engine with no matching wagon yields no profile at all.
                if (compatibleWagons.Length > 0)
                {
                    profiles.Add(new TransportProfile
                    {
                        m_engine = engine,
                        m_wagons = compatibleWagons
                    });
                }
            }
            else
            {
                // Non-train engines always get an empty wagon array rather than null.
                profiles.Add(new TransportProfile
                {
                    m_engine = engine,
                    m_wagons = new TransportWagon[0]
                });
            }
        }

        // EngineNotFound when no engine qualified at all; WagonNotFound when engines did qualify
        // but every one was a train left without wagons.
        if (profiles.Count == 0)
        {
            if (compatibleEngines.Count == 0)
            {
                error = GetTransportProfileError.EngineNotFound;
            }
            else
            {
                error = GetTransportProfileError.WagonNotFound;
            }
        }
        else
        {
            error = GetTransportProfileError.None;
        }

        return profiles;
    }

    public List<TransportProfile> GetTransportProfiles(ContractItem contractItem)
    {
        // Convenience overload that drops the error reason.
        var error = GetTransportProfileError.None;
        return GetTransportProfiles(contractItem, out error);

    }

    /// <summary>
    /// Creates the transport.
    /// </summary>
    /// <returns>The transport.</returns>
    /// <param name="engine">Engine.</param>
    /// <param name="wagons">Wagons.</param>
    /// <param name="route">Route.</param>
    public TransportView CreateTransport(int id, TransportEngine engine, IEnumerable<TransportWagon> wagons, RouteLogic route, Contract contract, bool reverse)
    {
        // Every failed check logs a warning and returns null before anything is created or
        // registered.
        if (engine.Occupied || engine.Broken)
        {
            Debug.LogWarning("Cannot create transport, transport : " + (engine.Occupied ? "occupied " : string.Empty) + (engine.Broken ? "broken " : string.Empty));
            return null;
        }
        // Wagons may be null; a single occupied or broken wagon aborts the whole transport.
        if (wagons != null)
        {
            foreach (var wagon in wagons)
            {
                if (wagon.Occupied || wagon.Broken)
                {
                    Debug.LogWarning("Cannot create transport, wagon : " + (wagon.Occupied ? "occupied " : string.Empty) + (wagon.Broken ? "broken " + wagon.ItemData.m_itemId : string.Empty));
                    return null;
                }
            }
        }
        if (route.Occupied)
        {
            Debug.LogWarning("Cannot create transport, route is occupied");
            return null;
        }

        TransportLogic transport = new TransportLogic();
        // Starts in the Working state and records the current location id, which Restore later
        // compares to decide between a live transport and a placeholder.
        transport.Initialize(id, engine, wagons, route, contract, reverse, TransportState.Working, GameManager.LocationItemId);
        // The view is created only if no running transport already has this id. The object name
        // pads the id to six digits, so id 42 becomes "_transport_000042".
        if (RegisterTransport(transport))
        {
            GameObject go = new GameObject(string.Format("_transport_{0:D6}", transport.Id));
            TransportView view = go.AddComponent<TransportView>();
            view.Bind(transport);
            return view;
        }
        else
        {
            Debug.LogWarning("Cannot create transport, RegisterTransport failed");
        }
        return null;
    }

    /// <summary>
    /// Only the engine is checked; the new air transport goes straight into m_AirTransport with no
    /// register event.
    /// </summary>
    public ZeppelinController CreateAirTransport(TransportEngine engine, Contract contract)
    {
        if (engine.Occupied || engine.Broken)
        {
            Debug.LogWarning("Cannot create transport, transport : " + (engine.Occupied ? "occupied " : string.Empty) + (engine.Broken ? "broken " : string.Empty));
            return null;
        }

        AirTransportLogic transport = new AirTransportLogic();
        transport.Initialize(engine, contract);
        this.m_AirTransport.Add(transport);
        return transport.AirTransportView;
    }

    public void DestroyAirTransport(AirTransportLogic transport)
    {
        // Removed from the list before being destroyed, so Tick does not see it again.
        m_AirTransport.Remove(transport);
        transport.Destroy();
    }

    /// <summary>
    /// Destroies the engine if it's not occupied.
    /// </summary>
    /// <returns><c>true</c>, if engine was destroyed, <c>false</c> otherwise.</returns>
    /// <param name="engine">Engine.</param>
    public bool DestroyEngine(TransportEngine engine)
    {
        // Null or occupied engines are refused; the result reflects only these two checks, not
        // whether UnregisterEngine found the engine in the list.
        if (null != engine && false == engine.Occupied)
        {
            UnregisterEngine(engine);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Destroies the wagon if it's not occupied.
    /// </summary>
    /// <returns><c>true</c>, if wagon was destroyed, <c>false</c> otherwise.</returns>
    /// <param name="wagon">Wagon.</param>
    public bool DestroyWagon(TransportWagon wagon)
    {
        // Null or occupied wagons are refused; as with engines, the result does not report whether
        // UnregisterWagon found the wagon.
        if (null != wagon && false == wagon.Occupied)
        {
            UnregisterWagon(wagon);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Creates the engine.
    /// </summary>
    /// <returns>The engine.</returns>
    /// <param name="item">Item.</param>
    public TransportEngine CreateEngine(TransportItem item)
    {
        // Gets a fresh id shared with wagons; returns null if RegisterEngine rejects it.
        TransportEngine engine = new TransportEngine(GenerateUniqueId(), item);
        return RegisterEngine(engine) ? engine : null;
    }

    /// <summary>
    /// Creates the wagon.
    /// </summary>
    /// <returns>The wagon.</returns>
    /// <param name="item">Item.</param>
    public TransportWagon CreateWagon(WagonItem item)
    {
        // Uses the same id sequence as engines, so an engine and a wagon never receive the same
        // generated id.
        TransportWagon wagon = new TransportWagon(GenerateUniqueId(), item);
        return RegisterWagon(wagon) ? wagon : null;
    }

    /// <summary>
    /// Generates the unique identifier.
    /// </summary>
    /// <returns>The unique identifier.</returns>
    public int GenerateUniqueId()
    {
        // NOTE: Это попытка избежать нескольких проходов по всему списку трансторта и вагонов при каждом вызове.
        // Идентификаторы не должны дублироваться по всему проекту, а значит нужно сохранить максимальный.
        if (m_CachedLastGeneratedId < 0)
        {
            // Starting from 0 means that with no engines or wagons the first id handed out is 1.
            m_CachedLastGeneratedId = 0;
            foreach (TransportEngine engine in Engines)
            {
                if (engine.Id > m_CachedLastGeneratedId)
                    m_CachedLastGeneratedId = engine.Id;
            }
            foreach (TransportWagon wagon in Wagons)
            {
                if (wagon.Id > m_CachedLastGeneratedId)
                    m_CachedLastGeneratedId = wagon.Id;
            }
        }
        // Example: engines with ids 3 and 7 and a wagon with id 5 give a cached 7, so this call
        // returns 8 and the next returns 9 without rescanning.
        m_CachedLastGeneratedId += 1;
        return m_CachedLastGeneratedId;
    }

    /// <summary>
    /// Registers the transport.
    /// </summary>
    /// <returns><c>true</c>, if transport was registered, <c>false</c> otherwise.</returns>
    /// <param name="transport">transport.</param>
    public bool RegisterTransport(TransportLogic transport)
    {
        // Accepts a transport only if its id is not already in use; a duplicate leaves the list
        // unchanged and returns false.
        if (m_Transport.All(item => item.Id != transport.Id))
        {
            m_Transport.Add(transport);
            if (OnTransportRegister != null)
                OnTransportRegister(transport);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Purges the transport.
    /// </summary>
    /// <returns><c>true</c>, if transport was purged, <c>false</c> otherwise.</returns>
    /// <param name="transport">Transport.</param>
    public bool UnregisterTransport(TransportLogic transport)
    {
        // Only transports whose state is Finished can be removed; any other state returns false
        // and the transport stays.
        if (m_Transport.Contains(transport) && TransportState.Finished == transport.State)
        {
            m_Transport.Remove(transport);
            if (OnTransportUnRegister != null)
                OnTransportUnRegister(transport);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Registers the engine.
    /// </summary>
    /// <returns><c>true</c>, if engine was registered, <c>false</c> otherwise.</returns>
    /// <param name="engine">Engine.</param>
    public bool RegisterEngine(TransportEngine engine)
    {
        // Ids must be unique among engines. A new engine is subscribed to breakdown and repair
        // events and registered with the exploit controller before OnEngineRegister fires.
        if (m_Engines.All(item => item.Id != engine.Id))
        {
            m_Engines.Add(engine);
            engine.Braked += OnEngineBraked;
            engine.RepairStarted += HandleOnEngineRepairStarted;
            engine.RepairFinished += OnEngineRepairFinished;
            ExploitController.RegisterEngine(engine);
            if (null != OnEngineRegister)
                OnEngineRegister(engine);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Relays the engine's repair start to this manager's listeners.
    /// </summary>
    private void HandleOnEngineRepairStarted(TransportEngine obj)
    {
        if (OnEngineRepairStarted != null)
            OnEngineRepairStarted(obj);
    }

    /// <summary>
    /// On breakdown the engine is first taken out of exploitation, then listeners are told.
    /// </summary>
    void OnEngineBraked(TransportEngine sender)
    {
        ExploitController.FinishExploiting(sender, null);
        if (EngineBraked != null)
            EngineBraked(sender);
    }

    /// <summary>
    /// After repair the engine is put back into exploitation before RepairFinished is raised.
    /// </summary>
    void OnEngineRepairFinished(TransportEngine sender)
    {
        ExploitController.StartExploiting(sender, null);
        if (RepairFinished != null)
            RepairFinished(sender);
    }

    /// <summary>
    /// Wagons are not exploited, so their repair completion is only relayed.
    /// </summary>
    void OnWagonRepairFinished(TransportWagon sender)
    {
        if (RepairFinished != null)
            RepairFinished(sender);
    }

    /// <summary>
    /// Unregisters the engine.
    /// </summary>
    /// <returns><c>true</c>, if engine was unregistered, <c>false</c> otherwise.</returns>
    /// <param name="engine">Engine.</param>
    public bool UnregisterEngine(TransportEngine engine)
    {
        // Occupied engines cannot be removed; a removed engine is unsubscribed and dropped from
        // the exploit controller before OnEngineUnregister fires.
        if (m_Engines.Contains(engine) && false == engine.Occupied)
        {
            m_Engines.Remove(engine);
            engine.Braked -= OnEngineBraked;
            engine.RepairFinished -= OnEngineRepairFinished;
            ExploitController.UnregisterEngine(engine);
            if (null != OnEngineUnregister)
                OnEngineUnregister(engine);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Registers the wagon.
    /// </summary>
    /// <returns><c>true</c>, if wagon was registered, <c>false</c> otherwise.</returns>
    /// <param name="wagon">Wagon.</param>
    public bool RegisterWagon(TransportWagon wagon)
    {
        // Wagons are only listed and subscribed; unlike engines they are not registered with the
        // exploit controller.
        if (m_Wagons.All(item => item.Id != wagon.Id))
        {
            m_Wagons.Add(wagon);
            wagon.RepairFinished += OnWagonRepairFinished;
            wagon.OnRepairStateChange += WagonRepairStateChange;
            if (null != OnWagonRegister)
                OnWagonRegister(wagon);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Relays a wagon's repair-state change to this manager's listeners.
    /// </summary>
    private void WagonRepairStateChange(IRepairableItem arg1, RepairState arg2)
    {
        if (OnWagonRepairStateChange != null)
            OnWagonRepairStateChange(arg1, arg2);
    }

    /// <summary>
    /// Unregisters the wagon.
    /// </summary>
    /// <returns><c>true</c>, if wagon was unregistered, <c>false</c> otherwise.</returns>
    /// <param name="wagon">Wagon.</param>
    public bool UnregisterWagon(TransportWagon wagon)
    {
        // Occupied wagons cannot be removed.
        if (m_Wagons.Contains(wagon) && false == wagon.Occupied)
        {
            m_Wagons.Remove(wagon);
            wagon.RepairFinished -= OnWagonRepairFinished;

            if (null != OnWagonUnregister)
                OnWagonUnregister(wagon);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tick the specified deltaTime.
    /// </summary>
    /// <param name="deltaTime">Delta time.</param>
    public void Tick(float deltaTime)
    {
        // Finished transports are collected first and removed afterwards, because
        // UnregisterTransport shrinks m_Transport while this loop indexes it up to a cached count.
        List<TransportLogic> toRemove = null;
        for (int i = 0, imax = m_Transport.Count; i < imax; ++i)
        {
            TransportLogic transport = m_Transport[i];
            if (transport.State == TransportState.Finished)
            {
                if (toRemove == null)
                    toRemove = new List<TransportLogic>();
                toRemove.Add(transport);
            }
        }

        // Air transports flagged NeedDestroy are collected the same way, and their lists are only
        // allocated when something needs removing.
        List<AirTransportLogic> destroyList = null;
        for (int i = 0, imax = m_AirTransport.Count; i < imax; ++i)
        {
            AirTransportLogic transport = m_AirTransport[i];
            if (transport.NeedDestroy)
            {
                if (destroyList == null)
                    destroyList = new List<AirTransportLogic>();
                destroyList.Add(transport);
            }
        }
        // Removal happens before the ticks below, so a transport removed this frame is not ticked
        // again.
        if (null != toRemove)
        {
            foreach (TransportLogic transport in toRemove)
            {
                UnregisterTransport(transport);
            }
        }
        if (null != destroyList)
        {
            foreach (AirTransportLogic transport in destroyList)
            {
                DestroyAirTransport(transport);
            }
        }
        // Engines tick first, then wagons, then transports; each loop reads the count once, so
        // items added during a loop are not ticked until the next Tick.
        for (int i = 0, imax = m_Engines.Count; i < imax; ++i)
        {
            m_Engines[i].Tick(deltaTime);
        }
        for (int i = 0, imax = m_Wagons.Count; i < imax; ++i)
        {
            m_Wagons[i].Tick(deltaTime);
        }
        for (int i = 0, imax = m_Transport.Count; i < imax; ++i)
        {
            m_Transport[i].Tick(Time.deltaTime);
        }
    }

    #endregion

    private void ExtractObjectsFromInventory(bool silent = false)
    {
        // Only non-empty slots holding transport or wagon items are converted.
        var slots = InventoryManager.Instance.GetSlots().Where(slot =>
            slot.Amount > 0 &&
            (
                  slot.Item is TransportItem
                  || slot.Item is WagonItem
            ) );
        foreach (InventorySlot slot in slots)
        {
            ExtractObjectFromInventorySlot(slot, silent);
        }
    }

    private void AddInventoryHandler()
    {
        // Empty slots are included too, so items added to them later are caught. Removing before
        // adding keeps exactly one subscription per slot however often this runs.
        var slots = InventoryManager.Instance.GetSlots().Where(slot =>
            slot.Item is TransportItem
             || slot.Item is WagonItem);
        foreach (InventorySlot slot in slots)
        {
            slot.OnItemAdd -= OnTransportOrWagonItemAddedToInventory;
            slot.OnItemAdd += OnTransportOrWagonItemAddedToInventory;
        }
    }

    /// <summary>
    /// Converts the whole slot content through slot.Amount; the amount argument is not used.
    /// </summary>
    private void OnTransportOrWagonItemAddedToInventory(InventorySlot slot, int amount)
    {
        ExtractObjectFromInventorySlot(slot);
    }


    //считали данные из инвентаря
    private void ExtractObjectFromInventorySlot(InventorySlot slot,bool silent = false)
    {
        // Creates one engine per unit and starts exploiting each, then withdraws the whole amount
        // in one payment so the slot empties and a later pass cannot convert it twice. Example: a
        // slot holding 3 yields three engines with consecutive new ids and one withdrawal of 3.
        if (slot.Item.Type == BaseItem.ItemType.Transport && slot.Item is TransportItem)
        {
            TransportItem transportItem = slot.Item as TransportItem;
            for (int i = 0; i < slot.Amount; ++i)
            {
                var trainEngine = CreateEngine(transportItem);
                ExploitController.StartExploiting(trainEngine, null);
            }

            Tools.Withdraw(new Pay { m_Items = new List<ItemPrice> { new ItemPrice(slot.ItemId, slot.Amount) } }, GameTransactionContextType.Unknown, transportItem.m_itemId);
            
            if (!silent && !transportItem.m_Leasehold) // Без отображения лиз транспорта. 
            {
                // With the lock active the window opens after a delay instead of immediately.
                if (this.NewTransportWindowDelayEnabled.Active)
                {
                    this.StartCoroutine(this.OpenNewTransportWindowCoroutine(transportItem, NEW_TRANSPORT_WINDOW_DELAY));
                }
                else
                {
                    this.OpenNewTransportWindow(transportItem);
                }
            }
        }
        else if (slot.Item.Type == BaseItem.ItemType.Wagon && slot.Item is WagonItem)
        {
            // Wagons are created and withdrawn the same way, but are not exploited and open no
            // window.
            for (int i = 0; i < slot.Amount; ++i)
            {
                CreateWagon(slot.Item as WagonItem);
            }

            Tools.Withdraw(new Pay { m_Items = new List<ItemPrice> { new ItemPrice(slot.ItemId, slot.Amount) } }, GameTransactionContextType.Unknown, slot.ItemId);
        }
    }

    private void OpenNewTransportWindow(TransportItem transportItem)
    {
        UINewTransportWindow.ContextData contextData = new UINewTransportWindow.ContextData();
        contextData.m_TransportItem = transportItem;
        // Opens the new-transport window with the item as its context data.
        WindowsManager.Instance.OpenWindow("UINewTransportWindow", contextData, true, true);
    }

    private System.Collections.IEnumerator OpenNewTransportWindowCoroutine(TransportItem transportItem, float delay)
    {
        // All GUI input stays locked for the whole delay and is unlocked just before the window
        // opens.
        GUIManager.Instance.LockAllInput();
        yield return new WaitForSeconds(delay);
        GUIManager.Instance.UnlockAllInput();
        this.OpenNewTransportWindow(transportItem);
    }

    #region IStorable

    /// <summary>
    /// A null dictionary is left unwritten. Running transports and their placeholders share the
    /// "transport" list, and air transports and their placeholders share "air_transport", so
    /// Restore tells them apart by their stored location id.
    /// </summary>
    public void Store(Dictionary<string,object> gameData)
    {
        if (gameData == null)
        {
            return;
        }

        var transport = new List<Dictionary<string, object>>();
        foreach (TransportLogic tr in Transport)
        {
            var trData = new Dictionary<string, object>();
            tr.Store(trData);
            transport.Add(trData);
        }

        foreach (var tr in TransportDummies)
        {
            var trData = new Dictionary<string, object>();
            tr.Store(trData);
            transport.Add(trData);
        }

        var engines = new List<Dictionary<string, object>>();
        foreach (TransportEngine engine in Engines)
        {
            var engData = new Dictionary<string, object>();
            engine.Store(engData);
            engines.Add(engData);
        }

        var wagons = new List<Dictionary<string, object>>();
        foreach (TransportWagon wagon in Wagons)
        {
            var waData = new Dictionary<string, object>();
            wagon.Store(waData);
            wagons.Add(waData);
        }

        var airTransport = new List<Dictionary<string, object>>();
        foreach (var tr in m_AirTransport)
        {
            var trData = new Dictionary<string, object>();
            tr.Store(trData);
            airTransport.Add(trData);
        }
        foreach (var tr in AirTransportDummies)
        {
            var trData = new Dictionary<string, object>();
            tr.Store(trData);
            airTransport.Add(trData);
        }

        gameData["transport"] = transport;
        gameData["engines"] = engines;
        gameData["wagons"] = wagons;
        gameData["air_transport"] = airTransport;
        // Slot counts per transport type come from the exploit controller; Restore feeds them back
        // as overridden counts.
        gameData["train_slots"] = this.ExploitController.GetSlotsCount(TransportType.Train);
        gameData["water_slots"] = this.ExploitController.GetSlotsCount(TransportType.Water);
        gameData["air_slots"] = this.ExploitController.GetSlotsCount(TransportType.Air);
        gameData[KEY_OCCUPY_ONCE_20] = this.m_OccupyFreeSlotsOnceFlag ? 1 : 0;
        gameData[KEY_REPAIR_ONCE_21] = this.m_RepairTransportOnceFlag ? 1 : 0;
    }

    /// <summary>
    /// A null dictionary becomes an empty one, so every key falls back to its default. Engines and
    /// wagons are registered before transports are restored.
    /// </summary>
    public bool Restore(Dictionary<string,object> gameData)
    {
        if(gameData == null)
        {
            gameData = new Dictionary<string,object>();
        }

        var trainSlots = gameData.GetInt("train_slots", 0);
        var waterSlots = gameData.GetInt("water_slots", 0);
        var airSlots = gameData.GetInt("air_slots", 0);
        // Overridden slot counts take effect only outside the default location, although the saved
        // counts are passed in either way.
        this.ExploitController.OverrideSlotsCountEnabled = GameManager.LocationItemId != Location.DEFAULT_ITEM_ID;
        this.ExploitController.SetOverridedSlotsCount(TransportType.Train, trainSlots);
        this.ExploitController.SetOverridedSlotsCount(TransportType.Water, waterSlots);
        this.ExploitController.SetOverridedSlotsCount(TransportType.Air, airSlots);

        var engines = gameData.GetList("engines");
        // Entries that are not dictionaries are skipped.
        foreach (var item in engines)
        {
            Dictionary<string,object> engData = item as Dictionary<string,object>;
            if(engData == null)
            {
                continue;
            }

            // Created with a placeholder id and no item; Restore fills them in, and the engine is
            // registered only if Restore succeeds.
            TransportEngine engine = new TransportEngine(int.MinValue, null);
            if(engine.Restore(engData))
            {
                RegisterEngine(engine);
            }
        }

        var wagons = gameData.GetList("wagons");
        foreach (var item in wagons)
        {
            Dictionary<string,object> waData = item as Dictionary<string,object>;
            if(waData == null)
            {
                continue;
            }

            // Same pattern as engines: a placeholder wagon is registered only when its data
            // restores.
            TransportWagon wagon = new TransportWagon(int.MinValue, null);
            if(wagon.Restore(waData))
            {
                RegisterWagon(wagon);
            }
        } 

        var transport = gameData.GetList("transport");
        foreach (var item in transport)
        {
            Dictionary<string,object> trData = item as Dictionary<string,object>;
            if(trData == null)
            {
                continue;
            }
            // A missing id and an id of 0 both count as the default location. A transport of the
            // current location becomes a live TransportLogic with a view named "Transport" plus
            // the six-digit id; others become placeholders.
            var locationItemId = trData.GetInt("location_item_id", Location.DEFAULT_ITEM_ID);
            if(locationItemId == 0)
            {
                locationItemId = Location.DEFAULT_ITEM_ID;
            }

            if (locationItemId == GameManager.LocationItemId)
            {
                TransportLogic tr = new TransportLogic();
                if(tr.Restore(trData))
                {
                    if (this.RegisterTransport(tr))
                    {
                        GameObject go = new GameObject(string.Format("Transport{0:D6}", tr.Id));
                        TransportView view = go.AddComponent<TransportView>();
                        view.Bind(tr);
                    }
                }
            }
            else
            {
                var dummy = new TransportDummy();
                var isRestored = dummy.Restore(trData);
                if (isRestored)
                {
                    // Сохраняем информацию об объектах.
                    // Объекты загружаются только если игрок попробует перейти в локацию.
                    dummy.RetainObjects();
                    this.TransportDummies.Add(dummy);
                }
            }
        }

        var airTransport = gameData.GetList("air_transport");
        foreach (var item in airTransport)
        {
            var trData = item as Dictionary<string, object>;
            if (trData == null)
            {
                continue;
            }

            var locationItemId = trData.GetInt("location_item_id", Location.DEFAULT_ITEM_ID);
            if (locationItemId == 0)
            {
                locationItemId = Location.DEFAULT_ITEM_ID;
            }

            // Air transports of the current location are restored live without a register event;
            // others become placeholders.
            if (locationItemId == GameManager.LocationItemId)
            {
                var tr = new AirTransportLogic();
                if (tr.Restore(trData))
                {
                    this.m_AirTransport.Add(tr);
                }
            }
            else
            {
                var dummy = new AirTransportDummy();
                var isRestored = dummy.Restore(trData);
                if (isRestored)
                {
                    // Сохраняем информацию об объектах.
                    // Объекты загружаются только если игрок попробует перейти в локацию.
                    dummy.RetainObjects();
                    this.AirTransportDummies.Add(dummy);
                }
            }
        }

        // Items left in the inventory are converted with windows shown, then slot handlers are
        // attached so later additions are converted at once.
        this.ExtractObjectsFromInventory(silent: false);
        this.AddInventoryHandler();
        // The flags are read last; a save without these keys leaves them false, so OnInstanceStart
        // runs both one-time actions.
        this.m_OccupyFreeSlotsOnceFlag = gameData.GetInt(KEY_OCCUPY_ONCE_20, 0) != 0;
        this.m_RepairTransportOnceFlag = gameData.GetInt(KEY_REPAIR_ONCE_21, 0) != 0;

        // Always reports success, even when some entries failed to restore.
        return true;
    }
    #endregion

    /// <summary>
    /// Проверьте, можно ли обменять двигатель на какой-либо тип.
    /// </summary>
    /// <returns><c>true</c>, если можно обменять, <c>false</c> в противном случае.</returns>
    /// <param name="fromEngine">Движок, который вы собираетесь обменять.</param>
    /// <param name="toEngineItem">Предмет для нового движка.</param>
    public bool CheckExchangeEngine(TransportEngine fromEngine, TransportItem toEngineItem, bool verbose = false)
    {
        // Allows an exchange only for a non-null, unoccupied engine in the Washed state and a
        // non-null target item; with verbose set, a failure also shows a localized message.
        bool result = fromEngine != null && fromEngine.State == TransportEngineState.Washed && false == fromEngine.Occupied && toEngineItem != null;
        if (!result && verbose)
        {
            UiUtility.ShowMessageLocalized("engine_exchange_error");
        }
        return result;
    }

    /// <summary>
    /// Меняет двигатель согласно параметрам.
    /// </summary>
    /// <param name="fromEngine">Движок, который вы собираетесь обменять.</param>
    /// <param name="toEngineItem">Предмет для нового движка.</param>
    public void ExchangeEngine(TransportEngine fromEngine, TransportItem toEngineItem, bool verbose = false)
    {
        if (CheckExchangeEngine(fromEngine, toEngineItem, verbose))
        {
            // The old engine is destroyed first; the replacement is a new engine with a freshly
            // generated id.
            DestroyEngine(fromEngine);
            CreateEngine(toEngineItem);
            if (OnEngineExchange != null)
                OnEngineExchange();
        }
    }

    private void OnLocationClosed(Location sender)
    {
        // Rechecks placeholders whenever a location closes.
        ValidateDummyTransport();
    }

    private void ValidateDummyTransport()
    {
        // Iterates backwards so RemoveAt does not skip entries. Placeholders for the current
        // location are dropped, those for the default location are kept, and others are kept only
        // while their location exists and is Working; every dropped one releases its objects,
        // matching RetainObjects in Restore.
        for (int i = this.TransportDummies.Count - 1; i >= 0; i--)
        {
            var dummy = this.TransportDummies[i];
            bool isValid;
            if (dummy.LocationItemId == GameManager.LocationItemId)
            {
                isValid = false;
            }
            else if (dummy.LocationItemId == Location.DEFAULT_ITEM_ID)
            {
                isValid = true;
            }
            else
            {
                var loc = LocationManager.Instance.FindLocation(dummy.LocationItemId);
                // Objects might be removed only in case locations has been reset, but that is OK.
                isValid = loc != null && loc.State == LocationState.Working;
            }

            if (!isValid)
            {
                dummy.ReleaseObjects();
                this.TransportDummies.RemoveAt(i);
            }
        }

        // The same rules applied to air transport placeholders.
        for (int i = this.AirTransportDummies.Count - 1; i >= 0; i--)
        {
            var dummy = this.AirTransportDummies[i];
            bool isValid;
            if (dummy.LocationItemId == GameManager.LocationItemId)
            {
                isValid = false;
            }
            else if (dummy.LocationItemId == Location.DEFAULT_ITEM_ID)
            {
                isValid = true;
            }
            else
            {
                var loc = LocationManager.Instance.FindLocation(dummy.LocationItemId);
                // Objects might be removed only in case locations has been reset, but that is OK.
                isValid = loc != null && loc.State == LocationState.Working;
            }

            if (!isValid)
            {
                dummy.ReleaseObjects();
                this.AirTransportDummies.RemoveAt(i);
            }
        }

    }

    /// <summary>
    /// Returns true only for a train engine when no other registered train engine is unbroken; any
    /// non-train engine returns false. Example: with two train engines and the other one broken,
    /// the result is true. The local flag is set when another train engine is not broken.
    /// </summary>
    public bool CheckLastNonbrokenTrainEngineConstraint(TransportEngine engine)
    {
        if (engine.ItemData.m_transportType == TransportType.Train)
        {
            bool hasOtherBrokenTrainEngine = false;
            foreach (var e in this.Engines) // Check other engines
            {
                if (e != engine && !e.Broken && e.ItemData.m_transportType == TransportType.Train)
                {
                    hasOtherBrokenTrainEngine = true;
                    break;
                }
            }

            if (!hasOtherBrokenTrainEngine)
            {
                return true;
            }
        }

        return false;
    }

    public bool CheckLastNonbrokenCoalWagonConstraint(TransportWagon wagon)
    {
        // Collects contract items for which ContainsRewardIdem(99) holds; 32 is only the initial
        // list capacity.
        var wagonItemId = wagon.ItemData.m_itemId;
        var tenderContractItems = new List<ContractItem>(32);
        foreach (var ci in PrefabData<ItemManager>.Instance.GetItems<ContractItem>(false))
        {
            if (ci.ContainsRewardIdem(99))
            {
                tenderContractItems.Add(ci);
            }
        }

        // Returns true when this wagon's item belongs to one of those contracts and no other
        // unbroken wagon's item does; otherwise false.
        bool belongsToTenderContract = tenderContractItems.Any(c => c.m_wagonIds.Contains(wagonItemId));
        if (belongsToTenderContract)
        {// the wagon from the tender contract
            bool hasOtherWorkingTenderWagon = false;
            foreach (var w in this.Wagons) // Check other wagons
            {
                if (w != wagon && !w.Broken)
                {
                    var otherWagonItemId = w.ItemData.m_itemId;
                    bool otherBelongsToTenderContract = tenderContractItems.Any(c => c.m_wagonIds.Contains(otherWagonItemId));
                    if (otherBelongsToTenderContract)
                    {
                        hasOtherWorkingTenderWagon = true;
                        break;
                    }
                }
            }

            if (!hasOtherWorkingTenderWagon)
            {
                return true;
            }
        }

        return false;
    }

    private void RepairAllTransport()
    {
        // Broken engines are first put into repair and then finished at once; the second check is
        // a separate if, so one engine can go from Broken to repaired in a single pass, and each
        // finish raises the repair handlers, which restart exploiting.
        bool ignoreRepairchanges = true;
        for (int i = m_Engines.Count - 1; i >= 0; i--)
        {
            TransportEngine engine = m_Engines[i];
            if (engine.State == TransportEngineState.Broken)
            {
                engine.StartRepairing(ignoreRepairchanges);
            }
            if (engine.State == TransportEngineState.Repairing)
            {
                engine.RapidFinishRepairing(ignoreRepairchanges);
            }
        }
        // Wagons waiting for repair are started and finished the same way within one pass.
        for (int i = m_Wagons.Count - 1; i >= 0; i--)
        {
            TransportWagon wagon = m_Wagons[i];
            if (wagon.RepairState == RepairState.WaitingForRepair)
            {
                wagon.StartRepairing(ignoreRepairchanges);
            }
            if (wagon.RepairState == RepairState.Repairing)
            {
                wagon.RapidFinishRepairing(ignoreRepairchanges);
            }
        }
    }
}
