/*
 * Replays one clip on a timer. After m_Interval seconds idle it starts the clip, and after
 * m_AnimationLength seconds of playing it stops it. A single timer serves both phases and resets
 * at each switch.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSpriteAnimator))]
public class tk2dSpriteAnimatorRunner : MonoBehaviour
{
	private tk2dSpriteAnimator m_Animator;

	private float m_Timer;

	public string m_ClipName;

	public float m_Interval;

	public float m_AnimationLength;

	public tk2dSpriteAnimatorRunner()
	{
	}

	private void Start()
	{
		m_Animator = base.GetComponent<tk2dSpriteAnimator>();
	}

	private void Update()
	{
		if (!m_Animator.IsPlaying(m_ClipName))
		{
			m_Timer += Time.deltaTime;
			if (m_Timer >= m_Interval)
			{
				m_Animator.Play(m_ClipName);
				m_Timer = 0f;
			}
		}
		else
		{
			m_Timer += Time.deltaTime;
			if (m_Timer >= m_AnimationLength)
			{
				m_Animator.Stop();
				m_Timer = 0f;
			}
		}
	}
}
