using System.Collections.Generic;

/// Drops accepted mine-help requests that are no longer valid.
public class RemoveManagerRequestsCommand : ServerCommand
{
	private readonly List<string> m_RequestIds;

	public RemoveManagerRequestsCommand(List<string> requestIds)
	{
		m_RequestIds = requestIds;
	}

	public override string CommandName
	{
		get { return "fb_user_request.remove_manager"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["request_ids"] = m_RequestIds;
	}
}
