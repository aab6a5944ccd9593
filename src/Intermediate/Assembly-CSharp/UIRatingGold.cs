/*
 * Shows a rating by activating the first N items of an inspector-filled list, and lets callers
 * change every item's sprite or background at once.
 */
using UnityEngine;

public class UIRatingGold : MonoBehaviour
{
	public UIRatingGoldItem[] m_RatingItems;
	public UIGrid m_grid;

	public void SetRating(int rating)
	{
		for (int i = 0; i < m_RatingItems.Length; i++)
		{
			// Rating 2 with four items activates items 0 and 1, and a rating of zero or less hides
			// all.
			m_RatingItems[i].m_item.SetActive(i < rating);
		}
		m_grid.Reposition();
	}

	public void ChangeSprite(string spriteName)
	{
		for (int i = 0; i < m_RatingItems.Length; i++)
		{
			m_RatingItems[i].m_sprite.spriteName = spriteName;
		}
	}

	public void ChangeBackgroundSprite(string spriteName)
	{
		for (int i = 0; i < m_RatingItems.Length; i++)
		{
			if (m_RatingItems[i].m_background != null)
			{
				m_RatingItems[i].m_background.spriteName = spriteName;
			}
		}
	}
}

[System.Serializable]
public class UIRatingGoldItem
{

	public UISprite m_sprite;
	public UISprite m_background;
	public GameObject m_item;
}
