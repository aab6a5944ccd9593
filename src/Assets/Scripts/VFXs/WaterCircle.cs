/*
 * A ripple sprite that grows from m_startScale to m_endScale while fading to transparent over
 * m_fadeTime seconds, then pushes itself back into GameManager's water circle pool. aspect
 * stretches one axis and shrinks the other, and aspectAngle rotates the sprite about z. Reinit
 * resets the tuning fields to their defaults so a pooled circle can be reused.
 */
using UnityEngine;
using DG.Tweening;

public class WaterCircle: MonoBehaviour
{
	float m_aspectAngle = 0;
	[SerializeField] SpriteRenderer m_UnitySprite;
	float m_phase;
	public float alpha = 1.0f;
	Transform m_SpriteTransform;
	Vector3 viewScale;

	public float m_startAlpha = 1.0f;
	public float m_fadeTime = 1.0f;

	public float m_startScale = 1.0f;
	public float m_endScale = 2.0f;

	float m_aspect = 1;
	public float aspect
	{
		get { return m_aspect; }
		set
		{
			if (value != m_aspect && value > 0)
			{
				m_aspect = value;
				// Scaling x by 1/sqrt(a) and y by sqrt(a) keeps the area constant, so a=4 gives
				// (0.5, 2). Values that are unchanged, zero or negative are ignored.
				viewScale = new Vector3(1f / Mathf.Sqrt(m_aspect), Mathf.Sqrt(m_aspect), 1.0f);
			}
		}
	}

	public float aspectAngle
	{
		get { return m_aspectAngle; }
		set
		{
			if (m_aspectAngle != value)
			{
				m_aspectAngle = value;
				if (m_SpriteTransform != null)
				{
					m_SpriteTransform.rotation = Quaternion.Euler(0, 0, -m_aspectAngle);
				}
			}
		}
	}

	void Awake()
	{
		viewScale = Vector3.one;

		if (m_UnitySprite != null)
		{
			m_SpriteTransform = m_UnitySprite.transform;
		}

		if (m_SpriteTransform != null)
		{
            m_SpriteTransform.localScale = viewScale * m_startScale;
		}

		transform.localScale = new Vector3(1.0f,0.5f,1.0f);
	}

	void Start()
	{
		// Adds a random 0 to 0.1 to the starting opacity.
		m_startAlpha += UnityEngine.Random.Range(0f, 0.1f);

		if (m_UnitySprite != null)
		{
			Color col = m_UnitySprite.color;
			col.a = alpha * m_startAlpha;
			m_UnitySprite.color = col;
		}
	}

	void Update()
	{
		if (!GameManager.Instance.IsInitialized)
		{
			return;
		}

		// With m_fadeTime 1 at 60 frames per second, m_phase rises by about 0.017 per frame.
		// Nothing advances until GameManager is initialized.
		m_phase += Time.deltaTime / m_fadeTime;
		if (m_SpriteTransform != null)
		{
			m_SpriteTransform.localScale = viewScale * Mathf.Lerp(m_startScale, m_endScale, m_phase);
		}

		if (m_UnitySprite != null)
		{
			Color col = m_UnitySprite.color;
			col.a = (1.0f - m_phase) * alpha * m_startAlpha;
			m_UnitySprite.color = col;
		}

		// Once the fade passes its end, the circle goes back to the pool. Reinit sets m_phase back
		// to 0 for reuse.
		if (m_phase > 1)
		{
			GameManager.Instance.m_waterCirclesPool.Push(this);
		}
	}

	public void Reinit()
	{
		m_phase = 0;
		alpha = 1.0f;
		m_startAlpha = 1.0f;
		m_fadeTime = 1.0f;
		m_startScale = 1.0f;
		m_endScale = 2.0f;
		m_aspect = 1.0f;
		m_aspectAngle = 0;
	}
}
