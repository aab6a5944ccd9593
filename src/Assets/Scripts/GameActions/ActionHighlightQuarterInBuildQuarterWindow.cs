/*
 * When a building window is shown, asks it to display its quarter-building guide, either for one
 * quarter id or for a list of ids. Because this is a WindowAction, the queue does not start it on
 * a CreatingWindow event. It starts on a later ShowWindow whose context is a UIBuildingWindow.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionHighlightQuarterInBuildQuarterWindow : WindowAction
{
	public int m_QuarterItemId;

	public List<int> m_QuartersItemId = new List<int>();

	public List<BaseGuide> m_GuideObjects = new List<BaseGuide>();

	private void Awake()
	{
		this.GlobalEvent = global::GlobalEvent.ShowWindow;
	}

	public override bool CheckEvent(GlobalEvent globalEvent, object context)
	{
		bool result;
		if (globalEvent == this.GlobalEvent && context is UIBuildingWindow)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	public override void StartAction(GlobalEvent globalEvent, object context)
	{
		base.StartAction(globalEvent, context);
		// An empty m_QuartersItemId list selects the single-id overload with m_QuarterItemId. Any
		// entries in the list switch to the list overload, and the single id is then ignored.
		bool flag = this.m_QuartersItemId.Count == 0;
		if (flag)
		{
			bool flag2 = context is UIBuildingWindow;
			if (flag2)
			{
				UIBuildingWindow uibuildingWindow = context as UIBuildingWindow;
				bool flag3 = uibuildingWindow != null;
				if (flag3)
				{
					uibuildingWindow.ShowGuideQuarterBuilding(this.m_QuarterItemId);
				}
			}
		}
		else
		{
			bool flag4 = context is UIBuildingWindow;
			if (flag4)
			{
				UIBuildingWindow uibuildingWindow2 = context as UIBuildingWindow;
				bool flag5 = uibuildingWindow2 != null;
				if (flag5)
				{
					uibuildingWindow2.ShowGuideQuarterBuilding(this.m_QuartersItemId);
				}
			}
		}
		// The finish is scheduled on both paths, even when the context is not a building window.
		base.StartAutoFinish(5f);
	}

	public override void Terminate()
	{
		base.Terminate();
	}
}
