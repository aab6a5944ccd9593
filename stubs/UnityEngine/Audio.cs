// Stand-in for the Unity engine (not rebuilt): audio (nothing plays), particles (nothing drawn), physics (no colliders are hit).
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioListener : Behaviour { }

	public class ParticleSystem : Component
	{
		public bool enableEmission { get; set; } = true;

		public void Play() { }
		public void Stop() { }
		public void Clear() { }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { hitInfo = default; return false; }
	}
}
