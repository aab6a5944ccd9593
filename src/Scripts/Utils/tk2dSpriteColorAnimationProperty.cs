/*
 * Copies m_Alpha into the sprite color's alpha whenever it moves by more than 0.001, in edit mode
 * too.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dSprite))]
[ExecuteInEditMode]
public class tk2dSpriteColorAnimationProperty : MonoBehaviour
{
	private tk2dSprite m_Sprite;

	/// <summary>
	/// Starting at -1 makes the first Update apply m_Alpha.
	/// </summary>
	private float m_LastAlpha = -1f;

	public float m_Alpha = 1f;

	public tk2dSpriteColorAnimationProperty()
	{
	}

	private void Awake()
	{
		m_Sprite = base.GetComponent<tk2dSprite>();
	}

	private void Update()
	{
		if (Mathf.Abs(m_LastAlpha - m_Alpha) > 0.001f)
		{
			Color color = m_Sprite.color;
			color.a = m_Alpha;
			m_Sprite.color = color;
			m_LastAlpha = m_Alpha;
		}
	}
}
