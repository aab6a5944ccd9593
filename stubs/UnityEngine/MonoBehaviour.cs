// Stand-in for the Unity engine (not rebuilt): MonoBehaviour (lifecycle messages, coroutines, Invoke).
using System.Collections;
using System.Linq;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started, m_On;

		// Sends Awake when the object first becomes live, then OnEnable/OnDisable as the state changes.
		internal override void Refresh()
		{
			if (m_Destroyed || m_GameObject == null) return;
			if (!m_Awoken && m_GameObject.activeInHierarchy)
			{
				m_Awoken = true;
				Engine.s_Behaviours.Add(this);
				Engine.Message(this, "Awake");
				if (m_Destroyed) return;
			}
			bool live = m_GameObject.activeInHierarchy, on = live && enabled;
			if (on == m_On) return;
			m_On = on;
			Engine.Message(this, on ? "OnEnable" : "OnDisable");
			if (!live) StopAllCoroutines();
		}

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Engine.FindMethods(GetType(), methodName).FirstOrDefault(x => x.GetParameters().Length == (value == null ? 0 : 1));
			return m == null ? null : Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, value == null ? null : new[] { value }), methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.m_Owner == this && c.m_Name == methodName); }
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.m_Owner == this && c.m_Routine == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(c => c == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(c => c.m_Owner == this); }

		public void Invoke(string methodName, float time) { Engine.s_Invokes.Add((this, methodName, Time.time + time)); }
	}
}
