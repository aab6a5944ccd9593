using UnityEngine;

public class RunOptionsContainerAndroid : RunOptionsContainer
{
	public RunOptionsContainerAndroid()
	{
		ShowForest.SetValue(false, RunPlatform.AndroidLD);
		ShowWater.SetValue(false, RunPlatform.AndroidLD);
		ShowCloudShadows.SetValue(false, RunPlatform.AndroidLD);
		PlayWindowAnimation.SetValue(false, RunPlatform.AndroidLD);
		AnimatedCharacters.SetValue(false, RunPlatform.AndroidLD);

		HideHud.SetValue(true, RunPlatform.AndroidHDBig);
		ShowCityBorder.SetValue(true, RunPlatform.AndroidHDBig);
		ShieldScale.SetValue(1.5f, RunPlatform.AndroidHDBig);
		WindowScale.SetValue(1.2f, RunPlatform.AndroidHDBig);
		HUDScale.SetValue(1.3f, RunPlatform.AndroidHDBig);
		HUDBottomCenterScale.SetValue(1.3f, RunPlatform.AndroidHDBig);
		ZoomCity.SetValue(true, RunPlatform.AndroidHDBig);
		UseCustomWindowScale.SetValue(true, RunPlatform.AndroidHDBig);

		CityCameraZoomBounds.SetValue(new Vector2(CameraOptions.CITY_CAMERA_LOWER_BOUND_IPHONE, CameraOptions.CITY_CAMERA_UPPER_BOUND_IPHONE), RunPlatform.AndroidHDBig);
		TerrainCameraZoomBounds.SetValue(new Vector2(CameraOptions.TERRAIN_CAMERA_LOWER_BOUND_IPHONE, CameraOptions.TERRAIN_CAMERA_UPPER_BOUND_IPHONE), RunPlatform.AndroidHDBig);
		InitialCameraZoom.SetValue(new Vector2(CameraOptions.TERRAIN_CAMERA_ZOOM_IPHONE, CameraOptions.CITY_CAMERA_ZOOM_IPHONE), RunPlatform.AndroidHDBig);
	}
}
