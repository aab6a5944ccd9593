using System;
using System.Collections.Generic;
using UnityEngine;

/// Gets the offers the server has for the player.
public class UpdateOffersCommand : ServerCommand
{
	public bool Succeeded { get; private set; }

	public List<NewOffer> NewOffers { get; private set; }

	public override string CommandName
	{
		get { return "offer.get_list"; }
	}

	protected override void OnRequestFailed()
	{
		Succeeded = false;
		NewOffers = new List<NewOffer>();
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		OnRequestFailed();
		if (!IsStatusOk(commandResponse))
			return;

		foreach (var rawOffer in commandResponse.GetList("data"))
		{
			try
			{
				NewOffers.Add(NewOffer.Parse((Dictionary<string, object>) rawOffer));
			}
			catch (Exception exc)
			{
				Debug.LogException(exc);
			}
		}
		Succeeded = true;
	}
}
