using System;

/// Квартал, дающий слоты эксплуатации транспорта (депо, порт, аэропорт)
public interface ITransportSlotProvider
{
    event Action ProvidedSlotsCountChange;

    int GetProvidedSlotsCount(TransportType transportType);
}
