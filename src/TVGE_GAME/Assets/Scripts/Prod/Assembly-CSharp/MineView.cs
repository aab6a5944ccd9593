/*
 * Mine prefab component that starts or stops its working animations and particle emission, and
 * stores the collider size and center that MineMapSprite applies to the map collider.
 */
using UnityEngine;

public class MineView : MonoBehaviour
{
	public tk2dSpriteAnimator[] m_animations;

	public ParticleSystem[] m_particles;

	public Vector3 m_MineMapSpriteColliderCenter = MineMapSprite.DEFAULT_COLLIDER_CENTER;

	public Vector3 m_MineMapSpriteColliderSize = MineMapSprite.DEFAULT_COLLIDER_SIZE;

	/// <summary>
	/// Particle emission is toggled only inside the m_animations null check, so a null animation
	/// array leaves particles as they are. Null entries are skipped.
	/// </summary>
	public void EnableWorking(bool enable)
	{
		if (enable)
		{
			if (m_animations != null)
			{
				tk2dSpriteAnimator[] animations = m_animations;
				foreach (tk2dSpriteAnimator tk2dSpriteAnimator in animations)
				{
					if (tk2dSpriteAnimator != null)
					{
						tk2dSpriteAnimator.Play();
					}
				}
				ParticleSystem[] particles = m_particles;
				foreach (ParticleSystem particleSystem in particles)
				{
					if (particleSystem != null)
					{
						particleSystem.enableEmission = true;
					}
				}
			}
		}
		else if (m_animations != null)
		{
			tk2dSpriteAnimator[] animations = m_animations;
			foreach (tk2dSpriteAnimator tk2dSpriteAnimator2 in animations)
			{
				if (tk2dSpriteAnimator2 != null)
				{
					tk2dSpriteAnimator2.Stop();
				}
			}
			ParticleSystem[] particles = m_particles;
			foreach (ParticleSystem particleSystem2 in particles)
			{
				if (particleSystem2 != null)
				{
					particleSystem2.enableEmission = false;
				}
			}
		}
	}
}
