using System;
using System.Collections.Generic;
using UnityEngine;

/// A command to the game's server: ServerCommandTransport sends its request and hands it the answer.
public abstract class ServerCommand
{
	public event Action<ServerCommand> Completed;

	public ServerCommandState State { get; private set; }

	/// The sender's own object, kept for its Completed handler.
	public object Data { get; set; }

	public abstract string CommandName { get; }

	/// Puts the command's parameters into the request.
	protected virtual void FillRequest(Dictionary<string, object> request)
	{
	}

	protected virtual void OnRequestSucceeded(Dictionary<string, object> commandResponse)
	{
	}

	protected virtual void OnRequestFailed()
	{
	}

	protected static bool IsStatusOk(Dictionary<string, object> commandResponse)
	{
		return commandResponse.GetInt("status", 0) == 100;
	}

	public Dictionary<string, object> CreateRequest()
	{
		var request = new Dictionary<string, object>();
		FillRequest(request);
		State = ServerCommandState.WaitingForResponse;
		return request;
	}

	/// Hands the server's answer (null when the request failed) to the command and tells the listeners.
	public void Complete(Dictionary<string, object> commandResponse)
	{
		try
		{
			if (commandResponse != null)
				OnRequestSucceeded(commandResponse);
			else
				OnRequestFailed();
		}
		catch (Exception exc)
		{
			Debug.LogException(exc);
		}

		State = ServerCommandState.Completed;
		if (Completed != null)
			Completed(this);
	}
}
