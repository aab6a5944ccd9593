/*
 * Shows one city and lets the player swipe it sideways. Setup builds quarter and building-zone
 * views from GameManager pools and static objects from a prefab, and keeps the pooled views in
 * id-keyed dictionaries until CloseScreen returns them. While IsCurrentScreen is true, a drag runs
 * as a cycle. OnBeginScreenDrag swaps itself for the drag and end handlers, OnScreenDrag moves and
 * clamps the screen, and OnEndScreenDrag either tweens to a neighbour and asks CityScreenManager
 * to shift, or snaps back and re-arms the begin handler through SetDragActions. Selecting a
 * quarter or zone opens a window, and CallEvent forwards test events to child views by
 * SendMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorvoRiaUtils.Enumerations;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Describes main gameplay screen of the city 
/// </summary>
public class CityScreen : MonoBehaviour, ITestScriptEntity
{
	/// <summary>
	/// Width of one city screen in world units. It sets the tween targets and durations in
	/// OnEndScreenDrag and, plus m_cityViewsInterval, the slide distance in MoveToNextScreen.
	/// </summary>
	public const float CITY_SCREEN_WIDTH = 2048;
	/// <summary>
	/// Seconds taken by the snap-back tween in ClampOrMoveToCenter.
	/// </summary>
	private const float TWEEN_TIME = 0.25f;

	public int m_cityItemId;
    public CityScreenLogic m_cityLogic;
	public GameObject m_objects;
	public GameObject m_quarters;
	public GameObject m_buildZones;
    public tk2dSprite m_backgroundSprite;

    public string m_BackgroundTexturePath;

	/// <summary>
	/// Keyed by quarter logic m_id. CreateQuarter fills it, DestroyQuarter removes entries,
	/// CloseScreen pushes the views back to the pool and Setup clears it.
	/// </summary>
	private Dictionary<int, QuarterView> m_quartersDict = new Dictionary<int, QuarterView>();
	/// <summary>
	/// Keyed by the zone's m_itemId, so a later zone with the same item id replaces the earlier
	/// entry.
	/// </summary>
	private Dictionary<int, BuildingZoneView> m_buildingZonesDict = new Dictionary<int, BuildingZoneView>();

	private bool m_isCurrentScreen;

	public bool IsCurrentScreen
	{
		get
		{
			return m_isCurrentScreen;
		}

		set
		{
			// Setting the same value again does nothing, so the input and zoom handlers are never
			// subscribed twice.
			if (value != m_isCurrentScreen)
			{
				m_isCurrentScreen = value;
                // The blocker is active whenever this screen is not the current one, so background
                // screens ignore taps.
                m_cityInputBlocker.SetActive(!m_isCurrentScreen);
				if (m_isCurrentScreen)
				{
					// OnBeginScreenDrag removes this subscription itself, so a second drag cannot
					// start until SetDragActions adds it again.
					InputController.Instance.OnBeginDrag += OnBeginScreenDrag;
					m_CityCamera.ZoomChange += OnCityCameraZoomChanged;
				}
				else
				{
					InputController.Instance.OnBeginDrag -= OnBeginScreenDrag;
					m_CityCamera.ZoomChange -= OnCityCameraZoomChanged;
				}
			}
		}
	}

	public UITexturePlus CityBacground;
	public GameObject m_cityInputBlocker;

	private Transform m_Transform;
	private Renderer m_Renderer;
	private CityCameraController m_CityCamera;
	public MotionBlurPanel BlurPanel {get; private set;}

	/// <summary>
	/// Shared by every CityScreen instance, and added to CITY_SCREEN_WIDTH as the gap between
	/// screens in MoveToNextScreen.
	/// </summary>
	private static float m_cityViewsInterval;

	public static float CityViewsInterval {
		get { return m_cityViewsInterval; }
	}

	private Vector3 m_startDragPos = Vector3.zero;

	private DG.Tweening.Tweener m_tween;
	/// <summary>
	/// The setter kills the running tween before storing a new one, so a snap-back and a screen
	/// switch never move the transform at once.
	/// </summary>
	private DG.Tweening.Tweener m_Tween
	{
		get
		{
			return this.m_tween;
		}
		set
		{
			if (this.m_tween != null)
				this.m_tween.Kill();
			this.m_tween = value;
		}
	}

	/// <summary>
	/// Starts with the input blocker on and caches the camera, transform and background renderer
	/// that the clamping code reads every frame.
	/// </summary>
	private void Awake()
	{
		m_CityCamera = GameManager.Instance.m_CityCamera;
		m_cityInputBlocker.SetActive(true);
		BlurPanel = GetComponentInChildren<MotionBlurPanel>();
		m_Transform = transform;
		m_Renderer = CityBacground.GetComponent<Renderer>();
	}

	/// <summary>
	/// Zooming changes the visible rect, so the screen is first clamped vertically and then pulled
	/// sideways to close any horizontal gap.
	/// </summary>
	private void OnCityCameraZoomChanged(float deltaZoom)
	{
		ClampCameraPosition();
		PullScreen();
	}

	/// <summary>
	/// Opens one drag cycle. Input is blocked, the begin handler is swapped for the drag and end
	/// handlers, and the start position is stored for deltaX in OnEndScreenDrag.
	/// </summary>
	private void OnBeginScreenDrag(Vector3 drag)
	{
		if (m_cityInputBlocker != null)
		{
			m_cityInputBlocker.SetActive(true);
		}

		InputController input = InputController.Instance;
		if (input != null)
		{
			input.OnBeginDrag -= OnBeginScreenDrag;
			input.OnDrag += OnScreenDrag;
			input.OnEndDrag += OnEndScreenDrag;
		}

		// Falls back to GetComponent when Awake has not yet cached the transform.
		if (m_Transform != null)
		{
			m_startDragPos = m_Transform.localPosition;
		}
		else
		{
			m_startDragPos = GetComponent<Transform>().localPosition;
		}
	}

	private void OnScreenDrag(Vector3 drag)
	{
		// An orthographic camera's size is half the view height, so 2 * size / Screen.height is
		// world units per pixel. For example, size 384 on a 768-pixel screen gives 1 unit per
		// pixel.
		float ratio = m_CityCamera.m_CameraComponent.orthographicSize / Screen.height * 2f;
		Vector3 pos = -drag * ratio;

		m_Transform.Translate(pos);
		// Clamping runs after every drag step, which also keeps the neighbour screens at the same
		// height.
		ClampCameraPosition();

	}

    /// <summary>
    /// If the camera bottom is below the background bottom, the transform y is set to the camera
    /// yMin. If the camera top is above the background top, y is set to yMax minus the background
    /// height. Only one of the two cases is applied per call.
    /// </summary>
    public void ClampCameraPosition()
    {
        if (m_CityCamera.CameraDisplayRect.yMin < m_Renderer.bounds.min.y)
        {
            m_Transform.position = new Vector3(m_Transform.position.x, m_CityCamera.CameraDisplayRect.yMin, m_Transform.position.z);
        }
        else if (m_CityCamera.CameraDisplayRect.yMax > m_Renderer.bounds.max.y)
        {
            m_Transform.position = new Vector3(m_Transform.position.x, m_CityCamera.CameraDisplayRect.yMax - m_Renderer.bounds.size.y, m_Transform.position.z);
        }

        // Both neighbour screens copy this screen's y, so all three stay level during a sideways
        // swipe.
        if (CityScreenManager.Instance.m_cityScreenPrev != null)
        {
            CityScreenManager.Instance.m_cityScreenPrev.m_Transform.position = new Vector3(CityScreenManager.Instance.m_cityScreenPrev.m_Transform.position.x, m_Transform.position.y, CityScreenManager.Instance.m_cityScreenPrev.m_Transform.position.z);
        }

        if (CityScreenManager.Instance.m_cityScreenNext != null)
        {
            CityScreenManager.Instance.m_cityScreenNext.m_Transform.position = new Vector3(CityScreenManager.Instance.m_cityScreenNext.m_Transform.position.x, m_Transform.position.y, CityScreenManager.Instance.m_cityScreenNext.m_Transform.position.z);
        }
    }


	private void OnEndScreenDrag(Vector3 drag)
	{
		// Switching screens needs both neighbours. With either one missing, the swipe always snaps
		// back.
		bool hasNeigbourScreens = (CityScreenManager.Instance.m_cityScreenNext != null && CityScreenManager.Instance.m_cityScreenPrev != null);

		// The drag handlers are removed first. The begin handler comes back only through
		// SetDragActions or a new IsCurrentScreen true.
		InputController.Instance.OnDrag -= OnScreenDrag;
		InputController.Instance.OnEndDrag -= OnEndScreenDrag;

		Vector3 endDragPos = m_Transform.localPosition;
		if (hasNeigbourScreens)
		{
			float deltaX = m_Transform.localPosition.x - m_startDragPos.x;
			// The swipe goes to the next screen when the background's right edge has passed a
			// point width/6 right of the camera center. For example, with the camera center at 0
			// and width 1200, the threshold is 200, and a right edge at 150 triggers the switch.
			if (m_Renderer.bounds.max.x < m_CityCamera.CameraDisplayRect.center.x + m_CityCamera.CameraDisplayRect.width / 6f) // 1/6 because this is 2-screen scrolling (so the real view field is two times wider and 1/2 = 1/3 /2)
			{
				// The target moves the screen one full width past the camera center. For example,
				// with local x -900 and the background center 900 left of the camera center, the
				// target is -(-900 + 2048 + 900) = -2048.
				endDragPos.x = -(m_Transform.localPosition.x + CITY_SCREEN_WIDTH - 
				                 (m_Renderer.bounds.center.x - m_CityCamera.CameraDisplayRect.center.x));

				// The duration is (2048 + deltaX) / 2048 seconds, so a swipe already dragged 1024
				// to the left (deltaX -1024) finishes in 0.5 s. After the tween, the manager
				// shifts to the next screen.
				m_Tween = m_Transform.SavedDOLocalMove(endDragPos, (CITY_SCREEN_WIDTH + deltaX) / CITY_SCREEN_WIDTH)
						.OnComplete(() => CityScreenManager.Instance.ShiftToNextScreen());


			}
			else if (m_Renderer.bounds.min.x > m_CityCamera.CameraDisplayRect.center.x - m_CityCamera.CameraDisplayRect.width / 6f)
			{
				// This mirrors the next-screen case. When the left edge passes width/6 left of the
				// center, the screen moves one width right over (2048 - deltaX) / 2048 seconds,
				// then the manager shifts to the previous screen.
				endDragPos.x = m_Transform.localPosition.x + CITY_SCREEN_WIDTH - 
					(m_Renderer.bounds.center.x - m_CityCamera.CameraDisplayRect.center.x);

				m_Tween = m_Transform.SavedDOLocalMove(endDragPos, (CITY_SCREEN_WIDTH - deltaX) / CITY_SCREEN_WIDTH)
					.OnComplete(() => CityScreenManager.Instance.ShiftToPrevScreen());

			}
			else
			{
				// Not dragged far enough either way, so the screen settles back inside the camera.
				ClampOrMoveToCenter();
			}
		}
		else
		{
			ClampOrMoveToCenter();
		}
	}

	/// <summary>
	/// Runs when the background leaves a gap on either side of the view. The default target x is 0.
	/// A background wider than the view instead moves just enough to close the exposed side: with
	/// xMax 600 and a right edge at 500, deltaRight is 100 and x grows by 100.
	/// </summary>
	private void ClampOrMoveToCenter()
	{
		if (m_Renderer.bounds.max.x < m_CityCamera.CameraDisplayRect.xMax || m_Renderer.bounds.min.x > m_CityCamera.CameraDisplayRect.xMin)
		{
			Vector3 pos = new Vector3(0f, m_Transform.localPosition.y, m_Transform.localPosition.z); 
			// Smoothly fit screen in borders
			if (m_Renderer.bounds.size.x > m_CityCamera.CameraDisplayRect.width)
			{
				float deltaRight = m_CityCamera.CameraDisplayRect.xMax - m_Renderer.bounds.max.x;
				float deltaLeft = m_CityCamera.CameraDisplayRect.xMin - m_Renderer.bounds.min.x;

				if (deltaRight > 0)
				{
					pos.x = m_Transform.localPosition.x + deltaRight;
				}
				else if (deltaLeft < 0)
				{
					pos.x = m_Transform.localPosition.x + deltaLeft; 
				}
			}

			// The begin-drag handler is re-armed only when the tween completes, so a new drag
			// cannot start mid-snap.
			m_Tween = m_Transform.SavedDOLocalMove(pos, TWEEN_TIME)
				.OnComplete(() => SetDragActions());
		}
		else
		{
			// No gap, so the drag cycle ends at once.
			SetDragActions();
		}
	}

	/// <summary>
	/// Like ClampOrMoveToCenter, but it moves at once with no tween and never centers. The outer
	/// test passes in most layouts, but x changes only when deltaRight is positive or deltaLeft is
	/// negative.
	/// </summary>
	public void PullScreen()
	{
		if (m_Renderer.bounds.max.x >= m_CityCamera.CameraDisplayRect.xMax || m_Renderer.bounds.min.x <= m_CityCamera.CameraDisplayRect.xMin)
		{
			float deltaRight = m_CityCamera.CameraDisplayRect.xMax - m_Renderer.bounds.max.x;
			float deltaLeft = m_CityCamera.CameraDisplayRect.xMin - m_Renderer.bounds.min.x;

			if (deltaRight > 0)
			{
				m_Transform.localPosition = new Vector3(m_Transform.localPosition.x + deltaRight, m_Transform.localPosition.y, m_Transform.localPosition.z);
			}
			else if (deltaLeft < 0)
			{
				m_Transform.localPosition = new Vector3(m_Transform.localPosition.x + deltaLeft, m_Transform.localPosition.y, m_Transform.localPosition.z); 
			}
		}
	}

	/// <summary>
	/// Ends a drag cycle by unblocking input and subscribing to the next begin drag.
	/// </summary>
	private void SetDragActions()
	{
        m_cityInputBlocker.SetActive(false);
		InputController.Instance.OnBeginDrag += OnBeginScreenDrag;
	}

	/// <summary>
	/// Slides one width plus the interval to the left over 1 s, then shifts the manager to the next
	/// screen and calls finishAction if it is not null.
	/// </summary>
	public void MoveToNextScreen(Action finishAction)
	{
		Vector3 positionFrom = m_Transform.localPosition;
		positionFrom.x -= CITY_SCREEN_WIDTH + m_cityViewsInterval;
		const float duration = 1f;
		m_Transform.SavedDOLocalMove(positionFrom, duration)
			.OnComplete(() =>
			{
				CityScreenManager.Instance.ShiftToNextScreen();
				if (finishAction != null)
				{
					finishAction();
				}
			});
	}

	/// <summary>
	/// Set from CityItemId in Setup and used to build the texture and sprite names.
	/// </summary>
	private int cityID;
	public void LoatTexture()
	{
		// The path is the base path, the id padded to six digits, and a suffix chosen by quality.
		// For example, id 42 at SD gives the base path plus "000042_1024".
		var texturePath = m_BackgroundTexturePath + cityID.ToString("D6") + (Quality.Current == Quality.QualityType.SD ? "_1024" : "_2048");
		CityBacground.TextureName = texturePath;
        if (m_backgroundSprite != null)
        {
            m_backgroundSprite.SetSprite(cityID.ToString("D6"));
        }
	}

	public void ReleaseTexture()
	{
		CityBacground.ReleaseTexture();
	}


	/// <summary>
	/// Creates the views and fills texture.
	/// </summary>
	/// <param name="city">City.</param>
	public void Setup(CityScreenLogic city)
	{
		// Setup clears the dictionaries without returning old views to the pools and adds event
		// handlers on the new logic without removing old ones. Call CloseScreen before setting up
		// another city on the same screen.
		m_cityLogic = city;
        m_cityLogic.StartBuildingQuarterEvent += OnStartBuildingQuarter;
        m_cityLogic.OnDestroyQuarter += OnDestroyQuarter;
		m_buildingZonesDict.Clear();
		m_quartersDict.Clear();
        cityID = city.CityItemId;
        // Build all quarters
        foreach (BaseQuarterLogic quarter in m_cityLogic.Quarters)
        {
            // Free quarters get no view here. One is created later when the logic raises
            // StartBuildingQuarterEvent.
            if(quarter.State != QuarterState.Free)
            {
                CreateQuarter(quarter);
            }
        }
        // Build all building zones
        foreach (BuildingZoneLogic buildingZone in m_cityLogic.BuildingZones)
        {
            CreateBuildingZone(buildingZone);
        }
        // Build all static objects
        foreach (CityStaticObjectProfile staticObject in m_cityLogic.Profile.m_StaticObjects)
        {
            CreateStaticObject(staticObject);
        }
        // Subscribe to building zone selection
        foreach (BuildingZoneView buildingZoneView in m_buildingZonesDict.Values)
        {
            buildingZoneView.OnSelect += OnZoneSelected;
        }
	}

	/// <summary>
	/// Raises the destroy quarter event.
	/// </summary>
	/// <param name="city">City.</param>
	/// <param name="quarter">Quarter.</param>
	private void OnDestroyQuarter(CityScreenLogic city, BaseQuarterLogic quarter)
	{
		DestroyQuarter (quarter);
	}

    /// <summary>
    /// Creates the quarter.
    /// </summary>
    /// <returns>The quarter.</returns>
    /// <param name="quarterData">Quarter data.</param>
    public GameObject CreateQuarter(BaseQuarterLogic quarterData)
    {
        // Failures are logged and return null. Setup and OnStartBuildingQuarter ignore the return
        // value.
        if (quarterData == null)
        {
            Debug.LogError("Cannot Create QuarterView, quarterData is null");
            return null;
        }
        // The pool is queried with the id resolved by ImageManager, not the raw item id.
        int quarterItemId = ImageManager.Instance.ResolveId(quarterData.m_item.m_itemId);
        QuarterView quarterView = GameManager.Instance.QuarterViewPool.Pull(quarterItemId);

        if (quarterView == null)
        {
            Debug.LogError("QuarterView Component not found");
            return null;
        }
        // Parenting under m_quarters is what lets CallEvent find building quarters among the
        // children.
        quarterView.transform.parent = m_quarters.transform;
	    
        quarterView.Setup(quarterData);

	    quarterView.m_cityScreen = this;
        // The indexer overwrites any existing view for this id without pushing the old one back to
        // the pool.
        m_quartersDict[quarterData.m_id] = quarterView;
        quarterView.OnSelect += OnQuarterSelected;
		
		return quarterView.gameObject;
    }

    /// <summary>
    /// Gets the quarter view.
    /// </summary>
    /// <returns>The quarter view.</returns>
    /// <param name="quarterId">Quarter identifier.</param>
    public QuarterView GetQuarterView(int quarterId)
    {
        QuarterView qv = null;
        m_quartersDict.TryGetValue(quarterId, out qv);
        return qv;
    }
    
    /// <summary>
    /// Gets the building zone view.
    /// </summary>
    /// <returns>The building zone view.</returns>
    /// <param name="buildingZoneItemId">Building zone item identifier.</param>
    public BuildingZoneView GetBuildingZoneView(int buildingZoneItemId)
    {
        BuildingZoneView bzv = null;
        m_buildingZonesDict.TryGetValue(buildingZoneItemId, out bzv);
        return bzv;
    }

    /// <summary>
    /// Destroies the quarter.
    /// </summary>
    /// <param name="quarterData">Quarter data.</param>
    public void DestroyQuarter(BaseQuarterLogic quarterData)
    {
        // The dictionary indexer throws KeyNotFoundException when no view exists for this id, for
        // example for a quarter that stayed Free. The view is unsubscribed and pooled before its
        // entry is removed.
        QuarterView view = m_quartersDict[quarterData.m_id];
	    view.OnSelect -= OnQuarterSelected;
	    GameManager.Instance.QuarterViewPool.Push(view);
		view.transform.parent = null;
	    m_quartersDict.Remove(quarterData.m_id);
    }

    /// <summary>
    /// Creates the building zone.
    /// </summary>
    /// <returns>The building zone.</returns>
    /// <param name="buildingZone">Building zone.</param>
    public GameObject CreateBuildingZone(BuildingZoneLogic buildingZone)
    {
        // The pulled view is used without a null check.
        BuildingZoneView buildingZoneView = GameManager.Instance.BuildingZoneViewPool.Pull();

        buildingZoneView.transform.parent = m_buildZones.transform;
        buildingZoneView.Setup(buildingZone);

        m_buildingZonesDict[buildingZone.m_itemId] = buildingZoneView;

		return buildingZoneView.gameObject;
    }

    /// <summary>
    /// Creates the static object.
    /// </summary>
    /// <returns>The static object.</returns>
    /// <param name="staticObject">Static object.</param>
    public GameObject CreateStaticObject(CityStaticObjectProfile staticObject)
    {
        // Each static object gets a fresh prefab instance under m_objects with a StaticObjectView
        // added. These are not pooled, and CloseScreen does not touch them.
        var resource = DynamicContentProvider.Load("Prefabs/CityStaticObject") as GameObject;

        GameObject staticObjectGo = Drameren.Tools.Instantiate(resource, m_objects);

        StaticObjectView staticObjectView = staticObjectGo.AddComponent<StaticObjectView>();
        staticObjectView.Setup(staticObject);

        return staticObjectGo;
    }

    /// <summary>
    /// Raises the start building quarter event.
    /// </summary>
    /// <param name="city">City.</param>
    /// <param name="quarter">Quarter.</param>
    void OnStartBuildingQuarter(CityScreenLogic city, BaseQuarterLogic quarter)
    {
        CreateQuarter(quarter);
    }

    /// <summary>
    /// Raises the zone selected event.
    /// </summary>
    /// <param name="zoneView">Zone view.</param>
    void OnZoneSelected(BuildingZoneView zoneView)
    {
        // The building window receives the city id and the selected zone's item id.
        var data = new UIBuildingWindow.ContextData
        {
            m_CityId = m_cityLogic.CityLogic.Id,
            m_BuildingZoneItemId = zoneView.BuildingZone.m_itemId
        };
        WindowsManager.Instance.OpenWindow("UIBuildingWindow", data, true, false);
    }

	void OnQuarterSelected(QuarterView quarterView)
	{
		// A control center opens directly once ControlCenterBuilded is true. Every other quarter
		// must pass CheckUnlock, which fills the error handed to GameErrorHandler on failure.
		if (quarterView.m_quarterData.m_item.m_type == QuarterItem.QuarterType.ControlCenter &&
		    PlayerProfileManager.Instance.ControlCenterBuilded)
		{
			OpenQuarterWindow(quarterView);
		}
		else
		{
			OptionalOut<GameError> error = new OptionalOut<GameError>();
			bool isUnlocked = quarterView.m_quarterData.m_item.CheckUnlock(error);
			if (!isUnlocked)
			{
				GameErrorHandler.Handle(error.Value, null);
			}
			else
			{
				OpenQuarterWindow(quarterView);
			}
		}
	}

    /// <summary>
    /// Opens the quarter window.
    /// </summary>
    /// <param name="quarterView">Quarter view.</param>
    void OpenQuarterWindow(QuarterView quarterView)
    {
        // Picks the window by quarter type, and unknown types fall to default and open nothing.
        switch (quarterView.m_quarterData.m_item.m_type)
        {
            case QuarterItem.QuarterType.TransportTrain:
            case QuarterItem.QuarterType.TransportWater:
                WindowsManager.Instance.OpenWindow("UITransportQuarterWindow", quarterView.m_quarterData, true, false);
                break;
            case QuarterItem.QuarterType.Administartion:
                WindowsManager.Instance.OpenWindow("UICityAdminView", quarterView.m_quarterData, true, false);
                break;
            case QuarterItem.QuarterType.Storage:
                    WindowsManager.Instance.OpenWindow("UICityWarehouseView", quarterView.m_quarterData, true, false);
                break;
            case QuarterItem.QuarterType.Office:
                WindowsManager.Instance.OpenWindow("UIAcademyWindow", quarterView.m_quarterData, true, false);
                break;
            case QuarterItem.QuarterType.Residential:
                WindowsManager.Instance.OpenWindow("UIResidentialWindow", quarterView.m_quarterData, true, false);
                break;
            case QuarterItem.QuarterType.Trade:
            case QuarterItem.QuarterType.Industrial:
            case QuarterItem.QuarterType.Industrial2:
				// More than two contracts opens the full contract window, so 3 contracts opens
				// UIContractQuarterWindow and 2 opens the few-contracts variant.
				if (quarterView.m_quarterData.m_item.m_contracts.Length > 2)
				{
					WindowsManager.Instance.OpenWindow("UIContractQuarterWindow", quarterView.m_quarterData, true, false);
				}
				else
				{
					WindowsManager.Instance.OpenWindow("UIContractQuarterWindowFewContracts", quarterView.m_quarterData, true, false);
				}
                break;
            case QuarterItem.QuarterType.BonusQuarter:
                WindowsManager.Instance.OpenWindow("UIBonusQuarterWindow", quarterView.m_quarterData, true, false);
                break;
            case QuarterItem.QuarterType.TransportAir:
                WindowsManager.Instance.OpenWindow("UIAirTransportQuarterWindow", quarterView.m_quarterData, true, false);
                break;
            case QuarterItem.QuarterType.ControlCenter:
                // The contracts window is opened with an empty string as context instead of the
                // quarter.
                WindowsManager.Instance.OpenWindow("UIContractsWindow", string.Empty, true, false);
                break;
            case QuarterItem.QuarterType.Lab:
                var context = new UILabQuarterWindow.ContextData();
                // The as cast leaves m_Quarter null if the quarter data is not a LabQuarterLogic.
                // The Science case below works the same way.
                context.m_Quarter = quarterView.m_quarterData as LabQuarterLogic;
                WindowsManager.Instance.OpenWindow("UILabQuarterWindow", context, true, false);
                break;
			case QuarterItem.QuarterType.Science:
				var scienceContext = new UIScienceQuarterWindow.ContextData();
				scienceContext.m_Quarter = quarterView.m_quarterData as ScienceQuarterLogic;
				WindowsManager.Instance.OpenWindow("UIScienceQuarterWindow", scienceContext, true, false);
				break;
            default:
                break;
        }
    }

	/// <summary>
	/// Views are always unsubscribed, but pushed back to the pools and detached only while playing.
	/// The dictionaries are not cleared here; Setup clears them.
	/// </summary>
	public void CloseScreen()
	{
		foreach (BuildingZoneView buildingZone in m_buildingZonesDict.Values)
		{
			buildingZone.OnSelect -= OnZoneSelected;

			if (Application.isPlaying)
			{
				GameManager.Instance.BuildingZoneViewPool.Push(buildingZone);
				buildingZone.transform.parent = null;
			}
		}
		
		foreach (QuarterView quarter in m_quartersDict.Values)
		{
			quarter.OnSelect -= OnQuarterSelected;
			
			if (Application.isPlaying)
			{
				GameManager.Instance.QuarterViewPool.Push(quarter);
				quarter.transform.parent = null;
			}
		}
		
		if (m_cityLogic != null)
		{
			m_cityLogic.StartBuildingQuarterEvent -= OnStartBuildingQuarter;
			m_cityLogic.OnDestroyQuarter -= OnDestroyQuarter;
		}

		// Input and zoom handlers are removed only when this screen is current. IsCurrentScreen
		// itself keeps its value.
		if (IsCurrentScreen && InputController.Instance != null)
		{
			InputController.Instance.OnBeginDrag -= OnBeginScreenDrag;
			InputController.Instance.OnDrag -= OnScreenDrag;
			InputController.Instance.OnEndDrag -= OnEndScreenDrag;
			m_CityCamera.ZoomChange -= OnCityCameraZoomChanged;
		}
	}

    /// <summary>
    /// Test hook. It routes by component id, sends the event's string value by SendMessage, and
    /// returns true only when a matching view received it.
    /// </summary>
    public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
    {
        switch (componentIdentifier)
        {
            case ComponentId.CityScreenBuildingZone:

                BuildingZoneLogic[] relevantBuildingZones = m_cityLogic.GetBuildingZonesByQuarter(itemId);
                // Both First calls throw InvalidOperationException when nothing matches, so the
                // null checks below never see the empty case.
                BuildingZoneLogic requiredBuildingZoneLogic = relevantBuildingZones.First();
                BuildingZoneView relevantBuildingZoneView = m_buildZones.GetComponentsInChildren<BuildingZoneView>().First(zone => zone.BuildingZone == requiredBuildingZoneLogic);
				if (relevantBuildingZoneView != null)
                {
					BuildingZoneView buildingZoneView = relevantBuildingZoneView;
                    if (buildingZoneView != null)
                    {
                        buildingZoneView.SendMessage(eventIdentifier.GetStringValue());
                        return true;
                    }
                }
                return false;
            case ComponentId.CityScreenQuarter:
                // Linear scan matching the quarter logic id against itemId.
                foreach (KeyValuePair<int, QuarterView> kvp in m_quartersDict)
                {
                    if (kvp.Value.m_quarterData.m_id == itemId)
                    {
                        kvp.Value.SendMessage(eventIdentifier.GetStringValue());
                        return true;
                    }
                }
                return false;
            case ComponentId.CityScreenBuildingQuarter:
                // Only child views whose quarter is in the Building state are searched, matched by
                // item id rather than quarter id.
                IEnumerable<QuarterView> buildings = m_quarters.GetComponentsInChildren<QuarterView>().Where(quarter => quarter.m_quarterData.State == QuarterState.Building);
                foreach (QuarterView building in buildings)
                {
                    if (building.m_quarterData.m_item.m_itemId == itemId)
                    {
                        building.SendMessage(eventIdentifier.GetStringValue());
                        return true;
                    }

                }
                return false;
            default:
                return false;
        }
    }
}
