using System.Collections.Generic;
using Drameren;

/// <summary>
/// Исследование: стоит цену ResearchItem, идёт m_deliveryTime секунд; исследованное открывает предметы,
/// у которых оно указано в m_LockParametersEx.m_Researches.
/// </summary>
public class Research
{
    public Research(ResearchItem item)
    {
        Item = item;
        State = ResearchState.NotResearched;
    }

    public ResearchItem Item { get; private set; }

    public ResearchState State { get; set; }

    public float RemainingTime { get; set; }

    public Pay GetStartResearchingPay()
    {
        return Item.GetPrice();
    }

    public float GetResearchingDuration()
    {
        return Item.m_deliveryTime;
    }

    public Pay GetInstantFinishResearchingPay()
    {
        float remaining = State == ResearchState.Researching ? RemainingTime : GetResearchingDuration();
        return Tools.EvaluateRapidPrice(Item.GetFastDeliveryPrice(), remaining, GetResearchingDuration(), Item.m_AccelerateAlwaysByMoney);
    }

    public void Store(Dictionary<string, object> data)
    {
        data["id"] = Item.m_itemId;
        data["state"] = (int)State;
        if (RemainingTime > 0)
            data["remaining_time"] = RemainingTime;
    }

    public override string ToString()
    {
        return string.Format("[Research: ItemId={0} State={1}]", Item.m_itemId, State);
    }
}
