// Stand-in for HOTween (not rebuilt): Holoville.HOTween tweens of named properties, run on the DOTween stand-in's player loop.
using System;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using UnityEngine;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal readonly List<KeyValuePair<string, object>> m_Props = new List<KeyValuePair<string, object>>();
		internal float m_Delay;
		internal Action m_OnStart, m_OnComplete;

		public TweenParms Prop(string p_propName, object p_endVal) { m_Props.Add(new KeyValuePair<string, object>(p_propName, p_endVal)); return this; }
		public TweenParms Delay(float p_delay) { m_Delay = p_delay; return this; }
		public TweenParms OnStart(Action p_function) { m_OnStart = p_function; return this; }
		public TweenParms OnComplete(Action p_function) { m_OnComplete = p_function; return this; }
	}

	public class Tweener
	{
		internal DG.Tweening.Tweener m_Tween;

		public void Kill() => m_Tween.Kill();
	}

	public static class HOTween
	{
		public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
		{
			var setters = new List<Action<float>>();
			DG.Tweening.Tweener tween = DOTween.To(() =>
			{
				setters.Clear();
				foreach (KeyValuePair<string, object> prop in p_parms.m_Props)
				{
					setters.Add(Setter(p_target, prop.Key, prop.Value));
				}
				p_parms.m_OnStart?.Invoke();
				return 0f;
			}, e => setters.ForEach(s => s(e)), 1f, p_duration).SetDelay(p_parms.m_Delay); // default ease: OutQuad, as HOTween's
			if (p_parms.m_OnComplete != null)
			{
				tween.OnComplete(() => p_parms.m_OnComplete());
			}
			return new Tweener { m_Tween = tween };
		}

		private static Action<float> Setter(object target, string name, object end)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			PropertyInfo p = target.GetType().GetProperty(name, flags);
			FieldInfo f = p == null ? target.GetType().GetField(name, flags) : null;
			if (p == null && f == null)
			{
				throw new ArgumentException("HOTween: no property or field " + name + " on " + target.GetType().Name);
			}
			Action<object> set = v => { if (p != null) p.SetValue(target, v); else f.SetValue(target, v); };
			object start = p != null ? p.GetValue(target) : f.GetValue(target);
			if (start is Vector3 a && end is Vector3 b)
			{
				return e => set(a + (b - a) * e);
			}
			float from = Convert.ToSingle(start), to = Convert.ToSingle(end);
			return e => set(from + (to - from) * e);
		}
	}
}
