/*
 * Holds camera zoom constants: lower bound, upper bound and starting zoom for the city and terrain
 * cameras, in an iPhone set and a default set. It also holds an orthographic size and two settable
 * zoom vectors.
 */
using UnityEngine;

public class CameraOptions
{
	#region CONSTANTS

	public const float DEFAULT_ORTHO_SIZE = 768;

	// For iPhone
	public const float CITY_CAMERA_LOWER_BOUND_IPHONE = 0.65f;
	public const float CITY_CAMERA_UPPER_BOUND_IPHONE = 1f;
	public const float CITY_CAMERA_ZOOM_IPHONE = 0.75f;

	public const float TERRAIN_CAMERA_LOWER_BOUND_IPHONE = 0.5f;
	public const float TERRAIN_CAMERA_UPPER_BOUND_IPHONE = 1f;
	public const float TERRAIN_CAMERA_ZOOM_IPHONE = 0.5f;

	// For other platforms
	public const float CITY_CAMERA_LOWER_BOUND_DEFAULT = 1f;
	public const float CITY_CAMERA_UPPER_BOUND_DEFAULT = 1f;
	public const float CITY_CAMERA_ZOOM_DEFAULT = 1f;

	public const float TERRAIN_CAMERA_LOWER_BOUND_DEFAULT = 0.75f;
	public const float TERRAIN_CAMERA_UPPER_BOUND_DEFAULT = 1.25f;
	public const float TERRAIN_CAMERA_ZOOM_DEFAULT = 0.75f;
	#endregion

	#region PUBLIC PROPERTIES

	public Vector4 ZoomBounds { get; set; }
	public Vector2 StartZoom { get; set; }
	#endregion
}
