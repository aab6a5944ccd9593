/*
 * Drives a city train along one eased tween from a start to an end position, playing its sprite
 * animators and stopping them when it arrives. Start makes every sprite transparent. While the
 * tween plays, Update fades each sprite in by how far its x has moved below a fade line that
 * AnimateTrain puts 64 units left of the start. The steam emitter follows the train sprite's
 * alpha, switching on at 0.3 or above and off below it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;


public class CityTrain : MonoBehaviour
{
    [SerializeField] private ParticleSystem m_steam;
    [SerializeField] private List <tk2dSpriteAnimator> m_animatedObjects;
    private Tweener m_Tweener;

    /// <summary>
    /// Fade line x. It is overwritten by every AnimateTrain call.
    /// </summary>
    private float m_fadeStartx = 1150f;
    /// <summary>
    /// Distance over which a sprite goes from alpha 0 to 1, here 160 units.
    /// </summary>
    private float m_fadeDistx = 80f * 2;

    private List<tk2dBaseSprite> spriteObjs;
    private tk2dBaseSprite trainSprite;

    public void AnimateTrain(Vector3 posFrom, Vector3 posTo)
    {
        transform.localPosition = posFrom;
		
		if (m_steam != null)
		{
			m_steam.Clear();
			// Steam starts cleared and off. Update turns it on once the train sprite's alpha
			// reaches 0.3.
			m_steam.enableEmission = false;
		}
        foreach (var animated in m_animatedObjects)
        {
            if (animated != null)
            {
                animated.Play();
            }
        }
        // The duration is distance / 40, so a 400-unit run takes 10 s, with InQuad easing making
        // the start slow.
        float speed = 40;
		m_Tweener = this.SavedDOLocalMove(posTo, (posTo - posFrom).magnitude / speed)
			.SetEase(Ease.InQuad)
			.OnComplete(() =>
		{
			if (m_steam != null)
			{
				m_steam.enableEmission = false;
			}
            foreach (var animated in m_animatedObjects)
            {
                if (animated != null)
                {
                    animated.Stop();
                }
            }
		});
        // For example, a start at x 1000 puts the fade line at 936.
        m_fadeStartx = posFrom.x - 64;
    }

    private void Start()
    {
        // GetComponentsInChildren includes this object's own sprite, so the train sprite is hidden
        // too.
        spriteObjs = new List<tk2dBaseSprite>();
        trainSprite = GetComponent<tk2dBaseSprite>();
        foreach (var trainPart in GetComponentsInChildren<tk2dBaseSprite>())
        {
            spriteObjs.Add(trainPart);
            trainPart.color = new Color(1,1,1,0);
        }
    }

    void Update()
    {
        // Nothing fades until GameManager reports it is initialized.
        if (!GameManager.Instance.IsInitialized)
        {
            return;
        }

        if (m_Tweener != null && m_Tweener.IsPlaying())
        {
            foreach (var s in spriteObjs)
            {
                // Subtracting this transform's world-minus-local x compares the sprite x against
                // the fade line. Alpha is clamp01((fadeStart - x) / 160): with the line at 936, a
                // sprite at 936 is invisible, one at 856 has 0.5, and at 776 or less it is opaque.
                s.color = new Color(s.color.r, s.color.g, s.color.b, Mathf.Clamp01((m_fadeStartx - s.transform.position.x + this.transform.position.x - this.transform.localPosition.x) / m_fadeDistx));
            }
            if (m_steam != null && trainSprite != null)
            {
                // The two checks run in sequence, so emission ends the frame on exactly when the
                // train sprite's alpha is at least 0.3.
                if (m_steam.enableEmission)
                {
                    if (trainSprite.color.a < 0.3f)
                    {
                        m_steam.enableEmission = false;
                    }
                }
                if (!m_steam.enableEmission)
                {
                    if (trainSprite.color.a >= 0.3f)
                    {
                        m_steam.enableEmission = true;
                    }
                }
            }
        }
    }
}
