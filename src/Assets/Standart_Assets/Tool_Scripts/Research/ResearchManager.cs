using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

/// <summary>
/// Исследования: запуск за цену, ход времени, мгновенное завершение за ускорение.
/// </summary>
public class ResearchManager : BaseManager, IStorable, ITickable
{
    private readonly List<Research> m_Researches = new List<Research>();

    public event Action<Research> ResearchingStart;
    public event Action<Research> ResearchingFinish;

    public static ResearchManager Instance
    {
        get { return GameManager.Instance != null ? GameManager.Instance.GetManager<ResearchManager>() : null; }
    }

    public IEnumerable<Research> Researches { get { return m_Researches; } }

    public override void Init()
    {
        base.Init();
        EnsureResearches();
    }

    private void EnsureResearches()
    {
        if (m_Researches.Count == 0)
            m_Researches.AddRange(PrefabData<ItemManager>.Instance.GetItems<ResearchItem>(false).Select(item => new Research(item)));
    }

    public Research FindResearch(int researchItemId)
    {
        EnsureResearches();
        return m_Researches.FirstOrDefault(r => r.Item.m_itemId == researchItemId);
    }

    public bool CheckStartResearching(Research research, OptionalOut<GameError> error = null)
    {
        if (research == null || research.State != ResearchState.NotResearched)
            return TransportUtility.Fail(error, research == null ? GameErrorCode.InvalidObject : GameErrorCode.InvalidState, research);
        return research.Item.CheckUnlock(error) && Tools.CheckPayWithdraw(research.GetStartResearchingPay(), error);
    }

    public bool StartResearching(Research research, OptionalOut<GameError> error = null)
    {
        if (!CheckStartResearching(research, error))
            return false;
        Pay pay = research.GetStartResearchingPay();
        int moneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(pay, GameTransactionContextType.Unknown, research.Item.m_itemId);
        StatisticsManager.Instance.ReportStartResearch(research.Item, pay, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBefore));
        research.State = ResearchState.Researching;
        research.RemainingTime = research.GetResearchingDuration();
        if (ResearchingStart != null)
            ResearchingStart(research);
        if (research.RemainingTime <= 0)
            FinishResearching(research);
        return true;
    }

    public bool InstantFinishResearching(Research research, OptionalOut<GameError> error = null)
    {
        if (research == null || research.State != ResearchState.Researching)
            return TransportUtility.Fail(error, research == null ? GameErrorCode.InvalidObject : GameErrorCode.InvalidState, research);
        Pay pay = research.GetInstantFinishResearchingPay();
        if (!Tools.CheckPayWithdraw(pay, error))
            return false;
        int moneyBefore = PlayerProfileManager.Instance.PurchasedMoneyReal;
        Tools.Withdraw(pay, GameTransactionContextType.Unknown, research.Item.m_itemId);
        StatisticsManager.Instance.ReportInstantFinishResearch(research.Item, pay, Mathf.Abs(PlayerProfileManager.Instance.PurchasedMoneyReal - moneyBefore));
        FinishResearching(research);
        return true;
    }

    private void FinishResearching(Research research)
    {
        research.State = ResearchState.Researched;
        research.RemainingTime = 0;
        if (ResearchingFinish != null)
            ResearchingFinish(research);
        if (WindowsManager.Instance != null)
            WindowsManager.Instance.EnqueueWindow("UINewResearchWindow", new UINewResearchWindow.ContextData { m_Research = research });
    }

    public void Tick(float deltaTime)
    {
        foreach (var research in m_Researches.Where(r => r.State == ResearchState.Researching).ToList())
        {
            research.RemainingTime -= deltaTime;
            if (research.RemainingTime <= 0)
                FinishResearching(research);
        }
    }

    public void Store(Dictionary<string, object> gameData)
    {
        gameData["researches"] = m_Researches.Where(r => r.State != ResearchState.NotResearched).Select(r =>
        {
            var data = new Dictionary<string, object>();
            r.Store(data);
            return (object)data;
        }).ToList();
    }

    public bool Restore(Dictionary<string, object> gameData)
    {
        EnsureResearches();
        foreach (var data in (gameData ?? new Dictionary<string, object>()).GetList("researches").OfType<Dictionary<string, object>>())
        {
            var research = FindResearch(data.GetInt("id", 0));
            int state = data.GetInt("state", (int)ResearchState.NotResearched);
            if (research == null || !Enum.IsDefined(typeof(ResearchState), state))
                continue;
            research.State = (ResearchState)state;
            research.RemainingTime = data.GetFloat("remaining_time", 0f);
        }
        return true;
    }
}
