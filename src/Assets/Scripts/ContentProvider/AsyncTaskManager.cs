using System;
using System.Collections.Generic;
using UnityEngine;

/// Runs queued tasks on the next frame; a task can be removed before it runs.
public class AsyncTaskManager : MonoBehaviour
{
	private static AsyncTaskManager s_Instance;

	private List<KeyValuePair<string, Action>> m_Tasks = new List<KeyValuePair<string, Action>>();

	public static AsyncTaskManager Instance
	{
		get
		{
			if (s_Instance == null)
			{
				var obj = new GameObject("AsyncTaskManager");
				DontDestroyOnLoad(obj);
				s_Instance = obj.AddComponent<AsyncTaskManager>();
			}
			return s_Instance;
		}
	}

	public void AddTask(Action task, string id)
	{
		m_Tasks.Add(new KeyValuePair<string, Action>(id, task));
	}

	public void RemoveTask(string id)
	{
		m_Tasks.RemoveAll(t => t.Key == id);
	}

	private void Update()
	{
		var tasks = m_Tasks.ToArray();
		m_Tasks.Clear();
		foreach (var task in tasks)
		{
			task.Value();
		}
	}
}
