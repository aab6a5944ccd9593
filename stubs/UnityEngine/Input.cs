// Stand-in for the Unity engine (not rebuilt): Input, a device with no touches, keys or mouse buttons down.
namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition => Vector3.zero;
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];

		public static Touch GetTouch(int index) => touches[index];
		public static bool GetMouseButton(int button) => false;
		public static bool GetKeyDown(KeyCode key) => false;
		public static float GetAxis(string axisName) => 0f;
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27 }

	public static class TouchScreenKeyboard
	{
		public static bool visible => false;
	}
}
