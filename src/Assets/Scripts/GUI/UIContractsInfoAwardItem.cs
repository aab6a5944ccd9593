/*
 * Panel for one possible contract reward, showing item image, name, count and chance, or a
 * placeholder when m_isDummie is set. The public setters update the labels only when the value
 * actually changes. Setting the chance also stores a coarse AwardRate.
 */
using UnityEngine;

public class UIContractsInfoAwardItem : MonoBehaviour
{
	public enum AwardRate
	{
		verylow = 1,
		low,
		medium,
		often,
		veryoften,
	}

	[SerializeField]
	private UIBaseImage 	m_itemImage;
	
	[SerializeField]
	private UILabel 		m_itemLabel;
	
	[SerializeField]
	private UILabel 		m_CountLabel;
	
	[SerializeField]
	private GameObject		m_dummieContainer;

	[SerializeField]
	private GameObject 		m_contents;
	
	public bool				m_isDummie;
	
	private int				m_ItemCount;

	private string 			m_itemName;

	private AwardRate		m_awardRate = AwardRate.medium;

	private float			m_awardChance = 0.5f;
	
	// --------------------------------------------------
	
	private void Start()
	{
		// Start runs after the creator has set m_isDummie right after instantiating, so this
		// switches between placeholder and contents. The component disables itself for
		// placeholders or when the image or label is missing.
		m_dummieContainer.SetActive(m_isDummie);
		m_contents.SetActive(!m_isDummie);
		
		if(m_isDummie || m_itemImage == null || m_itemLabel == null)
		{
			enabled = false;
			return;
		}
	}

	// --------------------------------------------------
	// GET - SET
	
	public int m_TextureId
	{
		get
		{
			return m_itemImage.TextureId;
		}
		set
		{
			// Non-positive ids and the current id are ignored.
			if(m_itemImage.TextureId != value && value > 0)
			{
				m_itemImage.TextureId = value;
			}
		}
	}
	
	public int ItemCount
	{
		get
		{
			return m_ItemCount;
		}
		set
		{
			if(value != m_ItemCount)
			{
				m_ItemCount = value;
				
				if(m_CountLabel != null)
				{
					m_CountLabel.text = m_ItemCount.ToString();
				}
			}
		}
	}
	public string m_ItemName
	{
		get
		{
			return m_itemName;
		}
		set
		{
			// Null or empty names are ignored, leaving the previous text.
			if(!string.IsNullOrEmpty(value) && value != m_itemName)
			{
				m_itemName = value;
				m_itemLabel.text = m_itemName;
			}
		}
	}

	private AwardRate m_AwardRate
	{
		get
		{
			return m_awardRate;
		}
		set
		{
			m_awardRate = value;
		}
	}

	public float m_AwardChance
	{
		get
		{
			return m_awardChance;
		}
		set
		{
			m_AwardRate = ConvertChanceToRate(value);
			m_awardChance = value;
		}
	}

	/// <summary>
	/// Checks rise in order, so the highest threshold passed wins: 0.3 gives low, 0.5 medium, 0.9
	/// veryoften, exactly 0.2 verylow, and zero or less keeps medium.
	/// </summary>
	private AwardRate ConvertChanceToRate(float chance)
	{
		AwardRate convertedRate = AwardRate.medium;
		if(chance > 0)
		{
			convertedRate = AwardRate.verylow;
		}
		if(chance > 0.2f)
		{
			convertedRate = AwardRate.low;
		}
		if(chance > 0.4f)
		{
			convertedRate = AwardRate.medium;
		}
		if(chance > 0.6f)
		{
			convertedRate = AwardRate.often;
		}
		if(chance > 0.8f)
		{
			convertedRate = AwardRate.veryoften;
		}

		return convertedRate;
	}

	// --------------------------------------------------
}
