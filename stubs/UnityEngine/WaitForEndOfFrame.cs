// Stand-in for the Unity engine (not rebuilt): WaitForEndOfFrame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
