using System.Collections.Generic;

/// Takes the friends who accepted mine-help requests as the mine's administrators.
public class ApplyManagerCommand : ServerCommand
{
	private readonly List<string> m_RequestIds;

	public ApplyManagerCommand(List<string> requestIds)
	{
		m_RequestIds = requestIds;
	}

	public bool Succeeded { get; private set; }

	public override string CommandName
	{
		get { return "fb_user_request.apply_manager"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["request_ids"] = m_RequestIds;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		Succeeded = IsStatusOk(commandResponse);
	}
}
