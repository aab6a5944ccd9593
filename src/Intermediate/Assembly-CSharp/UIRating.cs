/*
 * Fades or hides a row of child sprites to show a rating out of a maximum.
 */
using UnityEngine;

public class UIRating : MonoBehaviour
{
	private UISpritePlus[] m_RatingItems;
	private UIGridPlus m_Panel;

	private void Awake()
	{
		// Cached once in hierarchy order, which fixes which sprite counts as index 0.
		m_RatingItems = GetComponentsInChildren<UISpritePlus>();
		m_Panel = GetComponent<UIGridPlus>();
	}

	public void SetRating(int rating)
	{
		for (int i = 0; i < m_RatingItems.Length; i++)
		{
			UISpritePlus uiRatingItem = m_RatingItems[i];
			Color newColor = uiRatingItem.color;
			// The first rating sprites are opaque and the rest half transparent, so rating 3 of 5
			// gives alpha 1, 1, 1, 0.5, 0.5.
			newColor.a = i < rating ? 1f : 0.5f;
			uiRatingItem.color = newColor;
		}
	}

	public void SetMaxRating(int maxRating)
	{
		for (int i = 0; i < m_RatingItems.Length; i++)
		{
			UISpritePlus uiRatingItem = m_RatingItems[i];
			if (i < maxRating)
			{
				uiRatingItem.gameObject.SetActive(true);
			}
			else
			{
				uiRatingItem.gameObject.SetActive(false);
			}
		}

		// Hidden sprites are laid out again only when a grid sits on this object.
		if (m_Panel)
		{
			m_Panel.repositionNow = true;
		}
	}

	public void SetDefaultSprite()
	{
		for (int i = 0; i < m_RatingItems.Length; i++)
		{
			UISpritePlus uiRatingItem = m_RatingItems[i];
			uiRatingItem.SpriteName = "raiting";
		}
	}

	public void SetGoldSprite()
	{
		for (int i = 0; i < m_RatingItems.Length; i++)
		{
			UISpritePlus uiRatingItem = m_RatingItems[i];
			uiRatingItem.SpriteName = "rating_gold";
		}
	}
}
