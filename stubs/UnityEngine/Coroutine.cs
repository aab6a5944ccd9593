// Stand-in for the Unity engine (not rebuilt): Coroutine, a running routine of a MonoBehaviour.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Name;
		internal object m_Wait;
		internal int m_Frame;
		internal float m_Until;
		internal bool m_Done;
	}
}
