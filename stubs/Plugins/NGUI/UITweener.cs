// Stand-in for NGUI (not rebuilt): the base of the tweens: runs from 0 to 1 (or back) over
// `duration` seconds after `delay` on the player loop, then disables itself and calls onFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public delegate void OnFinished(UITweener tween);

	public float delay;
	public float duration = 1f;
	public OnFinished onFinished;

	float mFactor;
	float mDirection = 1f;
	float mWait;
	bool mStarted;

	void Update()
	{
		float dt = Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mWait = delay;
		}
		if (mWait > 0f)
		{
			mWait -= dt;
			if (mWait > 0f) return;
			dt = -mWait;
		}
		mFactor += duration > 0f ? mDirection * dt / duration : mDirection;
		bool finished = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
		mFactor = Mathf.Clamp01(mFactor);
		OnUpdate(mFactor, finished);
		if (finished)
		{
			enabled = false;
			if (onFinished != null) onFinished(this);
		}
	}

	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		enabled = true;
	}

	// Back to the start of the current direction; the delay runs again.
	public void Reset()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		OnUpdate(mFactor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}
}
