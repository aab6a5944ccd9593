using System.Collections.Generic;

/// Has the server check a store purchase; the server credits a valid one as a pending reward.
public class ValidateTransactionCommand : ServerCommand
{
	public ValidateTransactionCommand(BillingTransaction transaction)
	{
		Transaction = transaction;
		Result = TransactionValidationResult.Unknown;
	}

	public BillingTransaction Transaction { get; private set; }

	public TransactionValidationResult Result { get; private set; }

	public override string CommandName
	{
		get { return "bank.validate_transaction"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["transaction_id"] = Transaction.Id;
		request["product_id"] = Transaction.ProductId;
		request["quantity"] = Transaction.ProductQuantity;
		request["receipt"] = Transaction.Receipt;
		request["purchase_data"] = Transaction.PurchaseData;
		request["signature"] = Transaction.PurchaseDataSignature;
		request["amazon_user_id"] = Transaction.AmazonUserId;
		request["sandbox"] = Transaction.Sandbox ? 1 : 0;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		Result = IsStatusOk(commandResponse) ? TransactionValidationResult.Valid : TransactionValidationResult.Invalid;
	}
}
