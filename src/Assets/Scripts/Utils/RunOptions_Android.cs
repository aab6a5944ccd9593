/*
 * Declares display options per platform. The abstract base gives each option a RunProperty with a
 * default, and each subclass constructor overrides values for the platforms it lists. Field
 * initializers run when a container is constructed. At that moment two defaults read the screen,
 * and each RunProperty captures the current platform. Readers call GetValue, which returns the
 * override for the captured platform if one exists, otherwise the default.
 */
using UnityEngine;

public abstract class RunOptionsContainer
{
	#region PROPERTIES

	public RunProperty<bool> ShowForest = new RunProperty<bool>(true);
	public RunProperty<bool> ShowWater = new RunProperty<bool>(true);

	public RunProperty<bool> ShowCloudShadows = new RunProperty<bool>(true);
	public RunProperty<bool> PlayWindowAnimation = new RunProperty<bool>(true);
	public RunProperty<bool> AnimatedCharacters = new RunProperty<bool>(true);
	/// <summary>
	/// True when the aspect ratio is more than 0.01 away from 4:3. 1920x1080 gives 1.778, which
	/// differs by 0.444, so the result is true. 1024x768 gives exactly 1.333, so the result is
	/// false.
	/// </summary>
	public RunProperty<bool> ShowCityBorder = new RunProperty<bool>(Mathf.Abs(4.0f / 3.0f - (float)Screen.width / (float)Screen.height) > 0.01f);

	public RunProperty<float> ShieldScale = new RunProperty<float>(1f);
	public RunProperty<float> WindowScale = new RunProperty<float>(1f);
	public RunProperty<float> HUDScale = new RunProperty<float>(1f);
	public RunProperty<float> HUDBottomCenterScale = new RunProperty<float>(1f);

	public RunProperty<bool> ZoomCity = new RunProperty<bool>(false);
	public RunProperty<bool> UseHover = new RunProperty<bool>(false);

	/// <summary>
	/// Hidden by default on screens 1080 pixels high or less.
	/// </summary>
	public RunProperty<bool> HideHud = new RunProperty<bool>(Screen.height <= 1080);

	public RunProperty<bool> UseCustomWindowScale = new RunProperty<bool>(false);

	public RunProperty<Vector2> CityCameraZoomBounds = new RunProperty<Vector2>(new Vector2(CameraOptions.CITY_CAMERA_LOWER_BOUND_DEFAULT, CameraOptions.CITY_CAMERA_UPPER_BOUND_DEFAULT));
	public RunProperty<Vector2> TerrainCameraZoomBounds = new RunProperty<Vector2>(new Vector2(CameraOptions.TERRAIN_CAMERA_LOWER_BOUND_DEFAULT, CameraOptions.TERRAIN_CAMERA_UPPER_BOUND_DEFAULT));
	/// <summary>
	/// Unlike the bound vectors, which hold lower in x and upper in y, this vector holds the
	/// terrain start zoom in x and the city start zoom in y.
	/// </summary>
	public RunProperty<Vector2> InitialCameraZoom = new RunProperty<Vector2>(new Vector2(CameraOptions.TERRAIN_CAMERA_ZOOM_DEFAULT, CameraOptions.CITY_CAMERA_ZOOM_DEFAULT));
	#endregion
}

public class RunOptionsContainerIOS : RunOptionsContainer
{
	public RunOptionsContainerIOS()
	{
		HideHud.SetValue(true, RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);

		ShowForest.SetValue(false, RunPlatform.iPhone4);
		ShowWater.SetValue(false, RunPlatform.iPhone4);

		ShowCloudShadows.SetValue(false, RunPlatform.iPhone4, RunPlatform.iPad2Gen);
		PlayWindowAnimation.SetValue(false, RunPlatform.iPhone4, RunPlatform.iPad2Gen);
		AnimatedCharacters.SetValue(false, RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPad2Gen, RunPlatform.iPad3Gen, RunPlatform.iPad4Gen);
		ShowCityBorder.SetValue(true, RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);

		ShieldScale.SetValue(1.5f, RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);
		WindowScale.SetValue(1.2f, RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);
		HUDScale.SetValue(1.3f, RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);

		// This takes two calls because SetValue assigns one value per call: iPhone4 gets 1.1 and
		// the later models get 1.3.
		HUDBottomCenterScale.SetValue(1.1f, RunPlatform.iPhone4);
		HUDBottomCenterScale.SetValue(1.3f, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);

		ZoomCity.SetValue(true, RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);

		UseCustomWindowScale.SetValue(true, RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);

		// The iPhone-class bounds are 0.65 to 1 for the city and 0.5 to 1 for the terrain, with a
		// start zoom of (0.5, 0.75).
		CityCameraZoomBounds.SetValue(new Vector2(
		                              	CameraOptions.CITY_CAMERA_LOWER_BOUND_IPHONE,
		                              	CameraOptions.CITY_CAMERA_UPPER_BOUND_IPHONE
		                              ), RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);

		TerrainCameraZoomBounds.SetValue(new Vector2(
		                                 	CameraOptions.TERRAIN_CAMERA_LOWER_BOUND_IPHONE,
		                                 	CameraOptions.TERRAIN_CAMERA_UPPER_BOUND_IPHONE
		                                 ), RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);

		InitialCameraZoom.SetValue(new Vector2(
		                           	CameraOptions.TERRAIN_CAMERA_ZOOM_IPHONE,
		                           	CameraOptions.CITY_CAMERA_ZOOM_IPHONE
		                           ), RunPlatform.iPhone4, RunPlatform.iPhone5, RunPlatform.iPhone6AndFurther);
	}
}

/// <summary>
/// Adds no overrides, so every option keeps the base default.
/// </summary>
public class RunOptionsContainerStandalone : RunOptionsContainer
{
	public RunOptionsContainerStandalone()
	{

	}
}

public class RunOptionsContainerWindows : RunOptionsContainer
{
	public RunOptionsContainerWindows()
	{
		// WindowsPhone also appears in the next call, which overwrites this value with false. Only
		// WindowsStore_x86 keeps the screen-height test, which is true at 720 pixels high or more.
		ShowForest.SetValue(Screen.height >= 720f, RunPlatform.WindowsPhone, RunPlatform.WindowsStore_x86);
		ShowForest.SetValue(false, RunPlatform.WindowsPhone, RunPlatform.WindowsStore_ARM);

		ShowWater.SetValue(true, RunPlatform.WindowsPhone, RunPlatform.WindowsStore_x86);

		ShieldScale.SetValue(1.5f, RunPlatform.WindowsPhone);

		AnimatedCharacters.SetValue(false, RunPlatform.WindowsPhone, RunPlatform.WindowsStore_ARM);

		ShowCloudShadows.SetValue(false, RunPlatform.WindowsPhone, RunPlatform.WindowsStore_ARM);
		WindowScale.SetValue(1.2f, RunPlatform.WindowsPhone);

		HUDScale.SetValue(1.3f, RunPlatform.WindowsPhone);

		ZoomCity.SetValue(true, RunPlatform.WindowsPhone, RunPlatform.WindowsStore_x86, RunPlatform.WindowsStore_ARM);

		UseHover.SetValue(true, RunPlatform.WindowsStore_x86, RunPlatform.WindowsStore_ARM);

		UseCustomWindowScale.SetValue(true, RunPlatform.WindowsPhone);

		// All three Windows platforms take the iPhone city bounds. Only WindowsPhone takes the
		// iPhone terrain bounds and start zoom, so the store platforms keep terrain bounds of 0.75
		// to 1.25 and a start zoom of (0.75, 1).
		CityCameraZoomBounds.SetValue(new Vector2(
		                              	CameraOptions.CITY_CAMERA_LOWER_BOUND_IPHONE,
		                              	CameraOptions.CITY_CAMERA_UPPER_BOUND_IPHONE
		                              ), RunPlatform.WindowsPhone, RunPlatform.WindowsStore_x86, RunPlatform.WindowsStore_ARM);

		TerrainCameraZoomBounds.SetValue(new Vector2(
		                                 	CameraOptions.TERRAIN_CAMERA_LOWER_BOUND_IPHONE,
		                                 	CameraOptions.TERRAIN_CAMERA_UPPER_BOUND_IPHONE
		                                 ), RunPlatform.WindowsPhone);

		InitialCameraZoom.SetValue(new Vector2(
		                           	CameraOptions.TERRAIN_CAMERA_ZOOM_IPHONE,
		                           	CameraOptions.CITY_CAMERA_ZOOM_IPHONE
		                           ), RunPlatform.WindowsPhone);
	}
}
