/*
 * Highlights one quarter on the city screen, but only when the screen shown belongs to the
 * configured city. CheckEvent needs a ShowCityScreen event whose context is a CityScreen with a
 * matching city id. StartAction then shows that quarter's guide and keeps it for Terminate to
 * hide.
 */
using UnityEngine;

public class ActionHighlightQuarter : BaseAction
{
	public int m_cityId;

	public int m_quarterId;

	private BaseGuide m_GuideObject;

	private void Awake()
	{
		this.GlobalEvent = global::GlobalEvent.ShowCityScreen;
	}

	public override bool CheckEvent(GlobalEvent globalEvent, object context)
	{
		if (globalEvent != this.GlobalEvent)
		{
			return false;
		}
		CityScreen cityScreen = context as CityScreen;
		bool flag = cityScreen == null || cityScreen.m_cityLogic.CityItemId != this.m_cityId;
		bool result;
		if (flag)
		{
			result = false;
		}
		else
		{
			result = true;
		}
		return result;
	}

	public override void StartAction(GlobalEvent globalEvent, object context)
	{
		base.StartAction(globalEvent, context);
		CityScreen cityScreen = context as CityScreen;
		QuarterView quarterView = cityScreen.GetQuarterView(this.m_quarterId);
		bool flag = quarterView == null;
		if (flag)
		{
			// With no quarter view, no guide is kept, so Terminate hides nothing, but the timed
			// finish still runs.
			base.StartAutoFinish(5f);
		}
		else
		{
			this.m_GuideObject = quarterView.ShowGuide(5f);
			base.StartAutoFinish(5f);
		}
	}

	public override void Terminate()
	{
		base.Terminate();
		bool flag = this.m_GuideObject != null;
		if (flag)
		{
			this.m_GuideObject.HideGuide();
		}
	}
}
