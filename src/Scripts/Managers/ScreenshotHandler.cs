using System.Collections;
using UnityEngine;

/// Takes a picture of the screen for the screenshot window.
public class ScreenshotHandler
{
	public Texture2D m_texture;

	public IEnumerator TakeScreenshot()
	{
		yield return new WaitForEndOfFrame();
		m_texture = new Texture2D(Screen.width, Screen.height);
		m_texture.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
		m_texture.Apply();
		WindowsManager.Instance.OpenWindow("UIScreenshotWindow");
	}
}
