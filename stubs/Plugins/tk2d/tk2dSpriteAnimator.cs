// Stand-in for 2D Toolkit (not rebuilt): sprite animations whose clips play over their frames on the player loop.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public bool triggerEvent;
	public string eventInfo = "";
	public int eventInt;
	public float eventFloat;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, LoopSection, Once, PingPong, Single }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public int loopStart;
	public WrapMode wrapMode = WrapMode.Loop;

	public tk2dSpriteAnimationFrame GetFrame(int frame) => frames[frame];

	internal int Map(int time)
	{
		int n = frames.Length;
		switch (wrapMode)
		{
			case WrapMode.Loop:
				return time % n;
			case WrapMode.LoopSection:
				int start = Mathf.Clamp(loopStart, 0, n - 1);
				return time < start ? time : start + (time - start) % (n - start);
			case WrapMode.PingPong:
				int period = Math.Max(1, 2 * n - 2);
				time %= period;
				return time < n ? time : period - time;
			default:
				return Math.Min(time, n - 1);
		}
	}
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public int GetClipIdByName(string name) => Array.FindIndex(clips, c => c != null && c.name == name);
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField] private tk2dSpriteAnimation library;
	[SerializeField] private int defaultClipId;
	public bool playAutomatically;
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	private tk2dSpriteAnimationClip m_Clip;
	private float m_ClipTime;
	private bool m_Playing;

	public tk2dSpriteAnimationClip DefaultClip =>
		library != null && defaultClipId >= 0 && defaultClipId < library.clips.Length ? library.clips[defaultClipId] : null;

	private void Start()
	{
		if (playAutomatically)
		{
			Play(DefaultClip);
		}
	}

	public void Play() => Play(m_Clip ?? DefaultClip);

	public void Play(string name)
	{
		int id = library != null ? library.GetClipIdByName(name) : -1;
		if (id < 0)
		{
			Debug.LogError("tk2dSpriteAnimator: no clip named " + name + " in " + this.name);
			return;
		}
		Play(library.clips[id]);
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null || clip.frames.Length == 0)
		{
			return;
		}
		m_Clip = clip;
		m_ClipTime = 0f;
		m_Playing = clip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Single;
		ShowFrame(0, true);
	}

	public void Stop() => m_Playing = false;

	public bool IsPlaying(string name) => m_Playing && m_Clip != null && m_Clip.name == name;

	public void SetFrame(int currFrame)
	{
		m_Clip = m_Clip ?? DefaultClip;
		if (m_Clip != null && m_Clip.frames.Length > 0)
		{
			int frame = currFrame % m_Clip.frames.Length;
			m_ClipTime = frame;
			ShowFrame(frame, currFrame >= 0);
		}
	}

	private void LateUpdate()
	{
		if (!m_Playing || m_Clip == null || m_Clip.frames.Length == 0)
		{
			return;
		}
		int previous = (int)m_ClipTime;
		m_ClipTime += Time.deltaTime * m_Clip.fps;
		int now = (int)m_ClipTime;
		if (m_Clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once && now >= m_Clip.frames.Length)
		{
			now = m_Clip.frames.Length - 1;
			m_Playing = false;
		}
		for (int i = previous + 1; i <= now; i++)
		{
			ShowFrame(m_Clip.Map(i), true);
		}
	}

	private void ShowFrame(int frame, bool triggerEvent)
	{
		tk2dSpriteAnimationFrame f = m_Clip.frames[frame];
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null && f != null)
		{
			sprite.SetSprite(f.spriteCollection, f.spriteId);
		}
		if (triggerEvent && f != null && f.triggerEvent && AnimationEventTriggered != null)
		{
			AnimationEventTriggered(this, m_Clip, frame);
		}
	}
}
