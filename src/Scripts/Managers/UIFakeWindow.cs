using UnityEngine;

// A stand-in picture of a window on the fake-window camera; it goes away when the window closes.
public class UIFakeWindow : MonoBehaviour
{
	public UIBaseWindow Window { get; private set; }

	public void Initialize(UIBaseWindow window)
	{
		Window = window;
		name = "Fake" + window.name;
		window.OnClose += OnWindowClose;
	}

	private void OnWindowClose(UIBaseWindow window)
	{
		window.OnClose -= OnWindowClose;
		Destroy(gameObject);
	}
}
