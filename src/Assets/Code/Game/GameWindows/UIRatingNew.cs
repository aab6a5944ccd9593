/*
 * Shows a rating as a row of items, with rated ones at full alpha and the rest dimmed. It can
 * optionally cap the visible count and swap the sprite, then re-lays out whichever grid component
 * is present.
 */
using UnityEngine;

public class UIRatingNew : MonoBehaviour
{
	public UIRatingGoldItem[] m_RatingItems;
	private UIGrid m_Grid = null;
	private UIGridPlus m_GridP = null;
	
	void Awake()
	{
		m_Grid = this.gameObject.GetComponent<UIGrid> () as UIGrid;
		m_GridP = this.gameObject.GetComponent<UIGridPlus> () as UIGridPlus;
	}
	
	public void SetRating(int rating,int maxElements=0, string spriteName="")
	{
		for (int i = 0; i < m_RatingItems.Length; i++) 
		{
			UISprite sprite = m_RatingItems[i].m_sprite;
			// With rating 2, maxElements 4 and five items, items 0 and 1 are opaque, items 2 and 3
			// are at half alpha, and item 4 is hidden.
			if(maxElements > 0 && i >= maxElements)
			{
				m_RatingItems[i].m_item.SetActive(false);
				continue;
			}
			
			sprite.alpha = (i < rating ? 1 : 0.5f);
			
			if (!string.IsNullOrEmpty(spriteName)) 
			{
				sprite.spriteName = spriteName;
			}
			
			m_RatingItems[i].m_item.SetActive(true);
		}
		
		if(m_Grid != null)
		{
			m_Grid.Reposition();
		}
		if(m_GridP != null)
		{
			m_GridP.Reposition();
		}
	}
	
	
}
