/// <summary>Pay.Deposit/Withdraw/CanWithdraw/CheckWithdraw as the location and quarter code calls them: the Tools methods of the pay.</summary>
public static class PayExtensions
{
	public static void Deposit(this Drameren.Pay pay, GameTransactionContextType contextType, int contextItemId, bool unlimited, int targetLocationId)
	{
		Drameren.Tools.Deposit(pay, contextType, contextItemId, unlimited, targetLocationId);
	}

	public static bool Withdraw(this Drameren.Pay pay, GameTransactionContextType contextType, int contextItemId)
	{
		return Drameren.Tools.Withdraw(pay, contextType, contextItemId);
	}

	public static bool CanWithdraw(this Drameren.Pay pay)
	{
		return Drameren.Tools.CanWithdraw(pay);
	}

	public static bool CheckWithdraw(this Drameren.Pay pay, string shopPurposeNameKey = null, string shopPurposeDetailNameKey = null, System.Action continueAction = null)
	{
		return Drameren.Tools.CheckWithdraw(pay, shopPurposeNameKey, shopPurposeDetailNameKey, continueAction);
	}
}
