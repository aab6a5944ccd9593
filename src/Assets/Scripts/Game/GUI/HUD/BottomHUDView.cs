/*
 * Slides the bottom HUD between a visible and a hidden local position, and sets up its sub-panels
 * once the game has started. The engines panel and the anchor offset depend on whether the default
 * location is loaded. A location other than the default also gets a victory-progress panel under
 * the bottom anchor. City-screen open and close events swap the city-name panel with the engines
 * panel. Every show or hide call first kills the running position tween, so only the latest
 * request decides where the HUD ends up.
 */
using LorvoRiaUtils;

using DG.Tweening;

using UnityEngine;

public class BottomHUDView : MonoBehaviour
{
	[SerializeField] private BottomLeftPanel m_LeftPanel;
	[SerializeField] private BottomRightPanel m_RightPanel;
	[SerializeField] private BottomCityNamePanel m_CityPanel;
	[SerializeField] private BottomEnginesPanel m_EnginesPanel;
	[SerializeField] private GameObject m_BottomAnchor;

	public static Vector3 VISIBLE_POSITION = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// The hidden position sits 1024 units below the visible one on the local y axis.
	/// </summary>
	public static Vector3 HIDDEN_POSITION = new Vector3(0f, -1024f, 0f);

	/// <summary>
	/// Holds the last tween from ShowHud or HideHud, so any later show or hide call can stop it
	/// before moving again.
	/// </summary>
	private Tweener m_PositionTweener = null;

	public BottomLeftPanel LeftPanel
	{
		get
		{
			return m_LeftPanel;
		}
	}

	public BottomRightPanel RightPanel
	{
		get
		{
			return m_RightPanel;
		}
	}

	public BottomCityNamePanel CityPanel
	{
		get
		{
			return m_CityPanel;
		}
	}

	private void Start()
	{
		GameManager.Instance.Started += OnGameStarted;
	}

	private void OnGameStarted()
	{
		// City-screen events are only subscribed once the game has started, so panel swaps begin
		// from here.
		CityScreenManager.Instance.OnEnableCityScreen += OnEnableCityScreen;

		// The engines panel only appears in the default location.
		if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
		{
			m_EnginesPanel.ShowPanel();
		}
		else
		{
			m_EnginesPanel.HidePanel();
		}

		// Outside the default location the anchor is shifted before the victory panel is parented
		// to it.
		if (GameManager.LocationItemId != Location.DEFAULT_ITEM_ID)
		{
			m_BottomAnchor.GetComponent<UIAnchor>().relativeOffset = new Vector2(-0.045f, 0f);
			LoadVictoryProgressPanel();
		}
		else
		{
			m_BottomAnchor.GetComponent<UIAnchor>().relativeOffset = new Vector2(0f, 0f);
		}
	}

	private void LoadVictoryProgressPanel()
	{
		GameObject prefab = null;
		// Looks for a prefab made for this location id first, then a shared default one; if
		// neither loads, no panel is added. Example: location id 7 tries "…_7" and then
		// "…_default".
		prefab = DynamicContentProvider.Load("Prefabs/LocationVictoryPanels/VitoryPanel_" + GameManager.LocationItemId) as GameObject;

		if (prefab == null)
		{
			prefab = DynamicContentProvider.Load("Prefabs/LocationVictoryPanels/VitoryPanel_default") as GameObject;
		}

		if (prefab != null)
		{
			var victoryPanel = (GameObject)Instantiate(prefab);
			// Setting transform.parent keeps the world transform, so local position and scale are
			// reset afterwards. This puts the panel at the anchor's origin at unit scale.
			victoryPanel.transform.parent = m_BottomAnchor.transform;
			victoryPanel.transform.localPosition = Vector3.zero;
			victoryPanel.transform.localScale = Vector3.one;
		}
	}

	public void HideHud()
	{
		// Killing an active tween first stops an earlier opposite move from fighting this one.
		if (m_PositionTweener != null && m_PositionTweener.IsActive())
			m_PositionTweener.Kill();

		m_PositionTweener = this.SavedDOLocalMove(HIDDEN_POSITION, 0.5f);
	}

	public void ShowHud()
	{
		if (m_PositionTweener != null && m_PositionTweener.IsActive())
			m_PositionTweener.Kill();

		m_PositionTweener = this.SavedDOLocalMove(VISIBLE_POSITION, 0.5f);
	}

	public void ForceHideHud()
	{
		if (m_PositionTweener != null && m_PositionTweener.IsActive())
			m_PositionTweener.Kill();

		// Snaps into place with no animation, after cancelling any tween that would otherwise keep
		// moving the HUD.
		transform.localPosition = HIDDEN_POSITION;
	}

	public void ForceShowHud()
	{
		if (m_PositionTweener != null && m_PositionTweener.IsActive())
			m_PositionTweener.Kill();

		transform.localPosition = VISIBLE_POSITION;
	}

	private void OnEnableCityScreen(CityScreenLogic cityLogic, bool enabledScreen)
	{
		if (enabledScreen)
		{
			m_CityPanel.ShowPanel(cityLogic);
			m_EnginesPanel.HidePanel();
		}
		else
		{
			m_CityPanel.HidePanel();

			// Once the city screen closes, the engines panel comes back only in the default
			// location, the same rule OnGameStarted uses.
			if (GameManager.LocationItemId == Location.DEFAULT_ITEM_ID)
			{
				m_EnginesPanel.ShowPanel();
			}
		}
	}
}
