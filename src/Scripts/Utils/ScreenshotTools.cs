/*
 * Encodes a texture as a JPEG in the persistent data folder, then hands that same file to an
 * Android gallery helper or to Facebook sharing. SaveScreenshot has to run before either send
 * method. Each send method does nothing when the file is absent. When the file exists, it raises
 * its static event after handing the file off.
 */
using System;
using Drameren.WindowsPlugin;
using UnityEngine;

public class ScreenshotTools
{
	public static event Action SaveScreenshotToGallery;

	public static event Action SaveScreenshotToFacebook;

	public static void SendScreenshotToGallery()
	{
		string text = Application.persistentDataPath + "/screenshot.jpg";
		if (ServicesContainer.File.Exists(text))
		{
			try
			{
				// A failed Android call is only logged, and the gallery event below still fires.
				AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.talritec.drameren.tools.Tools");
				androidJavaClass.CallStatic("copyToGallery", new object[]
				{
					text
				});
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			if (ScreenshotTools.SaveScreenshotToGallery != null)
			{
				ScreenshotTools.SaveScreenshotToGallery();
			}
		}
	}

	public static void SendScreenshotToFacebook()
	{
		string text = Application.persistentDataPath + "/screenshot.jpg";
		if (ServicesContainer.File.Exists(text))
		{
			FacebookManager.Instance.SharePhoto(text);
			if (ScreenshotTools.SaveScreenshotToFacebook != null)
			{
				ScreenshotTools.SaveScreenshotToFacebook();
			}
		}
	}

	public static void SaveScreenshot(Texture2D texture, float quality)
	{
		if (texture != null)
		{
			string text = Application.persistentDataPath + "/screenshot.jpg";
			if (ServicesContainer.File.Exists(text))
			{
				ServicesContainer.File.Delete(text);
			}
			// Quality goes straight to the encoder; a null texture is logged instead of written.
			JPGEncoder jPGEncoder = new JPGEncoder(texture, quality);
			jPGEncoder.doEncoding();
			ServicesContainer.File.WriteAllBytes(text, jPGEncoder.GetBytes());
		}
		else
		{
			Debug.LogError("JPGScreenshot: trying to encode null texture");
		}
	}
}
