/*
 * Shows an item icon with an amount label. Init only stores the amount and cost, so Refresh must
 * be called afterwards to draw them.
 */
using UnityEngine;

public class UIAcademyAdminItem : MonoBehaviour
{
	public UILabel m_AmountLabel;
	public UIBaseImage m_adminTexture;
	private int m_Amount;
	private int m_Cost;
	
	public void Init(int itemId, int amount, int cost)
	{
		m_adminTexture.TextureId = itemId;
		m_Amount = amount;
		m_Cost = cost;
	}
	
	/// <summary>
	/// With the cost shown, the label reads amount/cost, for example 3/5 in red or 5/5 in white.
	/// Otherwise it reads x3 for amounts above one and is hidden for one or less.
	/// </summary>
	public void Refresh(bool showCost)
	{
		if (showCost)
		{
			m_AmountLabel.gameObject.SetActive(true);
			m_AmountLabel.text = m_Amount.ToString() + "/" + m_Cost.ToString();
			
			if (m_Amount >= m_Cost)
			{
				m_AmountLabel.color = Color.white;
			}
			else
			{
				m_AmountLabel.color = Color.red;
			}
		}
		else if (m_Amount > 1)
		{
			m_AmountLabel.color = Color.white;
			m_AmountLabel.gameObject.SetActive(true);
			m_AmountLabel.text = "x" + m_Amount.ToString();
		}
		else
		{
			m_AmountLabel.gameObject.SetActive(false);
		}
	}
}
