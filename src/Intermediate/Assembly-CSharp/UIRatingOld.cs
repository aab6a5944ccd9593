/*
 * Fades child sprites, ordered by name, to show a rating: the first rating ones are opaque and the
 * rest at half alpha.
 */
using System.Linq;
using UnityEngine;

public class UIRatingOld : MonoBehaviour
{
	private UISprite[] m_RatingItems;

	private void Awake()
	{
		// Sorted by GameObject name, so rating order follows names, not hierarchy order.
		m_RatingItems = GetComponentsInChildren<UISprite>().OrderBy(arg => arg.name).ToArray();
	}

	public void SetRating(int rating)
	{
		for (int i = 0; i < m_RatingItems.Length; i++)
		{
			UISprite uiRatingItem = m_RatingItems[i];
			uiRatingItem.alpha = i < rating ? 1f : 0.5f;
		}
	}
}
