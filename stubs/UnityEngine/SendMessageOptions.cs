// Stand-in for the Unity engine (not rebuilt): SendMessageOptions.
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
