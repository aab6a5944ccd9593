/*
 * Carries the full required payment and the shortfall, which GameErrorHandler reads to choose
 * between the bank and the shop.
 */
using Drameren;

public class InsufficientFundsError : GameError
{
	public Pay RequiredPay {get; private set;}
	public Pay LackPay {get; private set;}

	public InsufficientFundsError(Pay requiredPay, Pay lackPay) 
		: base(GameErrorCode.InsufficientFunds)
	{
		RequiredPay = requiredPay;
		LackPay = lackPay;
	}
}
