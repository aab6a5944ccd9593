// Stand-in for the Unity engine (not rebuilt): Input, a device with no touches or keys down; mouse button 0 is down
// while the host taps (Engine.Touching).
namespace UnityEngine
{
	public static class Input
	{
		public static Vector3 mousePosition => Vector3.zero;
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];

		public static Touch GetTouch(int index) => touches[index];
		public static bool GetMouseButton(int button) => button == 0 && Engine.Touching;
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
