using Drameren;

/// Base of the phases that make sure the player can pay a price the tutorial needs: the missing part is given to him.
public abstract class PhaseEnsurePrice : TutorialPhase
{
    protected override void OnStarted()
    {
        Pay? price = GetPrice();
        if (price.HasValue)
        {
            MapObjectStorage storage = GetStorage();
            Pay lack = storage != null ? Tools.GetWithdrawLack(price.Value, storage) : Tools.GetWithdrawLack(price.Value);
            if (!lack.IsEmpty())
            {
                Tools.Deposit(lack, GameTransactionContextType.Unknown, 0, true);
            }
        }
        Complete(price.HasValue);
    }

    /// The price to ensure; null when its object is not found.
    protected abstract Pay? GetPrice();

    /// A storage that pays a part of the price (a mine's).
    protected virtual MapObjectStorage GetStorage()
    {
        return null;
    }
}
