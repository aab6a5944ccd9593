/*
 * Queues, opens, stacks and tears down prefab-based UI windows, and saves the requests for windows
 * that must eventually be seen. Callers ask WindowsManager for windows by name, and each tick the
 * manager pulls those requests off two queues, checks them and hands them to WindowsStack.
 * WindowsStack loads and instantiates the prefab, assigns its layer and screen number, and later
 * destroys closed windows in a deferred Refresh pass. The stack's create, destroy and focus events
 * come back into the manager, which raises global events and restores the HUD and the map or city
 * screen once nothing is left. Assured requests live in AssuredWindowController until reported as
 * viewed, are written and read through IStorable, and are reopened periodically while the screen
 * is idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WindowsManager : BaseManager, IStorable, ITickable
{
	public event Action<UIBaseWindow> OnWindowCreating;

	public event Action<UIBaseWindow> OnWindowCreate;

	public event Action<UIBaseWindow> OnWindowDestroy;

	public event Action<UIBaseWindow> OnLastWindowDestroy;

	private const string HIRES_PREFAB_PATH = "Prefabs/GUI/Windows/";

	private const string LOWRES_PREFAB_PATH = "Prefabs/GUI/Windows/LowRes/";

	private WindowsStack m_WindowsStack = new WindowsStack();
		
	private WindowFilter m_OpenFilter = new WindowFilter();
		
	private Queue<PendingWindowProfile> m_TopWindowQueue = new Queue<PendingWindowProfile>();
		
	private Queue<PendingWindowProfile> m_BottomWindowsQueue = new Queue<PendingWindowProfile>();

	private AssuredWindowController m_AssuredWindowController = new AssuredWindowController();

	private PanelsPool m_CommonPanelsPool = new PanelsPool();

	private float m_AssuredWindowProcessTimer;

	private const float BASE_LAYER = 10f;

	private const float LAYER_STEP = 1f;

	private const float ASSURED_WINDOWS_PROCESS_INTERVAL = 5f;

	private const float START_PROCESSING_WINDOWS_DELAY = 3f;

	/// <summary>
	/// Maps a window name to the game feature it needs. CheckWindowGameFeature drops a queued
	/// window whose feature requirements fail, and windows not listed here are never blocked by
	/// this check.
	/// </summary>
	private static Dictionary<string, GameFeature> REQUIRED_FEATURES = new Dictionary<string, GameFeature>
	{
		{
			"UIResearchWindow",
			GameFeature.Research
		}
	};
		
	public WindowsManager()
	{
	}

	public static WindowsManager Instance
	{
		// Returns null when no GameManager exists, so callers must handle a missing manager.
		get
		{
			return (!(GameManager.Instance != null)) ? null : GameManager.Instance.GetManager<WindowsManager>();
		}
	}

	public PanelsPool CommonPanelsPool
	{
		get
		{
			return this.m_CommonPanelsPool;
		}
	}

	public UIBaseWindow ActiveWindow
	{
		// Skips windows that are closing but not yet destroyed, so this can differ from TopWindow
		// until the next Refresh.
		get
		{
			return this.m_WindowsStack.GetTopOpenedWindow();
		}
	}

	public UIBaseWindow TopWindow
	{
		get
		{
			return this.m_WindowsStack.GetTopWindow();
		}
	}

	public WindowFilter OpenFilter
	{
		get
		{
			return this.m_OpenFilter;
		}
	}

	public Transform Container
	{
		get
		{
			return this.m_WindowsStack.Container;
		}
	}

	/// <summary>
	/// Only the assured window requests are saved. Open and queued windows are not saved.
	/// </summary>
	void IStorable.Store(Dictionary<string, object> gameData)
	{
		gameData["assured_windows"] = this.m_AssuredWindowController.Store();
	}

	bool IStorable.Restore(Dictionary<string, object> gameData)
	{
		this.m_AssuredWindowController.Restore(IStorableExtensions.GetData(gameData, "assured_windows"));
		return true;
	}

	/// <summary>
	/// Needs a scene object named "WindowsContainer", which becomes the parent of every window
	/// instance. Init must run before Tick, because the stack events are wired here.
	/// </summary>
	public override void Init()
	{
		base.Init();
		this.m_WindowsStack.SetContainer(GameObject.Find("WindowsContainer").transform);
		this.m_WindowsStack.OnWindowCreate += this.OnWindowCreated;
		this.m_WindowsStack.OnWindowDestroy += this.OnWindowDestroyed;
		this.m_WindowsStack.OnWindowFocus += this.OnWindowFocus;
	}

	private void OnWindowFocus(WindowsStack sender, UIBaseWindow window)
	{
		GlobalEventManager.Instance.RiseEvent(GlobalEvent.ShowWindow, this.m_WindowsStack.GetTopWindow());
	}
		
	/// <summary>
	/// Subscribers to OnWindowCreating run before the global ShowWindow event, and subscribers to
	/// OnWindowCreate run after it.
	/// </summary>
	private void OnWindowCreated(WindowsStack sender, UIBaseWindow window)
	{
		if (this.OnWindowCreating != null)
		{
			this.OnWindowCreating.Invoke(window);
		}
		GlobalEventManager.Instance.RiseEvent(GlobalEvent.ShowWindow, window);
		if (this.OnWindowCreate != null)
		{
			this.OnWindowCreate.Invoke(window);
		}
	}
		
	/// <summary>
	/// Runs once per window that DestroyClosedWindows removes. The idle branch runs only when the
	/// stack and both queues are empty, so a window still queued for a later tick keeps the HUD
	/// hidden. Otherwise the new top window is announced again.
	/// </summary>
	private void OnWindowDestroyed(WindowsStack sender, UIBaseWindow window)
	{
		if (this.OnWindowDestroy != null)
		{
			this.OnWindowDestroy.Invoke(window);
		}
		if (this.m_WindowsStack.Windows.Count == 0 && this.m_TopWindowQueue.Count == 0 && this.m_BottomWindowsQueue.Count == 0)
		{
			if (this.OnLastWindowDestroy != null)
			{
				this.OnLastWindowDestroy.Invoke(window);
			}
			GUIManager.Instance.HideBlur();
			GUIManager.Instance.ShowHud();
			// A non-null city screen makes the city screen the view to return to. Otherwise the
			// global map is shown.
			if (CityScreenManager.Instance.m_cityScreen != null)
			{
				GlobalEventManager.Instance.RiseEvent(GlobalEvent.ShowCityScreen, CityScreenManager.Instance.m_cityScreen);
			}
			else
			{
				GlobalEventManager.Instance.RiseEvent(GlobalEvent.ShowGlobalMap, null);
			}
		}
		else if (this.m_WindowsStack.GetTopWindow() != null)
		{
			GlobalEventManager.Instance.RiseEvent(GlobalEvent.ShowWindow, this.m_WindowsStack.GetTopWindow());
		}
	}

	/// <summary>
	/// Names match the requested window names because CreateWindowInstance renames each instance to
	/// the name it was asked for.
	/// </summary>
	public string[] GetAllWindowsNames()
	{
		return (from arg in this.m_WindowsStack.Windows
			select arg.name).ToArray<string>();
	}

	/// <summary>
	/// Only queues the request, and the window appears on the next Tick. allowDuplicate skips the
	/// check for an existing window of the same name, and clearScreen starts a new screen so that
	/// the windows underneath are hidden.
	/// </summary>
	public void OpenWindow(string windowName, object context = null, bool clearScreen = true, bool allowDuplicate = false)
	{
		PendingWindowProfile item = new PendingWindowProfile(windowName, context, clearScreen, allowDuplicate);
		this.m_TopWindowQueue.Enqueue(item);
	}

	/// <summary>
	/// Bottom-queue windows open only when the stack is empty, and at most one is opened
	/// successfully per tick.
	/// </summary>
	public void EnqueueWindow(string windowName, object context = null)
	{
		PendingWindowProfile item = new PendingWindowProfile(windowName, context, true, false);
		this.m_BottomWindowsQueue.Enqueue(item);
	}
		
	/// <summary>
	/// The request is stored before the window opens, so it outlives the window until
	/// ReportAssuredWindowView removes it by id. Duplicates are allowed so that a reopened request
	/// is not blocked by a window of the same name.
	/// </summary>
	public void OpenAssuredWindow(string windowName, string contextString)
	{
		AssuredWindowRequest assuredWindowRequest = this.m_AssuredWindowController.CreateAssuredWindowRequest(windowName, contextString);
		this.OpenWindow(assuredWindowRequest.m_WindowName, new AssuredWindowContext(assuredWindowRequest.m_Id, assuredWindowRequest.m_ContextString), true, true);
	}

	public void ReportAssuredWindowView(int requestId)
	{
		this.m_AssuredWindowController.DestroyAssuredWindowRequest(requestId);
	}
			
	/// <summary>
	/// Clears both queues first so that nothing reopens on the next tick. Windows are only closed
	/// here, and the forced Refresh then destroys the closed ones and raises their destroy events.
	/// </summary>
	public void CloseAllWindows()
	{
		this.m_TopWindowQueue.Clear();
		this.m_BottomWindowsQueue.Clear();
		foreach (UIBaseWindow uiBaseWindow in this.m_WindowsStack.Windows)
		{
			uiBaseWindow.Defocus();
			uiBaseWindow.Close();
		}
		this.m_WindowsStack.Invalidate();
		this.m_WindowsStack.Refresh();

		foreach (UIQuestItem uiQuestItem in GUIManager.Instance.LeftHud.QuestPanel.PlotQuestList.Items)
		{
			uiQuestItem.HideBubble(true);
		}
	}
		
	/// <summary>
	/// Tick is never called before this. The manager is registered with LogicTimeManager three
	/// seconds later, so no queued window opens until then.
	/// </summary>
	public void StartProcessingWindows()
	{
		this.StartCoroutine(this.StartProcessingWindowsDefferedCoroutine(3f));
	}
		
	private IEnumerator StartProcessingWindowsDefferedCoroutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		LogicTimeManager.Instance.RegisterObject(this, 0f);
		yield break;
	}

	void ITickable.Tick(float deltaTime)
	{
		// The top queue is drained in full each tick. When a request fails a check, that request
		// is discarded and the loop stops, so the rest of the queue waits for the next tick.
		this.ProcessAssuredWindows();
		while (this.m_TopWindowQueue.Count > 0)
		{
			PendingWindowProfile pendingWindowProfile = this.m_TopWindowQueue.Dequeue();
			GlobalEventManager.Instance.RiseEvent(GlobalEvent.CreatingWindow, pendingWindowProfile);
			// The duplicate check also matches windows that are closed but not yet destroyed,
			// because they stay in the list until Refresh.
			if (!pendingWindowProfile.m_AllowDuplicateFlag && this.m_WindowsStack.Windows.Any((UIBaseWindow arg) => arg.name == pendingWindowProfile.m_Name))
			{
				break;
			}
			if (!this.OpenFilter.Check(pendingWindowProfile.m_Name))
			{
				break;
			}
			// Only contexts of type WindowContext are validated. Any other context object,
			// including null, passes this check.
			WindowContext windowContext = pendingWindowProfile.m_Context as WindowContext;
			if (windowContext != null && !windowContext.IsValid())
			{
				break;
			}
			if (!this.CheckWindowGameFeature(pendingWindowProfile))
			{
				break;
			}
			this.m_WindowsStack.OpenWindow(pendingWindowProfile.m_Name, pendingWindowProfile.m_Context, pendingWindowProfile.m_ClearScreenFlag);
		}
		// Requires an empty stack, so once one bottom window opens the count becomes 1 and the
		// loop ends. If the prefab fails to load, the count stays 0 and the next queued item is
		// tried.
		while (this.m_BottomWindowsQueue.Count > 0 && this.m_WindowsStack.Windows.Count == 0)
		{
			PendingWindowProfile pendingWindowProfile2 = this.m_BottomWindowsQueue.Dequeue();
			GlobalEventManager.Instance.RiseEvent(GlobalEvent.CreatingWindow, pendingWindowProfile2);
			if (!this.OpenFilter.Check(pendingWindowProfile2.m_Name))
			{
				break;
			}
			WindowContext windowContext2 = pendingWindowProfile2.m_Context as WindowContext;
			if (windowContext2 != null && !windowContext2.IsValid())
			{
				break;
			}
			if (!this.CheckWindowGameFeature(pendingWindowProfile2))
			{
				break;
			}
			this.m_WindowsStack.OpenWindow(pendingWindowProfile2.m_Name, pendingWindowProfile2.m_Context, pendingWindowProfile2.m_ClearScreenFlag);
		}
		// Does nothing unless something called Invalidate, for example a window opening or
		// closing.
		this.m_WindowsStack.Refresh();
	}
		
	/// <summary>
	/// The timer adds Time.deltaTime and retries every 5 seconds, only while nothing is queued or
	/// open. The oldest stored request is reopened each time until it is reported as viewed.
	/// </summary>
	private void ProcessAssuredWindows()
	{
		this.m_AssuredWindowProcessTimer += Time.deltaTime;
		if (this.m_AssuredWindowProcessTimer > ASSURED_WINDOWS_PROCESS_INTERVAL)
		{
			this.m_AssuredWindowProcessTimer = 0f;
			if (this.m_TopWindowQueue.Count == 0 && this.m_BottomWindowsQueue.Count == 0 && this.m_WindowsStack.Windows.Count == 0)
			{
				AssuredWindowRequest assuredWindowsRequests = this.m_AssuredWindowController.GetAssuredWindowsRequests();
				if (assuredWindowsRequests != null)
				{
					this.OpenWindow(assuredWindowsRequests.m_WindowName, new AssuredWindowContext(assuredWindowsRequests.m_Id, assuredWindowsRequests.m_ContextString), true, true);
				}
			}
		}
	}

	/// <summary>
	/// Checks the top queue, the bottom queue and the stack, in that order. A closed window that
	/// has not been destroyed yet still counts.
	/// </summary>
	public bool IsWindowExistsOrEqueued(string windowName)
	{
		if (this.m_TopWindowQueue.Any((PendingWindowProfile arg) => arg.m_Name == windowName))
		{
			return true;
		}
		if (this.m_BottomWindowsQueue.Any((PendingWindowProfile arg) => arg.m_Name == windowName))
		{
			return true;
		}
		if (this.m_WindowsStack.Windows.Any((UIBaseWindow arg) => arg.name == windowName))
		{
			return true;
		}
		return false;
	}
		
	public bool IsAnyWindowExistsOrEqueued()
	{
		if (this.m_TopWindowQueue.Count > 0 || this.m_BottomWindowsQueue.Count > 0 || this.m_WindowsStack.Windows.Count > 0)
		{
			return true;
		}
		return false;
	}
		
	/// <summary>
	/// Reports a failed requirement through GameErrorHandler and returns false, and the Tick loops
	/// then drop the request.
	/// </summary>
	private bool CheckWindowGameFeature(PendingWindowProfile profile)
	{
		GameFeature gameFeature;
		if (WindowsManager.REQUIRED_FEATURES.TryGetValue(profile.m_Name, out gameFeature))
		{
			OptionalOut<GameError> error = new OptionalOut<GameError>();
			if (!GameFeatureUtility.CheckRequirements(gameFeature, error))
			{
				GameErrorHandler.Handle(error.Value, null);
				return false;
			}
		}
		return true;
	}
}

/// <summary>
/// Holds the arguments of one open request until Tick processes it. EnqueueWindow always sets
/// clearScreen to true and allowDuplicate to false.
/// </summary>
public class PendingWindowProfile
{
	public string m_Name;

	public object m_Context;
		
	public bool m_ClearScreenFlag;

	public bool m_AllowDuplicateFlag;
		
	public PendingWindowProfile(string name,
		object context,
		bool clearScreen,
		bool allowDuplicate)
	{
		this.m_Name = name;
		this.m_Context = context;
		this.m_ClearScreenFlag = clearScreen;
		this.m_AllowDuplicateFlag = allowDuplicate;
	}
}

/// <summary>
/// Acts as an allow list. While Enabled, only names that were added pass, so an enabled empty
/// filter blocks every window. While disabled, every name passes whatever the set contains.
/// </summary>
public class WindowFilter
{
	public bool Enabled { get; set; }

	private HashSet<string> m_WindowNames = new HashSet<string>();
		
	public void AddFilter(string windowName)
	{
		this.m_WindowNames.Add(windowName);
	}
		
	public void RemoveFilter(string windowName)
	{
		this.m_WindowNames.Remove(windowName);
	}
		
	public void ResetFilter()
	{
		this.m_WindowNames.Clear();
	}
		
	public bool Check(string windowName)
	{
		if (this.Enabled)
		{
			return this.m_WindowNames.Contains(windowName);
		}
		return true;
	}
}

/// <summary>
/// Passed as the window context for assured windows. It carries the request id that
/// ReportAssuredWindowView expects.
/// </summary>
public class AssuredWindowContext
{

	public int m_AssuredWindowRequestId;

	public string m_ContextString;

	public AssuredWindowContext(int id,
		string contextString)
	{
		this.m_AssuredWindowRequestId = id;
		this.m_ContextString = contextString;
	}
}

/// <summary>
/// Keeps requests in insertion order, and GetAssuredWindowsRequests always returns the oldest one.
/// </summary>
public class AssuredWindowController
{
	private List<AssuredWindowRequest> m_AssuredWindowRequests = new List<AssuredWindowRequest>();

	public AssuredWindowRequest CreateAssuredWindowRequest(string name, string contextString)
	{
		AssuredWindowRequest assuredWindowRequest = new AssuredWindowRequest(this.GetUniqueAssuredWindowRequestId(), name, contextString);
		this.m_AssuredWindowRequests.Add(assuredWindowRequest);
		return assuredWindowRequest;
	}

	public void DestroyAssuredWindowRequest(int requestId)
	{
		this.m_AssuredWindowRequests.RemoveAll((AssuredWindowRequest arg) => arg.m_Id == requestId);
	}
		
	/// <summary>
	/// Returns the highest id plus one, so ids 2 and 5 give 6, and an empty list gives 1. An id can
	/// be reused after the highest request is removed.
	/// </summary>
	private int GetUniqueAssuredWindowRequestId()
	{
		int num = 0;
		for (int i = 0; i < this.m_AssuredWindowRequests.Count; i++)
		{
			if (num < this.m_AssuredWindowRequests[i].m_Id)
			{
				num = this.m_AssuredWindowRequests[i].m_Id;
			}
		}
		return num + 1;
	}

	public AssuredWindowRequest GetAssuredWindowsRequests()
	{
		if (this.m_AssuredWindowRequests.Count > 0)
		{
			return this.m_AssuredWindowRequests[0];
		}
		return null;
	}
		
	public Dictionary<string, object> Store()
	{
		List<object> list = new List<object>();
		foreach (AssuredWindowRequest assuredWindowRequest in this.m_AssuredWindowRequests)
		{
			list.Add(assuredWindowRequest.Store());
		}
		return new Dictionary<string, object>
		{
			{
				"requests",
				list
			}
		};
	}

	/// <summary>
	/// Adds restored entries to the current list without clearing it. Any missing key or wrong type
	/// is logged and swallowed, the entries added before the failure are kept, and the method
	/// always returns true.
	/// </summary>
	public bool Restore(Dictionary<string, object> gameData)
	{
		try
		{
			foreach (object obj in ((List<object>)gameData["requests"]))
			{
				this.m_AssuredWindowRequests.Add(AssuredWindowRequest.Restore((Dictionary<string, object>)obj));
			}
		}
		catch (Exception ex)
		{
			Debug.LogWarning(ex);
		}
		return true;
	}
}

public class AssuredWindowRequest
{

	public int m_Id;

	public string m_WindowName;

	public string m_ContextString;
	public AssuredWindowRequest(int id,
		string windowName,
		string contextString)
	{
		this.m_Id = id;
		this.m_WindowName = windowName;
		this.m_ContextString = contextString;
	}

	public Dictionary<string, object> Store()
	{
		return new Dictionary<string, object>
		{
			{
				"id",
				this.m_Id
			},
			{
				"window",
				this.m_WindowName
			},
			{
				"context",
				this.m_ContextString
			}
		};
	}
		
	/// <summary>
	/// Convert.ToInt32 accepts any numeric type the deserializer produces, such as long or double.
	/// A missing key throws, and AssuredWindowController.Restore catches that.
	/// </summary>
	public static AssuredWindowRequest Restore(Dictionary<string, object> jsonObject)
	{
		int id = System.Convert.ToInt32(jsonObject["id"]);
		string windowName = System.Convert.ToString(jsonObject["window"]);
		string contextString = System.Convert.ToString(jsonObject["context"]);
		return new AssuredWindowRequest(id, windowName, contextString);
	}
}

/// <summary>
/// Windows are ordered bottom to top, and the last element is the top window. Removing closed
/// windows, visibility, focus and the HUD are all recomputed together in Refresh, and only after
/// Invalidate has marked the stack dirty.
/// </summary>
public class WindowsStack
{
	public event Action<WindowsStack, UIBaseWindow> OnWindowCreate;

	public event Action<WindowsStack, UIBaseWindow> OnWindowDestroy;

	public event Action<WindowsStack, UIBaseWindow> OnWindowFocus;

	private const string HIRES_PREFAB_PATH = "Prefabs/GUI/Windows/";

	private const string LOWRES_PREFAB_PATH = "Prefabs/GUI/Windows/LowRes/";

	private const float BASE_LAYER = 10f;

	private const float LAYER_STEP = 1f;
		
	private List<UIBaseWindow> m_Windows = new List<UIBaseWindow>(16);

	private bool m_RefreshFlag;

	private Transform m_Container;

	public void SetContainer(Transform container)
	{
		this.m_Container = container;
	}

	public Transform Container
	{
		get
		{
			return this.m_Container;
		}
	}
		
	public UIBaseWindow GetTopOpenedWindow()
	{
		for (int i = this.m_Windows.Count - 1; i >= 0; i--)
		{
			if (this.m_Windows[i].State == WindowState.Opened || this.m_Windows[i].State == WindowState.OpenedAndFocused)
			{
				return this.m_Windows[i];
			}
		}
		return null;
	}
		
	public UIBaseWindow GetTopWindow()
	{
		if (this.m_Windows.Count > 0)
		{
			return this.m_Windows[this.m_Windows.Count - 1];
		}
		return null;
	}
		
	public List<UIBaseWindow> Windows
	{
		get
		{
			return this.m_Windows;
		}
	}

	/// <summary>
	/// Layer and screen number come from the current top window. With an empty stack and
	/// clearScreen set, the new window gets layer 11 and screen 1. A second window with clearScreen
	/// off gets layer 12 and screen 1, so both stay visible, and a third window with clearScreen on
	/// gets screen 2 and hides the first two.
	/// </summary>
	public void OpenWindow(string name, object context, bool clearScreen)
	{
		UIBaseWindow uibaseWindow = this.CreateWindowInstance(name);
		if (uibaseWindow != null)
		{
			UIBaseWindow topWindow = this.GetTopWindow();
			int num = (!(topWindow != null)) ? 0 : topWindow.ScreenNumber;
			float num2 = (!(topWindow != null)) ? 10f : topWindow.Layer;
			this.m_Windows.Add(uibaseWindow);
			uibaseWindow.OnClose += this.OnWindowChange;
			uibaseWindow.WindowContext = context;
			uibaseWindow.Layer = num2 + 1f;
			uibaseWindow.ScreenNumber = ((!clearScreen) ? num : (num + 1));
			// Open runs after the window has been added and configured, so its context, layer and
			// screen number are already set during opening.
			uibaseWindow.Open();
			this.Invalidate();
			if (this.OnWindowCreate != null)
			{
				this.OnWindowCreate(this, uibaseWindow);
			}
		}
	}

	/// <summary>
	/// The order matters: closed windows are destroyed first, so that visibility, focus and the HUD
	/// are computed only from the windows that remain.
	/// </summary>
	public void Refresh()
	{
		if (this.m_RefreshFlag)
		{
			this.m_RefreshFlag = false;
			this.DestroyClosedWindows();
			this.RefreshWindowsVisibility();
			this.RefreshWindowsFocus();
			this.RefreshHud();
		}
	}
		
	private void OnWindowChange(UIBaseWindow sender)
	{
		this.Invalidate();
	}
		
	public void Invalidate()
	{
		this.m_RefreshFlag = true;
	}
		
	/// <summary>
	/// Walks backwards so that RemoveAt does not shift an index that has not been visited yet. The
	/// window is removed from the list before the destroy event is raised, so handlers see the
	/// updated count.
	/// </summary>
	private void DestroyClosedWindows()
	{
		for (int i = this.m_Windows.Count - 1; i >= 0; i--)
		{
			UIBaseWindow uibaseWindow = this.m_Windows[i];
			if (uibaseWindow.State == WindowState.Closed)
			{
				uibaseWindow.OnChange -= this.OnWindowChange;
				this.DestroyWindowInstance(uibaseWindow);
				this.m_Windows.RemoveAt(i);
				if (this.OnWindowDestroy != null)
				{
					this.OnWindowDestroy(this, uibaseWindow);
				}
			}
		}
	}
		
	/// <summary>
	/// Only the top window is focused and every other window is defocused. The focus event is
	/// raised only when at least one window remains.
	/// </summary>
	private void RefreshWindowsFocus()
	{
		int num = this.m_Windows.Count - 1;
		UIBaseWindow uibaseWindow = null;
		for (int i = 0; i < this.m_Windows.Count; i++)
		{
			if (i == num)
			{
				this.m_Windows[i].Focus();
				uibaseWindow = this.m_Windows[i];
			}
			else
			{
				this.m_Windows[i].Defocus();
			}
		}
		if (this.OnWindowFocus != null && uibaseWindow != null)
		{
			this.OnWindowFocus(this, uibaseWindow);
		}
	}
		
	/// <summary>
	/// Only windows that share the top window's screen number keep an active camera. With an empty
	/// stack the loop does not run.
	/// </summary>
	private void RefreshWindowsVisibility()
	{
		UIBaseWindow topWindow = this.GetTopWindow();
		int num = (!(topWindow != null)) ? 0 : topWindow.ScreenNumber;
		for (int i = 0; i < this.m_Windows.Count; i++)
		{
			bool shouldBeActive = this.m_Windows[i].ScreenNumber == num;
			this.m_Windows[i].SetCameraActive(shouldBeActive);
		}
	}
		
	/// <summary>
	/// Considers only windows on the top screen. A single window hiding a HUD part hides that part,
	/// and the blur is shown if any of these windows enables it. The flag passed to ShowBlur is
	/// false when any of them sets HideHud.
	/// </summary>
	private void RefreshHud()
	{
		UIBaseWindow topWindow = this.GetTopWindow();
		int topWindowScreenNumber = (!(topWindow != null)) ? 0 : topWindow.ScreenNumber;
		UIBaseWindow[] array = (from arg in this.m_Windows
		where arg.ScreenNumber == topWindowScreenNumber
		select arg).ToArray<UIBaseWindow>();
		bool value = !array.Any((UIBaseWindow arg) => arg.HideTopHud);
		bool value2 = !array.Any((UIBaseWindow arg) => arg.HideBottomHud);
		bool value3 = !array.Any((UIBaseWindow arg) => arg.HideLeftHud);
		GUIManager.Instance.SetTopHudVisibility(value);
		GUIManager.Instance.SetBottomHudVisibility(value2);
		GUIManager.Instance.SetLeftHudVisibility(value3);
		if (array.Any((UIBaseWindow arg) => arg.EnableBlur))
		{
			bool show = !array.Any((UIBaseWindow arg) => arg.HideHud);
			GUIManager.Instance.ShowBlur(show);
		}
		else
		{
			GUIManager.Instance.HideBlur();
		}
	}
		
	private UIBaseWindow CreateWindowInstance(string name)
	{
		// When the HideHud run option is set, the low-res prefab is tried first and the hi-res
		// prefab is the fallback.
		bool value = RunOptions.Container.HideHud.GetValue();
		GameObject gameObject;
		if (value)
		{
			gameObject = (DynamicContentProvider.Load(LOWRES_PREFAB_PATH + name) as GameObject);
			if (gameObject == null)
			{
				gameObject = (DynamicContentProvider.Load(HIRES_PREFAB_PATH + name) as GameObject);
			}
		}
		else
		{
			gameObject = (DynamicContentProvider.Load(HIRES_PREFAB_PATH + name) as GameObject);
		}
		if (gameObject != null)
		{
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
			// Renames the instance to the requested name, because duplicate checks and name
			// lookups compare against GameObject names.
			gameObject2.name = name;
			gameObject2.transform.parent = this.m_Container;
			gameObject2.transform.localPosition = Vector3.zero;
			gameObject2.transform.localScale = Vector3.one;
			return gameObject2.GetComponent<UIBaseWindow>();
		}
		return null;
	}

	private void DestroyWindowInstance(UIBaseWindow window)
	{
		UnityEngine.Object.Destroy(window.gameObject);
	}
}
