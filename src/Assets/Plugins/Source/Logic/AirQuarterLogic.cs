using System;

/// <summary>
/// Аэропорт города: даёт места для воздушного транспорта.
/// </summary>
public class AirQuarterLogic : BaseQuarterLogic, ITransportSlotProvider
{
    public event Action ProvidedSlotsCountChange;

    public AirQuarterLogic(CityScreenLogic cityScreenLogic, QuarterProfile profile)
        : base(cityScreenLogic, profile)
    {
        cityScreenLogic.OnBecomeAvailable += OnSlotsChanged;
    }

    private void OnSlotsChanged()
    {
        if (ProvidedSlotsCountChange != null)
        {
            ProvidedSlotsCountChange();
        }
    }

    public override void FinishBuilding(bool rapid)
    {
        base.FinishBuilding(rapid);
        OnSlotsChanged();
    }

    public override void FinishUpgrading(bool rapid)
    {
        base.FinishUpgrading(rapid);
        OnSlotsChanged();
    }

    public int GetProvidedSlotsCount(TransportType transportType)
    {
        if (transportType == TransportType.Air && (State == QuarterState.Working || State == QuarterState.Upgrading) &&
            CityScreenLogic.CityLogic != null && CityScreenLogic.CityLogic.IsAvailable)
        {
            return m_item.m_TransportSlotAmount;
        }
        return 0;
    }
}
