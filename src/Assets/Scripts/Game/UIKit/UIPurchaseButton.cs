/*
 * Shows a price from a pay record as an icon id, an amount and a button style.
 */
using UnityEngine;
using System.Linq;

public class UIPurchaseButton : UISpriteButton
{
	/// <summary>
	/// Price label to be set
	/// </summary>
	[SerializeField]
	private UILabel m_PriceLabel;

	/// <summary>
	/// Price image to be set
	/// </summary>
	[SerializeField]
	private UIBaseImage m_PriceImage;

	public UILabel PriceLabel
	{
		get { return this.m_PriceLabel; }
	}

	public UIBaseImage PriceImage
	{
		get { return this.m_PriceImage; }
	}

	public void Display(Drameren.Pay pay)
	{
		int itemId;
		int amount;
		string style;

		// Only one price is shown, chosen in this order: real money, then game money, then the
		// first listed item. For example, real money 0 and game money 50 shows id 900004 with 50
		// in the blue style. An empty or null item list gives id 0 and amount 0.
		if (pay.m_RealMoney > 0)
		{
			itemId = 900003;
			amount = pay.m_RealMoney;
			style = YELLOW_STYLE_NAME;
		}
		else if (pay.m_GameMoney > 0)
		{
			itemId = 900004;
			amount = pay.m_GameMoney;
			style = BLUE_STYLE_NAME;
		}
		else if (pay.m_Items != null)
		{
			ItemPrice itemPrice = pay.m_Items.FirstOrDefault();

			if (itemPrice != null)
			{
				itemId = (int)itemPrice.m_ItemId;
				amount = itemPrice.m_Amount;
				style = BLUE_STYLE_NAME;
			}
			else
			{
				itemId = 0;
				amount = 0;
				style = BLUE_STYLE_NAME;
			}
		}
		else
		{
			itemId = 0;
			amount = 0;
			style = BLUE_STYLE_NAME;
		}

		// Set sprite
		if (this.PriceImage)
		{
			this.PriceImage.TextureId = (int)itemId;
		}

		// Set label
		if (this.PriceLabel)
		{
			this.PriceLabel.text = amount.ToString();
		}

		// Set style
		this.SetStyle(style);
	}
}
