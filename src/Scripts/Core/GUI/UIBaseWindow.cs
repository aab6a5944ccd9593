using System;
using UnityEngine;

public class UIBaseWindow : MonoBehaviour
{
	public event Action<UIBaseWindow> OnClose;

	public event Action<UIBaseWindow> OnChange;

	[SerializeField]
	private bool m_HideTopHud;

	[SerializeField]
	private bool m_HideBottomHud;

	[SerializeField]
	private bool m_HideLeftHud;

	[SerializeField]
	private bool m_HideHud;

	[SerializeField]
	private bool m_EnableBlur;

	[SerializeField]
	protected UIWindowCamera m_WindowCamera;

	private WindowState m_State = WindowState.Initializing;

	private bool m_InputLocked;

	public WindowState State { get { return m_State; } }

	public object WindowContext { get; set; }

	public float Layer { get; set; }

	public int ScreenNumber { get; set; }

	public bool HideTopHud { get { return m_HideTopHud; } }

	public bool HideBottomHud { get { return m_HideBottomHud; } }

	public bool HideLeftHud { get { return m_HideLeftHud; } }

	public bool HideHud { get { return m_HideHud; } }

	public bool EnableBlur { get { return m_EnableBlur; } }

	public bool Opened { get { return m_State == WindowState.Opened || m_State == WindowState.OpenedAndFocused; } }

	public Camera WindowCamera
	{
		get
		{
			if (m_WindowCamera == null)
			{
				m_WindowCamera = GetComponentInChildren<UIWindowCamera>();
			}
			return m_WindowCamera != null ? m_WindowCamera.GetComponent<Camera>() : GetComponentInChildren<Camera>();
		}
	}

	public virtual object GetContext()
	{
		return WindowContext;
	}

	public void Open(object context, float layer)
	{
		WindowContext = context;
		Layer = layer;
		Open();
	}

	public void Open()
	{
		if (m_State != WindowState.Initializing)
		{
			return;
		}
		m_State = WindowState.Opened;
		OnOpened(WindowContext);
		PlaySoundOnOpen();
	}

	public void Close()
	{
		if (!Opened)
		{
			return;
		}
		bool focused = m_State == WindowState.OpenedAndFocused;
		m_State = WindowState.Closed;
		if (focused)
		{
			OnDefocused();
		}
		SetInputActive(true);
		OnClosed();
		if (OnClose != null)
		{
			OnClose(this);
		}
		if (OnChange != null)
		{
			OnChange(this);
		}
	}

	public void Focus()
	{
		if (m_State != WindowState.Opened)
		{
			return;
		}
		m_State = WindowState.OpenedAndFocused;
		OnFocused();
	}

	public void Defocus()
	{
		if (m_State != WindowState.OpenedAndFocused)
		{
			return;
		}
		m_State = WindowState.Opened;
		OnDefocused();
	}

	public void SetCameraActive(bool active)
	{
		if (WindowCamera != null)
		{
			WindowCamera.enabled = active;
		}
	}

	// While inactive, the window takes no input (through GUIManager's windows lock).
	public void SetInputActive(bool active)
	{
		if (m_InputLocked == active && GUIManager.Instance != null)
		{
			m_InputLocked = !active;
			if (active)
			{
				GUIManager.Instance.WindowsInputLock.Deactivate();
			}
			else
			{
				GUIManager.Instance.WindowsInputLock.Activate();
			}
		}
	}

	public virtual GameObject LocateWidget(string tag)
	{
		Transform widget = FindChild(transform, tag);
		return widget != null ? widget.gameObject : null;
	}

	private static Transform FindChild(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindChild(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	protected virtual void OnOpened(object context)
	{
	}

	protected virtual void OnClosed()
	{
	}

	protected virtual void OnFocused()
	{
	}

	protected virtual void OnDefocused()
	{
	}

	protected virtual void PlaySoundOnOpen()
	{
	}
}
