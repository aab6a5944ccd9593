using System;
using System.Collections.Generic;

/// What the profile window shows of a player, the local one or another.
public interface IPlayerProfilePublic
{
	event Action OnUpdateSuccess;

	event Action OnUpdateFail;

	bool ProfileIsReady { get; }

	string PlayerName { get; }

	int PlayerLevel { get; }

	string SocialNetworkUserId { get; }

	SocialNetworkType SocialNetworkType { get; }

	bool ShowFacebookConnectButton { get; }

	IEnumerable<IResourceProductivity> GetResourceProductivities();

	IEnumerable<PlayerProfileTransportInfo> GetTransport();

	IEnumerable<PlayerProfileCityInfo> GetCities();
}
