// Stand-in for the Unity engine (not rebuilt): Animation and AnimationState (values kept, nothing moves), AnimationCurve (evaluated as Unity does).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_States = new Dictionary<string, AnimationState>();

		public AnimationState this[string name] => m_States.TryGetValue(name, out AnimationState s) ? s : m_States[name] = new AnimationState();

		public bool Play() => false;
		public bool Play(string animation) => false;
		public void Stop() { }
		public void Stop(string name) { }
		public IEnumerator GetEnumerator() => m_States.Values.GetEnumerator();
	}

	public class AnimationState
	{
		public float normalizedTime { get; set; }
		public float speed { get; set; } = 1f;
	}

	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value) { this.time = time; this.value = value; }
	}

	public class AnimationCurve
	{
		readonly Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { m_Keys = keys; }

		// Keys made from (time, value) have flat tangents: Hermite between them is a smoothstep; clamped outside.
		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			for (int i = 1; i < m_Keys.Length; i++)
			{
				if (time > m_Keys[i].time) continue;
				Keyframe a = m_Keys[i - 1], b = m_Keys[i];
				float t = (time - a.time) / (b.time - a.time);
				return a.value + (b.value - a.value) * t * t * (3f - 2f * t);
			}
			return m_Keys[m_Keys.Length - 1].value;
		}
	}
}
