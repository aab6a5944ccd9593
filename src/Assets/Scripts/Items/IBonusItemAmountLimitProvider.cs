using System;

/// <summary>
/// Raises the inventory amount limits of items (warehouse quarters).
/// </summary>
public interface IBonusItemAmountLimitProvider
{
    event Action<IBonusItemAmountLimitProvider> OnBonusUpdate;
    IBonusItem[] GetBonusList();
    int GetBonusAmount(int itemId);
}
