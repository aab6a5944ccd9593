// Stand-in for the Unity engine (not rebuilt): Camera, a plain orthographic mapping between the world and the Screen (draws nothing).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public RenderTexture targetTexture { get; set; }

		// Screen pixels per world unit, and the screen point of the camera's centre.
		float Scale => Screen.height / (2f * orthographicSize);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(Screen.width / 2f + local.x * Scale, Screen.height / 2f + local.y * Scale, local.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			var local = new Vector3((position.x - Screen.width / 2f) / Scale, (position.y - Screen.height / 2f) / Scale, position.z);
			return transform.position + transform.rotation * local;
		}

		public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, 0f)), transform.rotation * Vector3.forward);
	}
}
