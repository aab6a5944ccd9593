// Stand-in for DOTween (not rebuilt): DG.Tweening tweens that move their values over time on the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T pNewValue);

	public enum Ease { Unset, Linear, InQuad, InOutSine, InBounce }
	public enum UpdateType { Normal, Late, Fixed }
	public enum LogBehaviour { Default, Verbose, ErrorsOnly }

	public abstract class Tween
	{
		public object target;
		public object id;
		public TweenCallback onUpdate;
		public TweenCallback onComplete;
		public TweenCallback onKill;
		internal float m_Delay, m_Duration, m_Elapsed;
		internal Ease m_Ease = Ease.Unset;
		internal AnimationCurve m_Curve;
		internal bool m_Independent, m_Started, m_Completed, m_From;
		internal bool m_Active = true;

		internal abstract void Startup();
		internal abstract void Apply(float eased);
		internal virtual void MakeFrom() { }

		internal float Eased(float t)
		{
			if (m_Curve != null)
			{
				return m_Curve.Evaluate(t);
			}
			switch (m_Ease)
			{
				case Ease.Linear: return t;
				case Ease.InQuad: return t * t;
				case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
				case Ease.InBounce: return 1f - Bounce(1f - t);
				default: return t * (2f - t); // Unset is DOTween's default OutQuad
			}
		}

		private static float Bounce(float t)
		{
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}

		internal void Step(float dt)
		{
			if (!m_Active)
			{
				return;
			}
			if (m_Independent && Time.timeScale > 0f)
			{
				dt /= Time.timeScale;
			}
			m_Elapsed += dt;
			if (m_Elapsed < m_Delay)
			{
				return;
			}
			EnsureStarted();
			float t = m_Duration > 0f ? Mathf.Clamp01((m_Elapsed - m_Delay) / m_Duration) : 1f;
			Apply(Eased(t));
			DOTween.Invoke(onUpdate);
			if (t >= 1f)
			{
				DoComplete();
			}
		}

		internal void EnsureStarted()
		{
			if (!m_Started)
			{
				m_Started = true;
				Startup();
			}
		}

		internal void DoComplete()
		{
			if (!m_Active || m_Completed)
			{
				return;
			}
			EnsureStarted();
			Apply(Eased(1f));
			m_Completed = true;
			DOTween.Invoke(onComplete);
			DoKill();
		}

		internal void DoKill()
		{
			if (!m_Active)
			{
				return;
			}
			m_Active = false;
			DOTween.s_Tweens.Remove(this);
			DOTween.Invoke(onKill);
		}
	}

	public abstract class Tweener : Tween
	{
	}

	internal sealed class TweenerCore<T> : Tweener
	{
		private readonly DOGetter<T> m_Getter;
		private readonly DOSetter<T> m_Setter;
		private readonly Func<T, T, float, T> m_Lerp;
		private T m_Start, m_End;

		internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
		{
			m_Getter = getter;
			m_Setter = setter;
			m_End = endValue;
			m_Duration = duration;
			m_Lerp = lerp;
		}

		internal override void Startup()
		{
			if (!m_From)
			{
				m_Start = m_Getter();
			}
		}

		internal override void Apply(float eased) => m_Setter(m_Lerp(m_Start, m_End, eased));

		internal override void MakeFrom()
		{
			T current = m_Getter();
			m_From = true;
			m_Start = m_End;
			m_End = current;
			m_Setter(m_Start);
		}
	}

	public static class DOTween
	{
		public static bool useSafeMode = true;
		public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;
		internal static readonly List<Tween> s_Tweens = new List<Tween>();
		private static DOTweenComponent s_Runner;

		public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
		{
			if (useSafeMode.HasValue)
			{
				DOTween.useSafeMode = useSafeMode.Value;
			}
			if (logBehaviour.HasValue)
			{
				DOTween.logBehaviour = logBehaviour.Value;
			}
			Runner();
		}

		internal static DOTweenComponent Runner()
		{
			if (s_Runner == null)
			{
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_Runner = go.AddComponent<DOTweenComponent>();
			}
			return s_Runner;
		}

		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
			Add(new TweenerCore<float>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e));

		public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
			Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, e) => a + (b - a) * e));

		internal static Tweener Add(Tweener t)
		{
			Runner();
			s_Tweens.Add(t);
			return t;
		}

		private static List<Tween> Matching(object targetOrId) =>
			s_Tweens.FindAll(t => t.m_Active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)));

		public static int Kill(object targetOrId, bool complete = false)
		{
			List<Tween> list = Matching(targetOrId);
			foreach (Tween t in list)
			{
				if (complete)
				{
					t.DoComplete();
				}
				t.DoKill();
			}
			return list.Count;
		}

		public static int Complete(object targetOrId, bool withCallbacks = false)
		{
			List<Tween> list = Matching(targetOrId);
			list.ForEach(t => t.DoComplete());
			return list.Count;
		}

		public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false) => Matching(targetOrId).Count > 0;

		public static void Clear(bool destroy = false)
		{
			foreach (Tween t in s_Tweens)
			{
				t.m_Active = false;
			}
			s_Tweens.Clear();
			if (destroy && s_Runner != null)
			{
				UnityEngine.Object.Destroy(s_Runner.gameObject);
				s_Runner = null;
			}
		}

		internal static void Update(float dt)
		{
			foreach (Tween t in s_Tweens.ToArray())
			{
				if (t.target is UnityEngine.Object o && o == null)
				{
					t.DoKill();
					continue;
				}
				try
				{
					t.Step(dt);
				}
				catch (Exception e) when (useSafeMode)
				{
					if (logBehaviour != LogBehaviour.ErrorsOnly)
					{
						Debug.LogWarning("DOTween safe mode: " + e.Message);
					}
					t.DoKill();
				}
			}
		}

		internal static void Invoke(TweenCallback callback)
		{
			if (callback == null)
			{
				return;
			}
			if (!useSafeMode)
			{
				callback();
				return;
			}
			try
			{
				callback();
			}
			catch (Exception e)
			{
				Debug.LogError("DOTween callback error: " + e);
			}
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
			DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration).SetTarget(target);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
			DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).SetTarget(target);

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
		{
			Vector3 start = Vector3.zero, delta = Vector3.zero;
			return DOTween.To(() =>
			{
				start = target.localRotation.eulerAngles;
				delta = new Vector3(Turn(start.x, endValue.x), Turn(start.y, endValue.y), Turn(start.z, endValue.z));
				return 0f;
			}, e => target.localRotation = Quaternion.Euler(start + delta * e), 1f, duration).SetTarget(target);
		}

		private static float Turn(float from, float to)
		{
			float d = Mathf.Repeat(to - from, 360f);
			return d > 180f ? d - 360f : d;
		}

		public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);
	}
}

namespace DG.Tweening.Core
{
	public class DOTweenComponent : MonoBehaviour
	{
		private void Update()
		{
			DOTween.Update(Time.deltaTime);
		}
	}
}

// The game calls these on tweens also from files that do not import DG.Tweening: they are reachable from everywhere.
public static class TweenSettingsExtensions
{
	public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.m_Ease = ease; t.m_Curve = null; return t; }
	public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.m_Curve = curve; return t; }
	public static T SetDelay<T>(this T t, float delay) where T : Tween { t.m_Delay = delay; return t; }
	public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target; return t; }
	public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
	public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween { t.m_Independent = isIndependentUpdate; return t; }

	public static T SetAs<T>(this T t, Tween asTween) where T : Tween
	{
		t.target = asTween.target;
		t.id = asTween.id;
		t.m_Delay = asTween.m_Delay;
		t.m_Ease = asTween.m_Ease;
		t.m_Curve = asTween.m_Curve;
		t.m_Independent = asTween.m_Independent;
		t.onUpdate = asTween.onUpdate;
		t.onComplete = asTween.onComplete;
		t.onKill = asTween.onKill;
		return t;
	}

	public static T From<T>(this T t) where T : Tweener
	{
		if (t.m_Active && !t.m_Started)
		{
			t.MakeFrom();
		}
		return t;
	}
}

public static class TweenExtensions
{
	public static void Kill(this Tween t, bool complete = false)
	{
		if (t == null)
		{
			return;
		}
		if (complete)
		{
			t.DoComplete();
		}
		t.DoKill();
	}

	public static void Complete(this Tween t)
	{
		if (t != null)
		{
			t.DoComplete();
		}
	}

	public static bool IsActive(this Tween t) => t != null && t.m_Active;

	public static bool IsPlaying(this Tween t) => t != null && t.m_Active && !t.m_Completed;

	public static YieldInstruction WaitForCompletion(this Tween t) => DOTween.Runner().StartCoroutine(WaitFor(t));

	private static IEnumerator WaitFor(Tween t)
	{
		while (t.m_Active && !t.m_Completed)
		{
			yield return null;
		}
	}
}
