/*
 * Plays or stops the m_bur animation and toggles m_kamen's visibility each time m_bur raises an
 * animation event.
 */
using UnityEngine;

public class MineWaterView : MonoBehaviour
{
	public tk2dSpriteAnimator m_bur;

	public tk2dSpriteAnimator m_kamen;

	private void OnEnable()
	{
		this.m_kamen.gameObject.SetActive(false);
		this.m_bur.AnimationEventTriggered = new System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int>(this.OnAnimationTrigger);
	}

	public void EnableWorking(bool enable)
	{
		if (enable)
		{
			this.m_bur.Play();
		}
		else
		{
			this.m_bur.Stop();
			// Stopping rewinds to the first frame and hides m_kamen, so the stopped view is reset.
			this.m_bur.SetFrame(0);
			this.m_kamen.gameObject.SetActive(false);
		}
	}

	private void OnAnimationTrigger(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNum)
	{
		// Each event flips visibility, so successive events alternately show and hide m_kamen.
		this.m_kamen.gameObject.SetActive(!this.m_kamen.gameObject.activeSelf);
	}
}
