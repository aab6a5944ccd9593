using System.Collections.Generic;

/// Accepts a friend's Facebook request (help or gift) on the server.
public class AcceptIncomeRequestCommand : ServerCommand
{
	private readonly string m_RequestId;

	public AcceptIncomeRequestCommand(string facebookRequestId)
	{
		m_RequestId = facebookRequestId;
	}

	public bool Succeeded { get; private set; }

	public override string CommandName
	{
		get { return "fb_user_request.accept"; }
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
