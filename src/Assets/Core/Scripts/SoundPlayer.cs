using System;
using UnityEngine;

/// Plays one clip for SoundManager. The engine stand-in has no audio: a clip that does not loop
/// ends on the next frame, a looping one plays until stopped.
public class SoundPlayer : MonoBehaviour
{
	public bool loop;

	private bool m_Playing;

	public event Action<SoundPlayer> OnFinishedPlaying;

	public AudioClip SoundClip { get; set; }

	public float Volume { get; set; }

	public bool isPlaying
	{
		get { return m_Playing; }
	}

	public void Play(float fadeTime)
	{
		m_Playing = SoundClip != null;
	}

	public void Stop(float fadeTime)
	{
		m_Playing = false;
	}

	private void Update()
	{
		if (m_Playing && !loop)
		{
			m_Playing = false;
			if (OnFinishedPlaying != null)
			{
				OnFinishedPlaying(this);
			}
		}
	}
}
