/*
 * If the quest task is still active, asks the delayed action controller to show the task's guide
 * again one second later. The action accepts any event, and its five-second finish runs whether or
 * not the task qualified.
 */
using System.Collections;
using UnityEngine;

public class ActionShowAgain : BaseAction
{
	public QuestTask m_Task;

	public override bool CheckEvent(GlobalEvent globalEvent, object context)
	{
		return true;
	}

	public override void StartAction(GlobalEvent globalEvent, object context)
	{
		base.StartAction(globalEvent, context);
		bool flag = this.m_Task != null && this.m_Task.State == QuestTaskState.Active;
		if (flag)
		{
			base.StartCoroutine(this.ShowAgain());
		}
		base.StartAutoFinish(5f);
	}

	private IEnumerator ShowAgain()
	{
		yield return new WaitForSeconds(1f);
		DelayedActionController.Instance.SetDelayedAction(delegate
		{
			this.m_Task.ShowGuide();
		});
		yield break;
	}
}
