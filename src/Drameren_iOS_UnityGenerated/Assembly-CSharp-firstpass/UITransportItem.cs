/*
 * Draws one inventory row for transport selection: setting InventoryItem refreshes image, name, an
 * amount label and rating from it. The select button raises OnSelect with this row only when an
 * item is set, and the info button shows that item's localized description. OnSelect is cleared on
 * disable, so listeners must be attached again afterwards.
 */
using System;
using UnityEngine;
using Drameren;

public class UITransportItem : MonoBehaviour
{
	[SerializeField]
	private UIBaseImage m_ItemImage;

	[SerializeField]
	private UIBaseButton m_SelectButton;

	[SerializeField]
	private UIBaseButton m_InfoButton;

	[SerializeField]
	private UILabel m_NameLabel;

	[SerializeField]
	private UILabel m_AmountLabel;

	[SerializeField]
	private UIRating m_RatingObject;

	private IInventoryItem m_InventoryItem;

	public IInventoryItem InventoryItem
	{
		get
		{
			return this.m_InventoryItem;
		}
		set
		{
			this.m_InventoryItem = value;
			this.Refresh();
		}
	}

	public event Action<UITransportItem> OnSelect;

	private void Start()
	{
		this.m_SelectButton.OnButtonClick += new Action<UIBaseControl>(this.OnSelectButtonClicked);
		this.m_InfoButton.OnButtonClick += new Action<UIBaseControl>(this.OnInfoButtonClicked);
	}

	private void OnDisable()
	{
		this.OnSelect = null;
	}

	private void OnInfoButtonClicked(UIBaseControl obj)
	{
		if (this.InventoryItem != null)
		{
			UiUtility.ShowMessageLocalized(this.InventoryItem.Item.m_itemDescriptionKey);
		}
	}

	private void OnSelectButtonClicked(UIBaseControl obj)
	{
		if (this.InventoryItem != null && this.OnSelect != null)
		{
			this.OnSelect(this);
		}
	}

	/// <summary>
	/// Assigning null leaves the previous values visible.
	/// </summary>
	private void Refresh()
	{
		if (this.InventoryItem != null)
		{
			this.m_ItemImage.TextureId = this.InventoryItem.Item.m_itemId;
			this.m_NameLabel.text = this.InventoryItem.Name;
			// String concatenation formats the count, e.g. Amount 3 gives "x 3".
			this.m_AmountLabel.text = "x " + this.InventoryItem.Amount;
			this.m_RatingObject.gameObject.SetActive(true);
			this.m_RatingObject.SetRating(this.InventoryItem.Item.m_itemLevel);
		}
	}
}
