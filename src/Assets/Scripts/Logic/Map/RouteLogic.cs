using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

/// <summary>
/// Логика маршрута: соединяет два узла (рудник/квартал на карте и город), строится, улучшается, занимается контрактом.
/// </summary>
public abstract class RouteLogic : MonoBehaviour, IRapidObject, IStorable
{
    private const float BRIDGE_DISTANCE = GameGrid.TILE_HALF_WIDTH;

    public event Action<RouteLogic, RouteState> StateChanged;
    public event Action<RouteLogic> OccupiedChanged;
    public event Action OnCloseRapidWindow;
    public event Action<float> OnUpdateTime;

    private RouteState m_State = RouteState.WaitingForBuilding;
    private IRouteNode m_HeadNode;
    private IRouteNode m_TailNode;
    private Dictionary<IRouteNode, object> m_NodeLinks = new Dictionary<IRouteNode, object>();
    private List<Vector3> m_Points;
    private float[] m_Distances;

    public RouteProfile RouteProfile { get; private set; }

    public RouteProfile Profile
    {
        get { return RouteProfile; }
    }

    public int Id
    {
        get { return RouteProfile != null ? RouteProfile.m_Id : 0; }
    }

    public int ID
    {
        get { return Id; }
    }

    public abstract TransportType TransportType { get; }

    public int Level { get; private set; }

    public float RemainingTime { get; private set; }

    public bool PathLocked { get; set; }

    public RouteState State
    {
        get { return m_State; }
        private set
        {
            if (m_State != value)
            {
                m_State = value;
                if (StateChanged != null)
                {
                    StateChanged(this, m_State);
                }
            }
        }
    }

    // узел-получатель (город или квартал на карте)
    public IRouteNode HeadNode
    {
        get { return m_HeadNode ?? (m_HeadNode = Attach(RouteProfile.m_HeadNodeId)); }
    }

    // узел-источник (рудник)
    public IRouteNode TailNode
    {
        get { return m_TailNode ?? (m_TailNode = Attach(RouteProfile.m_TailNodeId)); }
    }

    public Contract ActiveContract
    {
        get { return ContractManager.Instance != null ? ContractManager.Instance.GetContract(Id) : null; }
    }

    // на дороге стоит транспорт (его id - id дороги)
    public bool Occupied
    {
        get { return TransportManager.Instance != null && TransportManager.Instance.GetTransport(Id) != null; }
    }

    public float Length
    {
        get
        {
            BuildPath();
            return m_Distances[m_Distances.Length - 1];
        }
    }

    public virtual void Initialize(RouteProfile profile)
    {
        RouteProfile = profile;
        m_Points = null;
        State = InitialState;
        if (!Application.isPlaying)
        {
            return;
        }
        m_HeadNode = Attach(profile.m_HeadNodeId);
        m_TailNode = Attach(profile.m_TailNodeId);
        RouteManager.Instance.RegisterRoute(this);
        TransportManager.Instance.OnTransportRegister += OnTransportChanged;
        TransportManager.Instance.OnTransportUnRegister += OnTransportChanged;
    }

    // дорога предстроенного рудника к его городу (первая из его дорог) уже построена
    protected virtual RouteState InitialState
    {
        get
        {
            MineLogic mine = TailNode as MineLogic;
            return mine != null && mine.IsBuilt && mine.Routes[0] == this && MineManager.Instance.GetMineGroup(mine.GroupId).PrebuildFlag ? RouteState.Working : RouteState.WaitingForBuilding;
        }
    }

    // узлы, зарегистрированные позже маршрута (кварталы на карте), привязываются при первом обращении
    public void ResolveNodes()
    {
        if (HeadNode == null || TailNode == null)
        {
            Debug.LogWarning("Route " + Id + " has no node " + (HeadNode == null ? RouteProfile.m_HeadNodeId : RouteProfile.m_TailNodeId));
        }
    }

    private IRouteNode Attach(int nodeId)
    {
        IRouteNode node = RouteManager.Instance != null ? RouteManager.Instance.GetRouteNode(nodeId) : null;
        if (node != null && node.Routes != null && !node.Routes.Contains(this))
        {
            node.Routes.Add(this);
        }
        return node;
    }

    private void OnTransportChanged(TransportLogic transport)
    {
        if (transport.Id == Id && OccupiedChanged != null)
        {
            OccupiedChanged(this);
        }
    }

    #region Levels and prices

    protected virtual RouteSegmentParameters GetLevelParameters(int level)
    {
        return GameManager.Instance.m_globalParameters.GetTrainSegmentParameters(level);
    }

    public virtual int GetMaxLevel()
    {
        int max = 0;
        RouteSegmentParameters next;
        while ((next = GetLevelParameters(max + 1)) != null && next.m_Level == max + 1)
        {
            max++;
        }
        return max;
    }

    public bool HasUpgrade
    {
        get { return Level < GetMaxLevel(); }
    }

    public Pay GetStartBuildingPrice()
    {
        RouteSegmentParameters parameters = GetLevelParameters(0);
        return parameters != null ? parameters.GetPrice() : Pay.Empty;
    }

    public float GetBuildingDuration()
    {
        RouteSegmentParameters parameters = GetLevelParameters(0);
        return parameters != null ? parameters.m_BuildingDuration : 0f;
    }

    public Pay GetStartUpgradingPrice()
    {
        RouteSegmentParameters parameters = GetLevelParameters(Level + 1);
        return parameters != null ? parameters.GetPrice() : Pay.Empty;
    }

    public float GetUpgradingDuration()
    {
        RouteSegmentParameters parameters = GetLevelParameters(Level + 1);
        return parameters != null ? parameters.m_BuildingDuration : 0f;
    }

    #endregion

    #region Building and upgrading

    public CheckResult CheckStartBuilding()
    {
        if (State != RouteState.WaitingForBuilding)
        {
            return new CheckResult() { m_Success = false, m_Message = LocMan.GetStr("invalid_state") };
        }
        foreach (IRouteNode node in new[] { HeadNode, TailNode })
        {
            if (node == null)
            {
                return new CheckResult() { m_Success = false, m_Message = LocMan.GetStr("default_error") };
            }
            CheckResult result = node.CanLinkRoute(this);
            if (!result)
            {
                return result;
            }
        }
        return new CheckResult() { m_Success = true };
    }

    public void StartBuilding()
    {
        if (!CheckStartBuilding())
        {
            return;
        }
        Pay price = GetStartBuildingPrice();
        if (!Tools.CanWithdraw(price))
        {
            return;
        }
        int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(price, GameTransactionContextType.transport, Id);
        StatisticsManager.Instance.ReportRouteBuildStart(Id, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore));
        RemainingTime = GetBuildingDuration();
        State = RouteState.Building;
        CheckComplete();
    }

    public bool CheckStartUpgrading(Action continueAction)
    {
        if (State != RouteState.Working || !HasUpgrade)
        {
            UiUtility.ShowServiceMessageLocalized("invalid_state");
            return false;
        }
        return Tools.CheckWithdraw(GetStartUpgradingPrice(), "shop_purpose_upgrade_road", null, continueAction);
    }

    public void StartUpgrading()
    {
        Pay price = GetStartUpgradingPrice();
        if (State != RouteState.Working || !HasUpgrade || !Tools.CanWithdraw(price))
        {
            return;
        }
        int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(price, GameTransactionContextType.transport, Id);
        StatisticsManager.Instance.ReportRouteStartUpgrading(Id, Level + 1, price, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore));
        RemainingTime = GetUpgradingDuration();
        State = RouteState.Upgrading;
        CheckComplete();
    }

    // понижает уровень дороги; дорога нулевого уровня разрушается
    public void Downgrade()
    {
        if (State != RouteState.Working)
        {
            return;
        }
        if (Level > 0)
        {
            Level--;
            if (StateChanged != null)
            {
                StateChanged(this, State);
            }
        }
        else
        {
            UnlinkNodes();
            State = RouteState.Decaying;
        }
    }

    public void FinishDecaying()
    {
        if (State == RouteState.Decaying)
        {
            Level = 0;
            RemainingTime = 0f;
            State = RouteState.WaitingForBuilding;
        }
    }

    public void Tick(float deltaTime)
    {
        if ((State == RouteState.Building || State == RouteState.Upgrading) && LogicTimeManager.Instance.RouteTimerEnabled)
        {
            RemainingTime = Mathf.Max(0f, RemainingTime - deltaTime);
            if (OnUpdateTime != null)
            {
                OnUpdateTime(RemainingTime);
            }
            CheckComplete();
        }
    }

    private void CheckComplete()
    {
        if (RemainingTime > 0f)
        {
            return;
        }
        if (State == RouteState.Building)
        {
            LinkNodes();
            State = RouteState.Working;
        }
        else if (State == RouteState.Upgrading)
        {
            Level++;
            State = RouteState.Working;
        }
        else
        {
            return;
        }
        if (OnCloseRapidWindow != null)
        {
            OnCloseRapidWindow();
        }
    }

    private void LinkNodes()
    {
        foreach (IRouteNode node in new[] { HeadNode, TailNode })
        {
            if (node != null)
            {
                m_NodeLinks[node] = node.LinkRoute(this);
            }
        }
    }

    private void UnlinkNodes()
    {
        foreach (BaseQuarterLogic quarter in m_NodeLinks.Values.OfType<BaseQuarterLogic>())
        {
            quarter.LinkedRoutes.Remove(this);
        }
        m_NodeLinks.Clear();
    }

    // восстановление связи узла с объектом, который принял маршрут (квартал города)
    public void RestoreNodeLink(IRouteNode node, object link)
    {
        if (node != null)
        {
            m_NodeLinks[node] = link;
        }
    }

    #endregion

    #region Geometry

    private void BuildPath()
    {
        if (m_Points != null)
        {
            return;
        }
        m_Points = new List<Vector3>();
        if (RouteProfile != null && RouteProfile.m_ControlPoints != null)
        {
            foreach (var point in RouteProfile.m_ControlPoints)
            {
                m_Points.Add(point);
            }
        }
        if (m_Points.Count < 2)
        {
            m_Points.Clear();
            m_Points.Add(NodePosition(TailNode));
            m_Points.Add(NodePosition(HeadNode));
        }
        m_Distances = new float[m_Points.Count];
        for (int i = 1; i < m_Points.Count; i++)
        {
            m_Distances[i] = m_Distances[i - 1] + Vector3.Distance(m_Points[i - 1], m_Points[i]);
        }
    }

    private Vector3 NodePosition(IRouteNode node)
    {
        MonoBehaviour behaviour = node as MonoBehaviour;
        if (behaviour != null)
        {
            return behaviour.transform.position;
        }
        return node != null ? GameGrid.GetTileCenterCoord(GameGrid.TileIdToCoords(node.TileId)) : transform.position;
    }

    public IList<Vector3> Points
    {
        get
        {
            BuildPath();
            return m_Points;
        }
    }

    // точка маршрута на доле пути t (0..1) от узла-источника или, при reverse, от узла-получателя
    public RoutePoint GetPoint(float t, bool reverse = false)
    {
        BuildPath();
        t = Mathf.Clamp01(t);
        float length = m_Distances[m_Distances.Length - 1];
        float distance = (reverse ? 1f - t : t) * length;
        int index = 1;
        while (index < m_Points.Count - 1 && m_Distances[index] < distance)
        {
            index++;
        }
        Vector3 from = m_Points[index - 1], to = m_Points[index];
        float segment = m_Distances[index] - m_Distances[index - 1];
        float k = segment > 0f ? (distance - m_Distances[index - 1]) / segment : 0f;
        Vector3 direction = reverse ? from - to : to - from;
        return new RoutePoint
        {
            m_Position = Vector3.Lerp(from, to, k),
            m_Angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg,
            m_Alpha = Mathf.Sin(t * Mathf.PI)
        };
    }

    public Vector3 GetShieldPoint(float t, bool reverse)
    {
        return GetPoint(t, reverse).m_Position;
    }

    // мосты и тоннели, лежащие на пути маршрута
    public IEnumerable<Bridge> FindBridges()
    {
        BuildPath();
        List<Bridge> result = new List<Bridge>();
        foreach (Bridge bridge in GameManager.Instance.m_BridgeContainer.Bridges)
        {
            Vector3 p = bridge.transform.position;
            for (int i = 1; i < m_Points.Count; i++)
            {
                if (DistanceToSegment(new Vector2(p.x, p.y), m_Points[i - 1], m_Points[i]) <= BRIDGE_DISTANCE)
                {
                    result.Add(bridge);
                    break;
                }
            }
        }
        return result;
    }

    private static float DistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        float k = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / ab.sqrMagnitude) : 0f;
        return Vector2.Distance(p, a + ab * k);
    }

    #endregion

    #region IRapidObject

    private RouteSegmentParameters RapidParameters
    {
        get { return GetLevelParameters(State == RouteState.Upgrading ? Level + 1 : 0); }
    }

    public float Timer
    {
        get { return RemainingTime; }
    }

    public Pay RapidPrice
    {
        get
        {
            RouteSegmentParameters parameters = RapidParameters;
            if ((State != RouteState.Building && State != RouteState.Upgrading) || parameters == null)
            {
                return Pay.Empty;
            }
            return Tools.EvaluateRapidPrice(parameters.GetRapidPrice(), RemainingTime, parameters.m_BuildingDuration, false);
        }
    }

    public bool Rapid()
    {
        if (State != RouteState.Building && State != RouteState.Upgrading)
        {
            return false;
        }
        Pay price = RapidPrice;
        if (!Tools.CheckWithdraw(price, "shop_purpose_rapid_build", null, () => Rapid()))
        {
            return false;
        }
        int purchasedBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(price, GameTransactionContextType.transport, Id);
        int purchased = Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - purchasedBefore);
        if (State == RouteState.Building)
        {
            StatisticsManager.Instance.ReportRouteBuildAccelerate(Id, price, purchased);
        }
        else
        {
            StatisticsManager.Instance.ReportRouteRapidFinishUpgrading(Id, Level + 1, price, purchased);
        }
        RemainingTime = 0f;
        CheckComplete();
        return true;
    }

    public string TitleLabel
    {
        get { return LocMan.GetStr("fast_building_window_caption"); }
    }

    public string TimerLabel
    {
        get { return LocMan.GetStr("fast_complete_route_building_time_label"); }
    }

    public string PriceLabel
    {
        get { return LocMan.GetStr("fast_building_price_label"); }
    }

    #endregion

    #region IStorable

    public void Store(Dictionary<string, object> gameData)
    {
        gameData["id"] = Id;
        gameData["state"] = (int)State;
        gameData["level"] = Level;
        gameData["remaining_time"] = RemainingTime;
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        if (gameData == null || !gameData.ContainsKey("state"))
        {
            return true;
        }
        Level = gameData.GetInt("level", 0);
        RemainingTime = gameData.GetFloat("remaining_time", 0f);
        State = (RouteState)gameData.GetInt("state", (int)InitialState);
        return true;
    }

    #endregion
}
