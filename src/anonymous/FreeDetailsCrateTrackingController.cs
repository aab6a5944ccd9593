using System;
using System.Linq;

/// <summary>
/// Tracks the free, purchase-limited crates of the shop's details section and tells when one becomes available or not.
/// </summary>
public class FreeDetailsCrateTrackingController
{
    public event Action AvailabilityChanged;

    public FreeDetailsCrateTrackingController()
    {
        LimitedPurchasesManager manager = LimitedPurchasesManager.Instance;
        if (manager != null)
        {
            manager.CooldownStarted += OnCooldownChanged;
            manager.CooldownFinished += OnCooldownChanged;
        }
    }

    public CrateItem FirstLimitedDetailsCrateAvailableForPurchase
    {
        get
        {
            LimitedPurchasesManager manager = LimitedPurchasesManager.Instance;
            return manager == null ? null : PrefabData<ItemManager>.Instance.GetItems<CrateItem>(true).FirstOrDefault(c =>
                c.m_ShopSection == ShopSection.Details && manager.IsPurchasingLimited(c) && !c.IsPurchasable() &&
                !c.m_ShopHide && c.IsAvailable() && c.CheckUnlockLocation(null) && manager.GetCurrentPurchasingCooldownInSeconds(c) <= 0f);
        }
    }

    public bool AnyLimitedDetailsCrateAvailableForPurchase
    {
        get { return FirstLimitedDetailsCrateAvailableForPurchase != null; }
    }

    private void OnCooldownChanged(int itemId)
    {
        if (AvailabilityChanged != null)
        {
            AvailabilityChanged();
        }
    }
}
