using UnityEngine;

public class ScreenSize{
	
	/// <summary>
	/// Свойство возвращает масштабированную ширину экрана, рассчитаную по высоте экрана
	/// </summary>
	public static float width{
		
		get {

			float height = ScreenSize.TARGET_SCREEN_HEIGHT;
			// Width keeps the screen's aspect at a fixed height of 1536; a 1920x1080 screen gives
			// 1536 * 16/9 ≈ 2730.7.
			float aspect = (float)Screen.width / (float)Screen.height;
			return aspect * height ;
		}
	}
	
	public const float TARGET_SCREEN_HEIGHT = 1536;
	
	/// <summary>
	/// Свойство возвращает масштабированную высоту экрана
	/// </summary>
	public static float height{		
		get	{
			return TARGET_SCREEN_HEIGHT;
		}
	}
	
	public const float TARGET_ASPECT = 4f / 3f;

    public const float ANDROID_HIRES = 720;
    public const float ANDROID_MIN_DIAGONAL = 6.1f;
}
