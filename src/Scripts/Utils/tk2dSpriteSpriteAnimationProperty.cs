/*
 * Lets a float field pick a sprite. The truncated m_SpriteIdIndex indexes m_SpriteIds, so 1.9
 * gives index 1.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(tk2dSprite))]
public class tk2dSpriteSpriteAnimationProperty : MonoBehaviour
{
	private tk2dSprite m_Sprite;

	public float m_SpriteIdIndex;

	public int[] m_SpriteIds;

	private int m_LastSpriteIndex = -1;

	public tk2dSpriteSpriteAnimationProperty()
	{
	}

	private void Awake()
	{
		m_Sprite = base.GetComponent<tk2dSprite>();
	}

	private void Update()
	{
		int num = (int)m_SpriteIdIndex;
		// The sprite id is only reassigned when the index changes.
		if (num != m_LastSpriteIndex)
		{
			m_Sprite.spriteId = m_SpriteIds[num];
			m_LastSpriteIndex = num;
		}
	}
}
