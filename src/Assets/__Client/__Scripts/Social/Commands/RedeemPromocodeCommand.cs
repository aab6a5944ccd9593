using System.Collections.Generic;
using Drameren;

/// Redeems a promo code; the server answers the reward in the shape of a pending reward.
public class RedeemPromocodeCommand : ServerCommand
{
	private readonly string m_Promocode;

	public RedeemPromocodeCommand(string promocode)
	{
		m_Promocode = promocode;
		Reward = new Pay();
	}

	public Pay Reward { get; private set; }

	public override string CommandName
	{
		get { return "promocode.redeem"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["promocode"] = m_Promocode;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		var rawReward = commandResponse.GetData("reward", null);
		if (IsStatusOk(commandResponse) && rawReward != null)
		{
			var reward = ServerPendingRewardParser.Parse(rawReward);
			if (reward != null)
				Reward = reward.Pay;
		}
	}
}
