/*
 * Runs the game's HUD, screen blur and interface input locks. Init maps each InterfaceLayer value
 * to the scene object of the same name, builds the top, bottom and left HUDs inside their layers,
 * finds tutorial and input components, and ties four CounterLock objects to handlers that switch
 * input cameras, map input and a full-screen collider. OnInstanceStart runs after that setup and
 * subscribes to quest, route, blur panel and billing events. Blur is changed only through
 * ShowBlur, HideBlur and CreateBlur, which set the blur state and restart UpdateBlurCoroutine to
 * fade the panel. Update re-creates a lost blur and sends Escape presses through a chain of back
 * actions.
 */
using UnityEngine;
using DG.Tweening;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Handle the HUD.
/// </summary>
public class GUIManager : BaseManager
{
	public static GUIManager Instance
	{
		// Resolves through GameManager on every access and gives null while GameManager.Instance
		// is null.
		get { return GameManager.Instance != null ? GameManager.Instance.GetManager<GUIManager>() : null; }
	}
	
	/// <summary>
	/// Reads GameManager's main camera on every access instead of keeping a copy.
	/// </summary>
	public Camera m_GameCamera { get { return GameManager.Instance.MainCamera; } }
		
    public static readonly Color COLOR_WHITE = Color.white;
    /// <summary>
    /// Components are 0–255 values scaled to Unity's 0–1 range, e.g. 140 / 255f ≈ 0.549.
    /// </summary>
    public static readonly Color COLOR_GREEN = new Color( 140 / 255f, 178 / 255f, 0 / 255f );
    public static readonly Color COLOR_BROWN = new Color( 58  / 255f, 44  / 255f, 24  / 255f );
	
	

	
	/// <summary>
	/// Init fills this with one entry per InterfaceLayer value. An entry may hold null when no
	/// active scene object has that name.
	/// </summary>
	[NonSerialized]
	Dictionary<InterfaceLayer, GameObject> m_windowLayers = new Dictionary<InterfaceLayer, GameObject>();
	
	public bool m_ContractAutoScrollLock;
	public bool m_QuestBubblesLock;

	public UITopHud TopHud { get; private set; }
	
	public BottomHUDView BottomHudPanel { get; private set; }

	public UILeftHud LeftHud { get; private set; }



	public UIHighlightPointer m_Pointer;
	
	public Camera m_InterfaceCamera;
	
	public Camera m_TopLayerCamera;
	
	public Camera m_TopHudCamera;
	
	public Camera m_BlurCamera;
	public Blur m_BlurPanel;

	public Camera m_FakeWindowCamera;
	
	public Texture2D m_BackgroundTexture;

	public Camera BlurSourceCamera { get; private set; }

	public bool BlurEnabled { get; private set; }

	public bool BlurShowHud { get; private set; }
	
	public Camera m_TutorialCamera;
	
	public SkipTutorialButton SkipButton { get; private set; }
	
	public TutorialFocus TutorialFocus { get; private set; }
	
	public TutorialMessage TutorialMessage { get; private set; }

	public TutorialButtonController TutorialButton { get; private set; }
	
	public TutorialArrowController TutorialArrow { get; private set; }
	
	public Camera m_ScrinshotCamera;

	public GameObject m_flyShieldsLayer;
	
	[NonSerialized]
	GameObject m_dropItemViewPrefab;
	[NonSerialized]
	GameObject m_flyItemViewPrefab;
	
	/// <summary>
	/// While this lock is active, Update logs a warning instead of handling Escape.
	/// </summary>
	public CounterLock BackKeyHandleLock = new CounterLock();
	
	/// <summary>
	/// Init binds each lock's Change event to a handler that reads Active again and switches the
	/// matching input component.
	/// </summary>
	public CounterLock InterfaceInputLock = new CounterLock();
	public CounterLock TopHudInputLock = new CounterLock();
	public CounterLock MapInputLock = new CounterLock();
	public CounterLock WindowsInputLock = new CounterLock();
	
	UICamera m_InterfaceInputNgui;
	UICamera m_TopHudInput;
	tk2dUICamera m_InterfaceInputToolkit;

	/// <summary>
	/// Box on WindowsContainer. It is enabled while WindowsInputLock is active and disabled
	/// otherwise.
	/// </summary>
	BoxCollider m_WindowsInputLockCollider;
	
	public const string PLAYER_PREFS_PURCHASE_CONFIRM_ENABLED = "PURCHASE_CONFIRM_ENABLED";

	/// <summary>
	/// Stored in PlayerPrefs as an int. The default of 1 means it is on when the key was never set,
	/// and any nonzero value reads as true.
	/// </summary>
	public bool PurchaseConfirmEnabled
	{
		get { return PlayerPrefs.GetInt(PLAYER_PREFS_PURCHASE_CONFIRM_ENABLED, 1) != 0; }
		set { PlayerPrefs.SetInt(PLAYER_PREFS_PURCHASE_CONFIRM_ENABLED, (value) ? 1 : 0); }
	}
	
	public bool PurchaseConfirmLocked { get; set; }

	public UITooltipCamera TooltipCamera { get; private set; }
	
	private RenderTexture m_TemporaryRenderTexture;

	private Material m_BlurMaterial;
	
	public ScreenshotHandler m_screenshot;

	/// <summary>
	/// Fade time that CreateBlur passes to UpdateBlurCoroutine: 1 from ShowBlur, 0 from OnPause and
	/// Update.
	/// </summary>
	private float m_WindowBlurInOutTime;

	/// <summary>
	/// Each texture controller is created in Init on its own new GameObject, so these properties
	/// return null before Init runs.
	/// </summary>
	private WwwTextureController m_WwwTextureController;

	public WwwTextureController WwwTextureController
	{
		get
		{
			return m_WwwTextureController;
		}
	}

	private GameCenterTextureController m_GameCenterTextureController;

	public GameCenterTextureController GameCenterTextureController
	{
		get
		{
			return m_GameCenterTextureController;
		}
	}

	private GooglePlayTextureController m_GooglePlayTextureController;

	public GooglePlayTextureController GooglePlayTextureController
	{
		get
		{
			return m_GooglePlayTextureController;
		}
	}

	private WinStoreTextureController m_WinStoreTextureController;

	public WinStoreTextureController WinStoreTextureController
	{
		get
		{
			return m_WinStoreTextureController;
		}
	}

	
	public override void Init()
	{		
		// Cleared first so a second Init call rebuilds the layer map from the scene instead of
		// keeping stale objects.
		m_windowLayers.Clear();
		
		foreach(InterfaceLayer layer in Enum.GetValues(typeof(InterfaceLayer)))
			m_windowLayers[layer] = GameObject.Find(layer.ToString());


		// The HUD and screenshot handler exist only in play mode. Outside it, m_topHud stays null,
		// so SkipButton is left unset below.
		if (Application.isPlaying)
		{
			CreateHud();		

			m_screenshot = new ScreenshotHandler();
		}
		
		m_flyItemViewPrefab = DynamicContentProvider.Load("Prefabs/UIFlyItem") as GameObject;
		
		
		// Name-based fallback used only when the camera was not assigned in the inspector.
		if (m_TopLayerCamera == null)
			m_TopLayerCamera = GameObject.Find("TopLayerCamera").GetComponent<Camera>();
		
		if (m_TopHudCamera == null)
			m_TopHudCamera = GameObject.Find("TopHudCamera").GetComponent<Camera>();
		
		if (m_topHud != null)
			SkipButton = m_topHud.GetComponentInChildren<SkipTutorialButton>();
		
		// Tutorial widgets are searched on m_TutorialCamera and its children, so that field must
		// be assigned before Init.
		TutorialButton = m_TutorialCamera.GetComponentInChildren<TutorialButtonController>();
		TutorialArrow = m_TutorialCamera.GetComponentInChildren<TutorialArrowController>();
		TutorialMessage = m_TutorialCamera.GetComponentInChildren<TutorialMessage>();
		TutorialFocus = m_TutorialCamera.GetComponentInChildren<TutorialFocus>();

		TooltipCamera = UnityEngine.Object.FindObjectOfType<UITooltipCamera>();
		
		// GetComponentInChildren also checks the camera object itself, while the top HUD input
		// below uses GetComponent on the camera only.
		m_InterfaceInputNgui = m_InterfaceCamera.GetComponentInChildren<UICamera>();
        m_InterfaceInputToolkit = m_InterfaceCamera.GetComponentInChildren<tk2dUICamera>();
		
		m_TopHudInput = m_TopHudCamera.GetComponent<UICamera>();
		
		
		GameObject windowsContainer = GameObject.Find("WindowsContainer");
		if (windowsContainer != null)
		{
			m_WindowsInputLockCollider = windowsContainer.GetComponent<BoxCollider>();
			if (m_WindowsInputLockCollider == null)
				m_WindowsInputLockCollider = windowsContainer.AddComponent<BoxCollider>();
			// The box spans center ± size/2: x from -10000 to 990000 and y from -1500 to 599500.
			// The two-argument Vector3 gives a z size of 0. It starts disabled to match an
			// inactive lock.
			m_WindowsInputLockCollider.center = new Vector3(490000f, 299000f, -1000f);
			m_WindowsInputLockCollider.size  = new Vector3(1000000f, 601000f);
			m_WindowsInputLockCollider.enabled = false;
		}
		
		m_WwwTextureController = (new GameObject("WwwTextureController")).AddComponent<WwwTextureController>();
		m_GameCenterTextureController = (new GameObject("GameCenterTextureController")).AddComponent<GameCenterTextureController>();
		m_GooglePlayTextureController = (new GameObject("GooglePlayTextureController")).AddComponent<GooglePlayTextureController>();
		m_WinStoreTextureController = (new GameObject("WinStoreTextureController")).AddComponent<WinStoreTextureController>();
		
		// Поочередный бинд к обработчику изменения ввода
		InterfaceInputLock.Change += OnInterfaceInputLockChanged;
		TopHudInputLock.Change += OnTopHudInputLockChanged;
		MapInputLock.Change += OnMapInputLockChanged;
		WindowsInputLock.Change += OnWindowsInputLockChanged;
	}
	
	public override void OnInstanceStart()
	{
		base.OnInstanceStart();
		
		// detect active dialog quest and open its
		foreach (var quest in QuestManager.Instance.Quests.Where(x => x.ItemData.m_Category == QuestCategory.Dialog && x.State == QuestState.Active || x.State == QuestState.Completed))
		{
			// && binds tighter than ||, so this selects Dialog quests that are Active plus
			// Completed quests of any category. ShowQuestDialog then drops the ones that are not
			// Dialog. Each window opens after a 3-second delay.
			ShowQuestDialog(quest, 3.0f);
		}
		
		// wait for activation dilog quest
		foreach (var quest in QuestManager.Instance.Quests.Where(x => x.ItemData.m_Category == QuestCategory.Dialog && x.State == QuestState.Inactive))
		{
			// The handler removes itself on the first activation, so each inactive dialog quest
			// opens at most one window through this path.
			quest.Activated += OnDialogQuestActivated;
		}

		// Map shields stay force-hidden while route selection mode is active, using the counter in
		// ForceHideMapShield.
		RouteManager.Instance.SelectionModeActivated += OnRouteSelectionModeActivated;
		RouteManager.Instance.SelectionModeDeactivated += OnRouteSelectionModeDeactivated;

		// подписываемся на эвенты событий для рамочки
		m_BlurPanel.OnFadeInComplete += OnBlurFadeInCompleted;
		// Only the fade-out handler does work. It frees blur resources once blur is off.
		m_BlurPanel.OnFadeOutComplete += OnBlurFadeOutCompleted;

		// подписка на реакцию от статуса покупки от сервера.
		BillingManager.Instance.PurchaseCompleted += OnPurchaseCompleted;
		// Failed purchases and failed validations show a service message. Completed purchases show
		// nothing here.
		BillingManager.Instance.PurchaseFailed += OnPurchaseFailed;
		BillingManager.Instance.PurchaseValidationFailed += OnPurchaseValidationFailed;
	}

	/// <summary>
	/// Shields are added at most once. Entries can later be destroyed Unity objects, which compare
	/// equal to null and are skipped in ForceHideMapShield.
	/// </summary>
	private List<MapShield> m_MapShiels = new List<MapShield>();

	public void RegisterMapShield(MapShield shield)
	{
		if (!m_MapShiels.Contains(shield))
			m_MapShiels.Add(shield);
	}

	public void UnregisterMapShield(MapShield shield)
	{
		m_MapShiels.Remove(shield);
	}


	public override void OnPause(bool paused)
	{
		base.OnPause(paused);		
		// On resume, if the active window wants blur, the blur is rebuilt with zero fade time.
		if(!paused && WindowsManager.Instance.ActiveWindow != null && WindowsManager.Instance.ActiveWindow.EnableBlur)
			CreateBlur(0);
	}

	void OnPurchaseCompleted(BillingTransaction transaction)
	{

	}
	
	void OnPurchaseFailed(BillingTransaction transaction)
	{
		// Falls back to the localized generic failure text when the transaction carries no error
		// message.
		if (string.IsNullOrEmpty(transaction.ErrorMessage))
		{
			UiUtility.ShowServiceMessageLocalized("purchase_failed");
		}
		else
		{
			UiUtility.ShowServiceMessage(transaction.ErrorMessage);
		}
	}

	void OnPurchaseValidationFailed(BillingTransaction transaction)
	{
		UiUtility.ShowServiceMessageLocalized("purchase_failed");
	}


	void OnRouteSelectionModeDeactivated()
	{
		ForceHideMapShield(false);
	}

	void OnRouteSelectionModeActivated()
	{
		ForceHideMapShield(true);
	}
	
	void OnDialogQuestActivated(Quest quest)
	{
		// Unsubscribes before opening so a later activation event cannot open the same dialog
		// again.
		quest.Activated -= OnDialogQuestActivated;
		ShowQuestDialog(quest, 1.0f);
	}

	void ShowQuestDialog(Quest quest, float delay)
	{
		if (quest.ItemData.m_Category == QuestCategory.Dialog)
		{
			StartCoroutine(OpenDialogWindowDefferedCoroutine(quest, delay));
		}
	}
	
	IEnumerator OpenDialogWindowDefferedCoroutine(Quest quest, float delay)
	{
		// Input is locked for the whole delay. The matching UnlockAllInput runs right before the
		// window opens, so each Activate here is paired with one Deactivate.
		LockAllInput();
		
		yield return new WaitForSeconds(delay);
		
		UnlockAllInput();
		WindowsManager.Instance.OpenWindow("UIDialogWindow", quest, true, false);		
	}

	int m_ForceHideMapShieldCounter;	
	
	public void ForceHideMapShield(bool hide)
	{
		if (hide)
		{
			++m_ForceHideMapShieldCounter;
		}
		else
		{
			// Hide increments the counter and show decrements it without going below 0. Shields
			// stay hidden while it is above 0. Example: two hides then one show leaves 1, so they
			// stay hidden; a show at 0 stays at 0.
			m_ForceHideMapShieldCounter = Mathf.Max(0, m_ForceHideMapShieldCounter - 1);
		}
		
		foreach (var it in m_MapShiels)
		{
			if (it != null)
			{
				// Every registered shield receives the current state on each call, not only on
				// changes.
				it.ForceHide(m_ForceHideMapShieldCounter > 0);
			}
		}
	}

	public void EnableHud()
    {
    }
    public void DisableHud()
    {
    }
    /// <summary>
    /// Forwards to ForceShowHud; HideHud likewise forwards to ForceHideHud.
    /// </summary>
    public void ShowHud()
    {
		ForceShowHud();
    }
    public void HideHud()
    {
		ForceHideHud();
    }
	
	public void SetTopHudVisibility(bool show)
	{
		if (m_topHud != null)
		{
			// SendMessage calls ForceShowHud or ForceHideHud on every component of the HUD object
			// that defines it. The call is skipped when the HUD was never created or was
			// destroyed.
			m_topHud.SendMessage(show ? "ForceShowHud" : "ForceHideHud");
		}
	}
	
	public void SetBottomHudVisibility(bool show)
	{
		if (m_bottomHud != null)
		{
			m_bottomHud.SendMessage(show ? "ForceShowHud" : "ForceHideHud");
		}
	}
	
	public void SetLeftHudVisibility(bool show)
	{
		if (m_leftHud != null)
		{
			m_leftHud.SendMessage(show ? "ForceShowHud" : "ForceHideHud");
		}
	}
	
	public void ForceShowHud()
	{
		SetTopHudVisibility(true);
		SetBottomHudVisibility(true);
		SetLeftHudVisibility(true);
	}
	
	public void ForceHideHud()
	{
		SetTopHudVisibility(false);
		SetBottomHudVisibility(false);
		SetLeftHudVisibility(false);
	}

    public void ShowBlur(bool showHud)
    {
		// A new blur is needed when blur is off, when the HUD mode differs, or when the main
		// camera changed since the last blur.
		var ShowNewBlur = !BlurEnabled || BlurShowHud != showHud || BlurSourceCamera != GameManager.Instance.MainCamera;
		
		if (ShowNewBlur)
		{
			// Example: blur already on with showHud false, then called with true, sets
			// m_FadeOutBlur false, so the panel fades in with 0 time. From blur off it fades over
			// the 1 passed below.
			if (BlurEnabled && BlurShowHud != showHud)
			{
				m_FadeOutBlur = false;
			}
			else
			{
				m_FadeOutBlur = true;			
			}
			
			BlurEnabled = true;
			BlurShowHud = showHud;
			CreateBlur(1);
		}
    }

    /// <summary>
    /// Chooses whether UpdateBlurCoroutine fades in over m_WindowBlurInOutTime (true) or at once
    /// (false).
    /// </summary>
    private bool m_FadeOutBlur = true;

    private void CreateBlur(float time)
	{
        // When the main camera changed, the old source camera is re-enabled before the new one is
        // recorded.
        if (BlurSourceCamera != GameManager.Instance.MainCamera)
        {
            if (BlurSourceCamera != null)
                BlurSourceCamera.enabled = true;

           BlurSourceCamera = GameManager.Instance.MainCamera;
        }

        m_WindowBlurInOutTime = time;

        // Stopping by string only stops coroutines started by string, so starting by name keeps at
        // most one UpdateBlurCoroutine running.
        StopCoroutine("UpdateBlurCoroutine");
        StartCoroutine("UpdateBlurCoroutine");
	}

    public void HideBlur()
    {
        // Does nothing when blur is already off. Otherwise it re-enables both cameras, clears the
        // blur state and restarts the coroutine, which then takes the fade-out branch.
        if (BlurEnabled)
		{
            if (m_InterfaceCamera)      m_InterfaceCamera.enabled = true;
            if (BlurSourceCamera)       BlurSourceCamera.enabled  = true;

            BlurEnabled     = false;
            BlurShowHud     = false;
            BlurSourceCamera = null;
           
            StopCoroutine("UpdateBlurCoroutine");
            StartCoroutine("UpdateBlurCoroutine");
        }
    }
    
    IEnumerator UpdateBlurCoroutine()
    {
        // Any running tween on the city screen transform is jumped to its end state before the
        // blur is applied.
        if (CityScreenManager.Instance.m_cityScreen != null && DOTween.IsTweening(CityScreenManager.Instance.m_cityScreen.transform))
            DOTween.Complete(CityScreenManager.Instance.m_cityScreen.transform);

        // The branch reads BlurEnabled after the frame ends, so if ShowBlur and HideBlur both run
        // in one frame, the last call wins.
        yield return new WaitForEndOfFrame();

        if (BlurEnabled)
        {
            m_BlurCamera.gameObject.SetActive(true);

            m_BlurPanel.BlurTexture = m_BackgroundTexture;
            m_BlurPanel.SetStandartMaterial();

            if (m_FadeOutBlur)
                m_BlurPanel.FadeIn(m_WindowBlurInOutTime, 0.5f);
            else
                m_BlurPanel.FadeIn(0, 0.5f);
        }
        else
        {
            // Fade-out always passes 1, whatever m_WindowBlurInOutTime holds.
            m_BlurPanel.FadeOut(1);
        }

        yield break;
    }
    
    void OnBlurFadeInCompleted()
    {
        if (BlurEnabled)
        {
        }
    }
    
    void OnBlurFadeOutCompleted()
    {
        // The check skips cleanup when ShowBlur turned blur back on during the fade-out.
        if (!BlurEnabled)
        {
            RenderTexture.ReleaseTemporary(m_TemporaryRenderTexture);
            m_TemporaryRenderTexture = null;

            if (m_BlurCamera != null && m_BlurCamera.gameObject != null)
            {
                m_BlurCamera.gameObject.SetActive(false);
            }
        }
    }

    public void TakeScreenshot()
    {
        StartCoroutine(m_screenshot.TakeScreenshot());
    }
    
//-----------------------------------------------------
//	Popup
//-----------------------------------------------------
	
	public void CreateFakeWindow(UIBaseWindow window)
	{
		// The prefab is loaded on every call. The instance sits under m_FakeWindowCamera with its
		// local position and scale reset before Initialize receives the window.
		GameObject fakeWindowPrefab = DynamicContentProvider.Load("Prefabs/FakeWindow") as GameObject;
		
		GameObject fakeWindowObject = Instantiate(fakeWindowPrefab) as GameObject;
		
		fakeWindowObject.transform.parent = m_FakeWindowCamera.transform;
		fakeWindowObject.transform.localPosition = Vector3.zero;
		fakeWindowObject.transform.localScale = Vector3.one;
			
		UIFakeWindow fakeWindow = fakeWindowObject.GetComponent<UIFakeWindow>();
		
		fakeWindow.Initialize(window);
	}

//-----------------------------------------------------
//	GUI LAYER
//-----------------------------------------------------
	
	public void CreateHud()
	{		
		GameObject topHud = DynamicContentProvider.Load("Prefabs/GUI/Windows/TopHud") as GameObject;
		
		// Needs m_windowLayers filled, which Init does before calling this. Setting parent keeps
		// world position, so local values are assigned afterwards.
		Transform layerTransform = GetLayer(InterfaceLayer.TopHudLayer).transform;
		
		m_topHud = GameObject.Instantiate(topHud) as GameObject;
		m_topHud.transform.parent = layerTransform;
		// The top and bottom HUDs keep their prefab's local position and scale, while the left HUD
		// is reset to zero and one.
		m_topHud.transform.localPosition = topHud.transform.localPosition;
		m_topHud.transform.localScale = topHud.transform.localScale;
		TopHud = m_topHud.GetComponent<UITopHud>();

		GameObject bottomHud = DynamicContentProvider.Load("Prefabs/GUI/Windows/BottomHud") as GameObject;
		layerTransform = GetLayer(InterfaceLayer.BottomHudLayer).transform;
		m_bottomHud = GameObject.Instantiate(bottomHud, layerTransform.position, Quaternion.identity) as GameObject;
		m_bottomHud.transform.parent = layerTransform;
		m_bottomHud.transform.localPosition = bottomHud.transform.localPosition;
		m_bottomHud.transform.localScale = bottomHud.transform.localScale;

		GameObject leftHud = DynamicContentProvider.Load("Prefabs/GUI/Windows/LeftHud") as GameObject;
		layerTransform = GetLayer(InterfaceLayer.LeftHudLayer).transform;
		m_leftHud = GameObject.Instantiate(leftHud, layerTransform.position, Quaternion.identity) as GameObject;
		m_leftHud.transform.parent = layerTransform;
		m_leftHud.transform.localPosition = Vector3.zero;
		m_leftHud.transform.localScale = Vector3.one;

		BottomHudPanel = m_bottomHud.GetComponentInChildren<BottomHUDView>();
		LeftHud = m_leftHud.GetComponent<UILeftHud>();
	}
	
	[NonSerialized]
	GameObject m_topHud;
	[NonSerialized]
	GameObject m_bottomHud;
	[NonSerialized]
	GameObject m_leftHud;
	
	public void DestroyHud()
	{
		// After this the Set*HudVisibility methods do nothing, since the HUD fields are null.
		Destroy(m_topHud);	
		Destroy(m_bottomHud);	
		Destroy(m_leftHud);
		
		m_topHud = null;
		m_bottomHud = null;
		m_leftHud = null;
		
		BottomHudPanel = null;
		LeftHud = null;
	}
	
	/// <summary>
	/// Returns null for a layer missing from the map and also when the stored entry is null.
	/// </summary>
	public GameObject GetLayer(InterfaceLayer layer)
    {
		GameObject result;
		
		if (m_windowLayers.TryGetValue(layer, out result))
			return result;
		
        return null;
    }
	
	public UIFlyItemView CreateFlyItemShield()
	{
		// Uses the prefab loaded in Init. The new view sits under m_flyShieldsLayer at unit scale,
		// and the caller is left to manage it.
		var flyItemView = (Instantiate(m_flyItemViewPrefab) as GameObject).GetComponent<UIFlyItemView>();
		
		flyItemView.transform.parent = m_flyShieldsLayer.transform;
		flyItemView.transform.localScale = Vector3.one;
		
		return flyItemView;
	}
	
	/// <summary>
	/// Activates all four locks. UnlockAllInput deactivates the same four and is meant to be paired
	/// with this call.
	/// </summary>
	public void LockAllInput()
	{
		InterfaceInputLock.Activate();
		TopHudInputLock.Activate();
		MapInputLock.Activate();
		WindowsInputLock.Activate();		
	}
	
	public void UnlockAllInput()
	{
		InterfaceInputLock.Deactivate();
		TopHudInputLock.Deactivate();
		MapInputLock.Deactivate();
		WindowsInputLock.Deactivate();
	}
	
	private void OnWindowsInputLockChanged(CounterLock sender)
	{
		m_WindowsInputLockCollider.enabled = WindowsInputLock.Active;
	}
	
	private void OnMapInputLockChanged(CounterLock sender)
	{
		// Map input is turned off while MapInputLock is active.
		InputController.Instance.m_isEnabled = !MapInputLock.Active;
	}
	
	private void OnTopHudInputLockChanged(CounterLock sender)
	{
		m_TopHudInput.enabled = !TopHudInputLock.Active;
	}
	
	private void OnInterfaceInputLockChanged(CounterLock sender)
	{
		m_InterfaceInputNgui.enabled = !InterfaceInputLock.Active;
        m_InterfaceInputToolkit.enabled = !InterfaceInputLock.Active;
	}
	
	Dictionary<string, Transform> m_DropCollectionPoints = new Dictionary<string, Transform>();
	
	public void RegisterDropCollectionPoint(string key, Transform point)
	{
		// Registering an existing key replaces the earlier point.
		m_DropCollectionPoints[key] = point;
	}
	
	public Transform GetDropCollectionPoint(string key)
	{
		Transform transform;
		
		if (m_DropCollectionPoints.TryGetValue(key, out transform))
			return transform;
		
		// Unknown keys fall back to the top HUD transform.
		return m_topHud.transform;
	}
	
	public Transform GetDropCollectionPoint(BaseItem item)
	{
		string key = GetDropCollectionPointKey(item);
		
		return GetDropCollectionPoint(key);
	}
	
	public string GetDropCollectionPointKey(BaseItem item)
	{
		// Example: a ResourceItem maps to "Resource", a CrateItem whose first content item is a
		// ResourceItem also maps to "Resource", and every other item, crates included, maps to
		// "Water".
		if (item is ResourceItem)
		{
			return "Resource";
		}
		
		if(item is CrateItem)
		{
			var contentId = (item as CrateItem).GetFirstContentItemId();
			BaseItem contentItem = ItemManager.Instance.GetItem(contentId);
			
			if (contentItem is ResourceItem)
			{
				return "Resource";
			}

			return "Water";
		}
		
		return "Water";
	}

	
	void Update()
    {
        // Re-runs CreateBlur with zero fade when the temporary render texture exists but its GPU
        // resource is no longer created.
        if (BlurEnabled && m_TemporaryRenderTexture != null && !m_TemporaryRenderTexture.IsCreated())
        {
            CreateBlur(0);
        }
		
        // On Android the back button is reported as KeyCode.Escape, so this handles both.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
			if (BackKeyHandleLock.Active == false)
			{
				HandleBackKey();
			}
			else
			{
				Debug.LogWarning("BackKeyHandleLock is LOCKED");	
			}
        }
    }
    void HandleBackKey()
    {
		// Priority order: the Daltaria window is hidden first. During a tutorial, back offers to
		// quit instead of closing windows. Otherwise the active window is closed, then the city
		// screen is hidden, and as a last resort the quit dialog is shown.
		if (DaltariaManager.Instance.WindowVisible == true)
		{
			DaltariaManager.Instance.HideWindow();
		}
		else if (TutorialManager.Instance.ActiveTutorial != null)
		{
			ShowAndroidQuitAlertDialog();
		}
		else if (WindowsManager.Instance.ActiveWindow != null)
		{
			WindowsManager.Instance.ActiveWindow.Close();
		}
		else if (GameManager.Instance.MainCameraMode == MainCameraMode.City)
		{
			GameManager.Instance.HideCityScreen();
		}
		else
		{
			ShowAndroidQuitAlertDialog();
		}
	}
	
	void ShowAndroidQuitAlertDialog()
	{
		try
		{
			// The native alert reports back by calling AndroidQuitAlertCallback on this GameObject
			// by name. Exceptions are logged so a failure does not break Update.
			UiUtility.ShowAndroidNativeAlert(LocMan.GetStr("quit_window_message"), LocMan.GetStr("quit_window_ok"), LocMan.GetStr("quit_window_cancel"),
				gameObject.name, "AndroidQuitAlertCallback");
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}
	
	void AndroidQuitAlertCallback(string message)
	{
		// Only the message "1" quits the app; any other reply is ignored.
		if (string.Equals(message, "1"))
		{
			Application.Quit();
		}
	}
};
