using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// Sends the queued server commands one by one to the game's server and hands each its JSON answer.
/// POST ServerPath/server/command.php, fields: command, user_id, data (the command's JSON); the answer is a JSON object
/// ("status": 100 when done) that may carry "server_time" and "server_flags". No answer: the command's OnRequestFailed.
public class ServerCommandTransport : BaseManager
{
	private const string COMMAND_PATH = "/server/command.php";

	private readonly Queue<ServerCommand> m_Queue = new Queue<ServerCommand>();
	private bool m_Sending;

	public static ServerCommandTransport Instance
	{
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<ServerCommandTransport>() : null; }
	}

	public void EnqueueCommand(ServerCommand command)
	{
		m_Queue.Enqueue(command);
		if (!m_Sending)
		{
			m_Sending = true;
			StartCoroutine(SendCommands());
		}
	}

	private IEnumerator SendCommands()
	{
		while (m_Queue.Count > 0)
		{
			ServerCommand command = m_Queue.Dequeue();
			WWW www = null;
			try
			{
				var profile = PlayerProfileManager.Instance;
				var form = new WWWForm();
				form.AddField("command", command.CommandName);
				form.AddField("user_id", profile != null ? profile.UserId : string.Empty);
				form.AddField("data", MiniJSON.Json.Serialize(command.CreateRequest()));
				www = new WWW(GameConfig.GetActiveConfig().ServerPath + COMMAND_PATH, form);
			}
			catch (Exception exc)
			{
				Debug.LogException(exc);
			}

			if (www != null)
				yield return www;

			Dictionary<string, object> response = null;
			if (www != null && string.IsNullOrEmpty(www.error))
				response = MiniJSON.Json.Deserialize(www.text) as Dictionary<string, object>;

			if (response == null)
				Debug.LogWarning(string.Format("ServerCommandTransport: command {0} failed: {1}", command.CommandName, www != null ? www.error ?? "invalid answer" : "not sent"));
			else
				ApplyServerState(response);

			try
			{
				command.Complete(response);
			}
			catch (Exception exc)
			{
				Debug.LogException(exc);
			}
		}
		m_Sending = false;
	}

	/// Every answer may carry the server's time and flags.
	private void ApplyServerState(Dictionary<string, object> response)
	{
		long serverTime = response.GetLong("server_time", 0);
		if (serverTime > 0 && LogicTimeManager.Instance != null)
			LogicTimeManager.Instance.SetServerTime(serverTime);

		var flags = response.GetData("server_flags", null);
		if (flags != null && GameManager.Instance != null)
			GameManager.Instance.SetServerFlagsObject(flags);
	}
}
