/*
 * Tells the player that a city has a new quarter. Clicking the action button closes the window and
 * schedules a guide. The guide is an action queue that highlights the global map button and the
 * city when needed, then the city's building zones that are waiting to be built. OnOpened fills
 * the labels from the ContextData and hooks up the three buttons, and OnClosed unhooks the same
 * three before calling the base. Both close-type buttons cancel any running action queue before
 * closing.
 */
using System.Linq;
using AndaForceUtils.Data.Extension;
using AndaForceUtils.Enumerations;
using DG.Tweening;
using UnityEngine;

public class UINewQuarterWindow : UIBaseWindow, ITestScriptEntity
{
	public class ContextData
	{
		public CityScreenLogic m_City;
	}

	[SerializeField]
	private UIBaseImage m_CharacterImage;
	[SerializeField]
	private UILabel m_CharacterLabel;
	[SerializeField]
	private UILabel m_MessageLabel;
	[SerializeField]
	private UIBaseButton m_ActionButton;
	[SerializeField]
	private UIBaseButton m_CloseButton;
	[SerializeField]
	private UIBaseButton m_CroseButton;

	/// <summary>
	/// Kept from the context so that ShowGuide can still reach the city after the window has
	/// closed.
	/// </summary>
	private CityScreenLogic m_CityScreenLogic;

	protected override void OnOpened(object baseContext)
	{
		base.OnOpened(baseContext);
		// When the context is not a ContextData, the labels keep their previous text and
		// m_CityScreenLogic keeps its previous value.
		var context = baseContext as ContextData;
		if (context != null)
		{
			m_CityScreenLogic = context.m_City;
			var profile = PrefabData<ItemManager>.Instance.GetItem(381);
			if (m_CharacterImage != null)
				m_CharacterImage.TextureId = 381;

			if (m_CharacterLabel != null)
				m_CharacterLabel.text = profile != null
					? LocMan.GetStr(profile.m_itemNameKey)
					: string.Empty;

			if (m_MessageLabel != null)
				m_MessageLabel.text = LocMan.GetStrFormat("new_quarter_window_text", LocMan.GetStr(context.m_City.CityLogic.ItemData.m_itemNameKey));
		}

		// m_CroseButton and m_CloseButton share one handler, so either of them cancels the queue
		// and closes.
		if (m_CroseButton != null)
			m_CroseButton.OnButtonClick += OnCloseButtonClicked;

		if (m_ActionButton != null)
			m_ActionButton.OnButtonClick += OnActionButtonClicked;

		if (m_CloseButton != null)
			m_CloseButton.OnButtonClick += OnCloseButtonClicked;
	}

	protected override void OnClosed()
	{
		if (m_CroseButton != null)
			m_CroseButton.OnButtonClick -= OnCloseButtonClicked;
		if (m_ActionButton != null)
			m_ActionButton.OnButtonClick -= OnActionButtonClicked;
		if (m_CloseButton != null)
			m_CloseButton.OnButtonClick -= OnCloseButtonClicked;

		base.OnClosed();
	}

	void OnActionButtonClicked(UIBaseControl sender)
	{
		this.Close();
		// The guide is handed to DelayedActionController instead of being run right away, after
		// this window has begun closing.
		DelayedActionController.Instance.SetDelayedAction(() => ShowGuide());
	}

	private void ShowGuide()
	{
		var queue = ActionQueue.CreateActionQueue();
		var city = m_CityScreenLogic.CityLogic;
		var mapCityView = city.GetComponent<CityMapSprite>();

		// When a city screen is open on a different city, the queue highlights the global map
		// button and then the city on the map. With no city screen open, only the city is
		// highlighted. When the open screen already shows this city, both steps are skipped.
		// Example: screen on city 5 and target 7 gives three actions, while target 5 gives one.
		if (CityScreenManager.Instance.m_cityScreen != null)
		{
			if (CityScreenManager.Instance.m_cityScreen.m_cityLogic.CityItemId != m_CityScreenLogic.CityItemId)
			{
				var buttonGlobalMap = BaseAction.CreateAction<ActionHighlightGuiButton>();
				buttonGlobalMap.m_Button = GUIManager.Instance.BottomHudPanel.RightPanel.m_GlobalMapButton;
				queue.AddAction(buttonGlobalMap);

				var actionHighlightCity = BaseAction.CreateAction<ActionHighlightCity>();
				actionHighlightCity.m_cityView = mapCityView;
				queue.AddAction(actionHighlightCity);
			}
		}
		else
		{
			var actionHighlightCity = BaseAction.CreateAction<ActionHighlightCity>();
			actionHighlightCity.m_cityView = mapCityView;
			queue.AddAction(actionHighlightCity);
		}

		var actionShowFlyingHelpers = BaseAction.CreateAction<ActionHighlightBuildingZones>();
		actionShowFlyingHelpers.m_cityId = city.ItemData.m_itemId;
		// Only zones in the WaitForBuild state are passed on, as an array of their item ids. An
		// empty array is passed when none are waiting.
		actionShowFlyingHelpers.m_buildingZoneIds =
			m_CityScreenLogic.BuildingZones.Where(bz => bz.State == BuildingZoneState.WaitForBuild).Select(bz => bz.m_item.m_itemId)
				.ToArray();
		queue.AddAction(actionShowFlyingHelpers);

		queue.StartQueue();
	}

	private void OnCloseButtonClicked(UIBaseControl sender)
	{
		// Stops any guide queue that is running before closing, unlike the action button, which
		// starts one.
		ActionQueue.CancelActionQueue();
		this.Close();
	}

	#region ITestScriptEntity implementation

	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		switch (componentIdentifier)
		{
			case ComponentId.ButtonClose:
				m_CloseButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
		}
		return false;
	}

	#endregion
}
