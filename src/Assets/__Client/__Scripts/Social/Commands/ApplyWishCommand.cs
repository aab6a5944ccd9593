using System.Collections.Generic;

/// Applies a friend's accepted ask request (the friend sent the wished item).
public class ApplyWishCommand : ServerCommand
{
	private readonly string m_RequestId;

	public ApplyWishCommand(string requestId)
	{
		m_RequestId = requestId;
	}

	public bool Succeeded { get; private set; }

	public override string CommandName
	{
		get { return "fb_user_request.apply_wish"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["request_id"] = m_RequestId;
	}

	protected override void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
		Succeeded = IsStatusOk(commandResponse);
	}
}
