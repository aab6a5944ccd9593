/*
 * Test component that fakes a spinning propeller and an airship's altitude on sprites. The blades
 * are mirrored and squeezed in step with the frame controller. Whenever m_height changes, the body
 * is raised and scaled, and its two shadows are moved and cross-faded.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;


public class ZeppelinTest : MonoBehaviour 
{
	[SerializeField]
	private tk2dBaseSprite[] m_bladesSprites;

	[SerializeField] 
	private tk2dBaseSprite m_shadow;

	[SerializeField] 
	private tk2dBaseSprite m_shadowBlured;

	[SerializeField]
	public FrameController m_frameController;

	public float m_maxHeight = 400.0f;

	public float m_height = 0;
	private float m_prevHeight;

	public Vector2 m_shadowDir = Vector2.zero;

	public float m_detailedShadowHeight = 100.0f;

	public float m_scaleFactor = 0.3f;

	void Start() 
	{
		m_prevHeight = m_height;
		m_frameController.OnFrameChanged += PseudoRotateBlades;
	}
	
	void PseudoRotateBlades(int frameNum)
	{
		Vector3 scale = Vector3.one;
		// The cosine of the frame's place in the cycle is shrunk to 90% and pushed 0.1 away from
		// zero, so the width swings between 1.0 and -1.0 but never gets smaller than 0.1. For
		// example, frame 4 of 8 gives -1 → -0.9 → -1.0, a fully mirrored blade.
		scale.x = Mathf.Cos(Mathf.PI * ((float)(2 * frameNum) / (float)m_frameController.GetFramesCount()));
		scale.x *= 0.9f;
		scale.x += scale.x > 0 ? 0.1f : -0.1f;

		foreach (tk2dBaseSprite b in m_bladesSprites)
		{
			b.transform.localScale = scale;
		}
	}
	
	void Update() 
	{
		m_scaleFactor = Mathf.Clamp01(m_scaleFactor);
		if(m_height != m_prevHeight)
		{
			m_height = Mathf.Clamp(m_height, 0.0f, m_maxHeight); 
						
			Vector3 relativeMovement = new Vector3(0.0f, m_height * 0.5f, 0.0f);
			// At height 0 the body shrinks by m_scaleFactor, and at full height it is left at
			// scale 1. With max 400, height 200 and factor 0.3, the scale is 1 - 0.3 * 0.5 = 0.85.
			Vector3 relativeScaling = new Vector3( 1.0f - m_scaleFactor * (m_maxHeight - m_height) / (m_maxHeight), 1.0f - m_scaleFactor * (m_maxHeight - m_height) / (m_maxHeight), 1.0f);
			m_frameController.transform.localPosition = relativeMovement;
			m_frameController.transform.localScale = relativeScaling;

			// set shadow position
			Vector3 shadowPos = this.transform.position + new Vector3(m_height * m_shadowDir.x, m_height * m_shadowDir.y, 0.0f);
			m_shadow.transform.position = shadowPos;
			m_shadowBlured.transform.position = shadowPos;

			// set shadow visibility
			m_shadow.gameObject.SetActive(m_height <= m_detailedShadowHeight);

			if (m_shadow.gameObject.activeSelf)
			{
				// Below m_detailedShadowHeight the sharp shadow fades out as the blurred one fades
				// in. Height 25 of 100 gives alphas of 0.75 and 0.25.
				m_shadow.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - m_height / m_detailedShadowHeight);
				m_shadowBlured.color = new Color(1.0f, 1.0f, 1.0f, m_height / m_detailedShadowHeight);
			}
			else
			{
				m_shadowBlured.color = new Color(1.0f, 1.0f, 1.0f);
			}

			m_prevHeight = m_height;
		}
	}
}
