/*
 * Gives each queued guide action a shared lifecycle on its own game object. The object is created
 * inactive, activated by StartAction, and deactivated either by Terminate or by the timed finish.
 * The timed finish raises OnFinished, which ActionQueue and MultiActions subscribe to.
 */
using System;
using System.Collections;
using UnityEngine;

public class BaseAction : MonoBehaviour
{
	public event Action OnFinished;

	public GlobalEvent GlobalEvent { get; set; }

	public bool IsFinished { get; set; }

	protected object ActiveContext { get; private set; }

	/// <summary>
	/// The object is active when AddComponent runs, so Awake, where subclasses set GlobalEvent,
	/// executes before the object is deactivated.
	/// </summary>
	public static T CreateAction<T>() where T : BaseAction
	{
		GameObject gameObject = new GameObject(typeof(T).ToString());
		T result = gameObject.AddComponent<T>();
		gameObject.SetActive(false);
		return result;
	}

	public virtual bool CheckEvent(GlobalEvent globalEvent, object context)
	{
		return false;
	}

	public virtual bool CheckSkipEventCondition(GlobalEvent globalEvent, object context)
	{
		return false;
	}

	public virtual void StartAction(GlobalEvent globalEvent, object context)
	{
		// The context is stored before activation, so components waking on SetActive can already
		// read ActiveContext.
		this.ActiveContext = context;
		base.gameObject.SetActive(true);
	}

	public virtual void Terminate()
	{
		base.StopCoroutine("WaitAndFinish");
		base.gameObject.SetActive(false);
		this.IsFinished = true;
	}

	protected void InvokeOnFinished()
	{
		bool flag = this.OnFinished != null;
		if (flag)
		{
			this.OnFinished();
		}
	}

	protected void StartAutoFinish(float time)
	{
		base.StartCoroutine(this.WaitAndFinish(time));
	}

	/// <summary>
	/// After the delay, listeners hear OnFinished before the object is deactivated and marked
	/// finished.
	/// </summary>
	private IEnumerator WaitAndFinish(float time)
	{
		yield return new WaitForSeconds(time);
		this.InvokeOnFinished();
		base.gameObject.SetActive(false);
		this.IsFinished = true;
		yield break;
	}
}
