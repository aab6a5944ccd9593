// Stand-in for the Unity engine (not rebuilt): YieldInstruction, the base of what a coroutine waits on.
namespace UnityEngine
{
	public class YieldInstruction { }
}
