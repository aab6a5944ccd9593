using System.Collections.Generic;

/// Sends the reputation the player earned per city in the weekly event.
public class SaveReputationEventCommand : ServerCommand
{
	private readonly int m_PlayerLevel;
	private readonly Dictionary<int, long> m_CityReputation;

	public SaveReputationEventCommand(int playerLevel, Dictionary<int, long> cityReputation)
	{
		m_PlayerLevel = playerLevel;
		m_CityReputation = new Dictionary<int, long>(cityReputation);
	}

	public bool Succeeded { get; private set; }

	public override string CommandName
	{
		get { return "reputation_event.save"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		var cities = new Dictionary<string, object>();
		foreach (var pair in m_CityReputation)
			cities[pair.Key.ToString()] = pair.Value;
		request["player_level"] = m_PlayerLevel;
		request["cities"] = cities;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		Succeeded = IsStatusOk(commandResponse);
	}
}
