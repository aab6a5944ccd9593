// Stand-in for the Unity engine (not rebuilt): Behaviour, a component that can be enabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { if (m_Enabled == value) return; m_Enabled = value; Refresh(); } }
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }

		internal virtual void Refresh() { }
	}
}
