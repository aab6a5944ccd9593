// Stand-in for the Unity engine (not rebuilt): AsyncOperation, done when the engine has finished the work.
namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get { return isDone ? 1f : 0f; } }
	}
}
