// Stand-in for NGUI (not rebuilt): the input camera. The host sends clicks as messages itself, so
// the state of the touch in progress is only kept here.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
	}

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;
	public static RaycastHit lastHit;
	public static GameObject fallThrough;
}
