using System.Collections.Generic;

/// Tells the server that the player took an offer.
public class ApplyOfferCommand : ServerCommand
{
	private readonly int m_OfferId;

	public ApplyOfferCommand(int offerId)
	{
		m_OfferId = offerId;
	}

	public override string CommandName
	{
		get { return "offer.apply"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["offer_id"] = m_OfferId;
	}
}
