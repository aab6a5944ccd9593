/*
 * Wires the bottom-left HUD buttons to their windows and keeps the settings button's open and
 * close sprites matched to the settings panel. Once the game starts, it also keeps the shop
 * exclamation mark in step with the free details crate tracker. CallEvent lets a test script fire
 * a named UI event on one of these buttons by component id.
 */
using System.Collections.Generic;
using System.Linq;

using LorvoRiaUtils;
using LorvoRiaUtils.Enumerations;

using UnityEngine;

public class BottomLeftPanel : MonoBehaviour, ITestScriptEntity
{
	/// <summary>
	/// Id of the quest that must be closed, or absent, before the shop exclamation mark can show.
	/// </summary>
	private const int FIRST_BONUS_QUEST_ID = 3680;

	public UIBaseButton m_SettingsButton;
	public UIBaseButton m_ShopButton;
	public UIBaseButton m_TalriTecButton;
	public UIBaseButton m_CraftButton;
	public UIBaseButton m_ResearchButton;
	public SettingsPanel m_SettingsPanel;
	public GameObject m_SettingsButtonOpenSprite;
	public GameObject m_SettingsButtonCloseSprite;
	public GameObject m_ShopExclamationPoint;

	private void Awake()
	{
		m_CraftButton.OnButtonClick += OnCraftButtonClick;
		m_ResearchButton.OnButtonClick += OnResearchButtonClick;

		// The settings, shop and TalriTec buttons may be left unassigned, so they are only wired
		// when present. The craft and research buttons are wired unconditionally.
		if (m_SettingsButton != null)
			m_SettingsButton.OnButtonClick += OnSettingsButtonClick;

		if (m_ShopButton != null)
			m_ShopButton.OnButtonClick += OnShopButtonClick;

		if (m_TalriTecButton != null)
			m_TalriTecButton.OnButtonClick += OnTalriTecButtonClick;

		m_SettingsPanel.OpenedChanged += OnSettingsPanelOpenedChangedHandler;
		// The sprites are synced at wake so the button matches the panel's state before any toggle
		// happens.
		m_SettingsButtonOpenSprite.SetActive(!m_SettingsPanel.IsOpened);
		m_SettingsButtonCloseSprite.SetActive(m_SettingsPanel.IsOpened);
	}

	private void Start()
	{
		GameManager.Instance.Started += OnGameStarted;
	}

	private void OnGameStarted()
	{
		// Unsubscribes itself, so this setup runs only on the first Started event.
		GameManager.Instance.Started -= OnGameStarted;

		UpdateShopExclamationPoint();
		// After the first check, the mark is recomputed each time crate availability changes.
		LimitedPurchasesManager.Instance.FreeDetailsCrateTrackingController.AvailabilityChanged += UpdateShopExclamationPoint;
	}

	private void UpdateShopExclamationPoint()
	{
		Quest firstBonusQuest = QuestManager.Instance.GetQuest(FIRST_BONUS_QUEST_ID);
		// A missing quest counts as finished, so the mark can still show if that quest is not in
		// the quest manager.
		bool firstbonusQuestFinished = (firstBonusQuest == null || firstBonusQuest.State == QuestState.Closed);
		// Both conditions must hold. For example, while quest 3680 is still open the mark stays
		// hidden even if a crate is available.
		m_ShopExclamationPoint.SetActive(firstbonusQuestFinished && LimitedPurchasesManager.Instance.FreeDetailsCrateTrackingController.AnyLimitedDetailsCrateAvailableForPurchase);
	}

	private void OnResearchButtonClick(UIBaseControl obj)
	{
		WindowsManager.Instance.OpenWindow("UIResearchWindow", new UIResearchWindow.ContextData(), true);
	}

	private void OnCraftButtonClick(UIBaseControl obj)
	{
		WindowsManager.Instance.OpenWindow("UICraftWindow", new UICraftWindow.ContextData(), true);
	}

	private void OnTalriTecButtonClick(UIBaseControl obj)
	{
		DaltariaManager.Instance.ShowWindow();
	}

	private void OnShopButtonClick(UIBaseControl obj)
	{
		var context = new UIShopWindow.Context();

		var detailsCrateTrackingController = LimitedPurchasesManager.Instance.FreeDetailsCrateTrackingController;

		// When a limited crate can be bought, the shop opens on the Details section focused on the
		// first such crate. Otherwise it opens on Resources.
		if (detailsCrateTrackingController.AnyLimitedDetailsCrateAvailableForPurchase)
		{
			context.m_ShopSection = ShopSection.Details;
			context.m_HighlightedItemId = detailsCrateTrackingController.FirstLimitedDetailsCrateAvailableForPurchase.m_itemId;
			context.m_FocusOnHighlightedItem = true;
		}
		else
		{
			context.m_ShopSection = ShopSection.Resources;
		}

		WindowsManager.Instance.OpenWindow("UIShopWindow", context, true);
	}

	private void OnSettingsButtonClick(UIBaseControl obj)
	{
		m_SettingsPanel.ToggleOpen();
		// Syncs here as well as in the OpenedChanged handler, so the sprites match right after the
		// toggle whether or not the panel raises the event.
		m_SettingsButtonOpenSprite.SetActive(!m_SettingsPanel.IsOpened);
		m_SettingsButtonCloseSprite.SetActive(m_SettingsPanel.IsOpened);
	}

	private void OnBuildRoadButtonClick(UIBaseControl obj)
	{
		if (CityScreenManager.Instance.m_cityScreen == null)
		{
			if (RouteManager.Instance.SelectionModeActive)
			{
				RouteManager.Instance.DeactivateSelectionMode();
			}
			else
			{
				List<RouteLogic> routes = new List<RouteLogic>();

				foreach (var route in RouteManager.Instance.Routes)
				{
					if (route.RouteProfile.m_Type == RouteType.AirRoute)
						continue;

					if ((route.State == RouteState.Working && !route.Occupied && route.Level <= route.GetMaxLevel() && route.GetMaxLevel() > 0) ||
						(route.State == RouteState.Building || route.State == RouteState.Upgrading))
					{
						routes.Add(route);
					}
					else if (route.State == RouteState.Planed && route.HeadNode.IsAvailable && route.TailNode.IsAvailable)
					{
						routes.Add(route);
					}
				}

				RouteManager.Instance.ActivateSelectionMode(routes);
			}
		}
		else
		{
			if (CityScreenManager.Instance.SelectionModeActive)
			{
				CityScreenManager.Instance.DeactivateSelectionMode();
			}
			else
			{
				CityScreenManager.Instance.ActivateSelectionMode();
			}
		}
	}

	private void OnInventoryButtonClick(UIBaseControl obj)
	{
		if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
		{
			var location = LocationManager.Instance.Locations.FirstOrDefault(l => l.State == LocationState.Working && l.Item.m_LocationType == LocationType.Multi);

			if (location != null)
			{
				WindowsManager.Instance.OpenWindow(
					"UILocationStartWindow",
					new UILocationStartWindow.ContextData
					{
						m_Location = location,
						m_UseSnow = false
					},
					true);
			}
			else
			{
				WindowsManager.Instance.OpenWindow("UILocationsWindow", null, true);
			}
		}
		else
		{
			GameManager.Instance.LoadLocation(Location.DEFAULT_ITEM_ID);
		}
	}

	private void OnSettingsPanelOpenedChangedHandler(SettingsPanel panel, bool opened)
	{
		m_SettingsButtonOpenSprite.SetActive(!opened);
		m_SettingsButtonCloseSprite.SetActive(opened);
	}

	/// <summary>
	/// Sends the event's string value as a Unity SendMessage to the matching button's GameObject,
	/// which calls the method of that name. Returns true for a known component id and false
	/// otherwise.
	/// </summary>
	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		switch (componentIdentifier)
		{
			case ComponentId.HudShop:
				m_ShopButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
			case ComponentId.HudCraft:
				m_CraftButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
			case ComponentId.HudSettings:
				m_SettingsButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
			case ComponentId.HudSettingsPanelScreenshot:
				m_SettingsPanel.m_scrshotButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
			case ComponentId.HudResearch:
				m_ResearchButton.SendMessage(eventIdentifier.GetStringValue());
				return true;
			default:
				break;
		}

		return false;
	}
}
