/*
 * Manages one stack of UI windows that can be hidden and later rebuilt. While the screen is open,
 * each OpenWindow call loads a prefab, places it on a higher layer, moves focus to it and updates
 * the HUD and blur. While it is closed, windows exist only as name-and-context profiles. Close
 * destroys every live window and saves a profile for each one, and Open replays those profiles
 * through OpenWindow so the same stack comes back. When a window reports that it has closed,
 * OnWindowClosed drops finished windows from the top and works out HUD visibility, blur and focus
 * again from the windows that remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Drameren;
using UnityEngine;

public class WindowsScreen
{
	#region Fields
	
	private const string WindowsPath = "Prefabs/GUI/Windows/";
	/// <summary>
	/// Used instead of WindowsPath when the HideHud run option is on; each window falls back to
	/// WindowsPath on its own if it has no prefab here.
	/// </summary>
	private const string WindowsLowResPath = "Prefabs/GUI/Windows/LowRes/";
	
	/// <summary>
	/// Layer of the bottom window; each window above it adds LAYER_STEP, so the third stacked
	/// window gets 10 + 2 * 1 = 12.
	/// </summary>
	private const float BASE_LAYER = 10;
	private const float LAYER_STEP = 1;
    
    /// <summary>
    /// Live windows, with the focused one on top. It holds windows only while Opened is true,
    /// because Close empties it.
    /// </summary>
    private Stack<UIBaseWindow> m_WindowsStack = new Stack<UIBaseWindow>();
    /// <summary>
    /// Windows waiting to be created. The second constructor and Close fill it, and Open empties
    /// it. Close pops from the top first, so the bottom window ends up on top here and is rebuilt
    /// first.
    /// </summary>
    private Stack<WindowProfile> m_ProfilesStack = new Stack<WindowProfile>();

    #endregion
	
	#region Constructors and Destructors
	
	public WindowsScreen()
	{
	}
	
	/// <summary>
	/// Queues one window to appear on the first Open; nothing is instantiated until then.
	/// </summary>
	public WindowsScreen(string windowName, object windowContext)
	{
		WindowProfile profile = new WindowProfile(windowName, windowContext);
		m_ProfilesStack.Push(profile);
	}
	
	#endregion
	
	#region Events
	
    public event Action<WindowsScreen> OnClose;
    public event Action<WindowsScreen> OnOpen;
    /// <summary>
    /// Raised only from OnWindowClosed, never when a window is opened.
    /// </summary>
    public event Action<WindowsScreen, int> OnWindowsCountChange;
    
    #endregion
	
	#region Properties
	
    public bool Opened { get; private set; }
    /// <summary>
    /// Adds both stacks. While the screen is opened the profile stack has been drained, and while
    /// it is closed the window stack has been, so this is the screen's window count in either
    /// state.
    /// </summary>
    public int WindowsCount { get { return m_WindowsStack.Count + m_ProfilesStack.Count; } }
    
    public UIBaseWindow ActiveWindow
    {
        get
        {
            if (m_WindowsStack.Count > 0)
            {
                return m_WindowsStack.Peek();
            }
            
            return null;
        }
    }
	
	#endregion
    
    public void Open()
    {
        if (Opened == false)
        {
            // Set before the profiles are replayed, because OpenWindow returns null while Opened
            // is false.
            Opened = true;
			
			while (m_ProfilesStack.Count > 0)
			{
				WindowProfile profile = m_ProfilesStack.Pop();
				// Popping restores the original order: a stack A, B with B on top was saved as B
				// and then A, so A is rebuilt first and B ends up on top again.
				OpenWindow(profile.m_Name, profile.m_Context, true);
			}
            
            if (OnOpen != null)
            {
                OnOpen(this);
            }
        }
    }
    
    public void Close()
    {
        if (Opened == true)
        {
            Opened = false;
            
            while (m_WindowsStack.Count > 0)
            {
                UIBaseWindow window = m_WindowsStack.Pop();
                // Unsubscribed first so that OnWindowClosed cannot react while this teardown runs.
                window.OnClose -= OnWindowClosed;

				// window.name matches the prefab name because InstantiateWindow sets it, so the
				// profile can load the same prefab again; GetContext supplies what Open will pass
				// back in.
				WindowProfile profile = new WindowProfile(window.name, window.GetContext());
				m_ProfilesStack.Push(profile);

                window.Defocus();
                window.Close();
                GameObject.Destroy(window.gameObject);
            }
            
            if (OnClose != null)
            {
                OnClose(this);
            }
        }
    }
    
    private void OnWindowClosed(UIBaseWindow w)
    {
        bool windowsCountChanged = false;
        
        // Only closed windows at the top are removed; a closed window further down stays until
        // every window above it has gone.
        while (m_WindowsStack.Count > 0 && m_WindowsStack.Peek().Opened == false)
        {
            UIBaseWindow window = m_WindowsStack.Pop();
            window.OnClose -= OnWindowClosed;
            GameObject.Destroy(window.gameObject);

            windowsCountChanged = true;
        }
        
        if (m_WindowsStack.Count > 0)
        {
			UIBaseWindow[] windows = m_WindowsStack.ToArray();
            UIBaseWindow newActiveWindow = m_WindowsStack.Peek();
            bool hudTopVisibility = true;
            bool hudBottomVisibility = true;
            bool hudLeftVisibility = true;

			// A HUD part stays visible only if no remaining window hides it; for example, if any
			// one window has HideTopHud set, the top HUD stays hidden.
			for (int i = 0; i < windows.Length; ++i)
			{
				hudTopVisibility = hudTopVisibility && !windows[i].HideTopHud;
				hudBottomVisibility = hudBottomVisibility && !windows[i].HideBottomHud;
				hudLeftVisibility = hudLeftVisibility && !windows[i].HideLeftHud;
			}
            
            GUIManager.Instance.SetTopHudVisibility(hudTopVisibility);
            GUIManager.Instance.SetBottomHudVisibility(hudBottomVisibility);
            GUIManager.Instance.SetLeftHudVisibility(hudLeftVisibility);
			
			// Blur depends only on the new top window, not on the whole stack.
			if (newActiveWindow.EnableBlur == true)
			{
				GUIManager.Instance.ShowBlur(!newActiveWindow.HideHud);
			}
			else
			{
				GUIManager.Instance.HideBlur();
			}
			
			Singleton<GlobalEventManager>.Instance.RiseEvent(GlobalEvent.ShowWindow, newActiveWindow);

            newActiveWindow.Focus();
        }
        
        // No event fires if nothing was popped; for example, a window below the top closing leaves
        // the count unchanged here.
        if (windowsCountChanged == true && OnWindowsCountChange != null)
        {
            OnWindowsCountChange(this, WindowsCount);
        }
    }
	
	public UIBaseWindow OpenWindow(string name, object context, bool widthBlur = true)
	{
		if (Opened == true)
		{
			// Computed before the push, so the first window gets BASE_LAYER exactly.
			float layer = BASE_LAYER + m_WindowsStack.Count * LAYER_STEP;

	        if (m_WindowsStack.Count > 0)
			{
	            m_WindowsStack.Peek().Defocus();
			}
	        
			UIBaseWindow window = InstantiateWindow(name);
			window.OnClose += OnWindowClosed;
	        
	        // The first window sets all three HUD parts outright. Windows stacked above it can
	        // only hide parts; they never show a part that a lower window hid.
	        if (m_WindowsStack.Count == 0)
			{
	            GUIManager.Instance.SetTopHudVisibility(!window.HideTopHud);
                GUIManager.Instance.SetBottomHudVisibility(!window.HideBottomHud);
                GUIManager.Instance.SetLeftHudVisibility(!window.HideLeftHud);
			}
			else
			{
                if (window.HideTopHud)
                {
					GUIManager.Instance.SetTopHudVisibility(!window.HideTopHud);
                }
                
                if (window.HideBottomHud)
                {
					GUIManager.Instance.SetBottomHudVisibility(!window.HideBottomHud);
                }

                if (window.HideLeftHud)
                {
					GUIManager.Instance.SetLeftHudVisibility(!window.HideLeftHud);
                }
			}
			
			if (window.EnableBlur == true)
			{
				GUIManager.Instance.ShowBlur(!window.HideHud);
			}
			else
			{
				GUIManager.Instance.HideBlur();
			}
	        
			// Pushed before Open and Focus, so ActiveWindow already returns this window while
			// those calls run.
			m_WindowsStack.Push(window);
	        window.Open(context, layer);
	        window.Focus();
			
			Singleton<GlobalEventManager>.Instance.RiseEvent(GlobalEvent.ShowWindow, window);
	        
	        return window;
		}
		
		// Windows cannot be opened while the screen is closed, so callers get null.
		return null;
	}
    
    private UIBaseWindow InstantiateWindow(string name)
    {
        GameObject window = null;

        // When the HideHud run option is on, the low-res variant is preferred.
        if (RunOptions.Container.HideHud.GetValue() == true)
        {
            window = LoadLowResWindow(name);
        }
        else
        {
            window = LoadCommonWindow(name);
        }
        
        GameObject go = UnityEngine.Object.Instantiate(window) as GameObject;
        // The instance takes the bare prefab name, which Close relies on when it saves the
        // profile.
        go.name = name;

        // Parented under the shared windows container and reset to the container's origin at unit
        // scale.
        go.transform.parent = WindowsManager.Instance.Container;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        UIBaseWindow comp = go.GetComponent<UIBaseWindow>();

        return comp;
    }

    private GameObject LoadCommonWindow(string name)
    {
        return Resources.Load(WindowsPath + name) as GameObject;
    }

    private GameObject LoadLowResWindow(string name)
    {
        GameObject go = Resources.Load(WindowsLowResPath + name) as GameObject;
        // A window with no low-res prefab falls back to the common one.
        if (go == null)
        {
            return LoadCommonWindow(name);
        }
        
        return go;
    }
	
	/// <summary>
	/// The name and context needed to recreate a window later.
	/// </summary>
	private struct WindowProfile
	{
        public string m_Name;
		public object m_Context;

		public WindowProfile(string name, object context)
		{
		    m_Name = name;
			m_Context = context;
		}
	}
}
