/*
 * Drives one row for a transport or wagon in use, showing the image, localized name and level
 * rating of whichever of m_TransportItem or m_WagonItem is set, with the transport winning when
 * both are. Assigning either property redraws the row at once. The unselect button raises OnSelect
 * with this row, and the info button shows the item's localized description. OnSelect loses all
 * listeners whenever the component is disabled, so owners must subscribe again after re-enabling
 * it.
 */
using System;
using UnityEngine;
using Drameren;

public class UITransportInUseItem : MonoBehaviour
{
	[SerializeField]
	private UIBaseImage m_ItemImage;

	[SerializeField]
	private UIBaseButton m_UnselectButton;

	[SerializeField]
	private UIBaseButton m_InfoButton;

	[SerializeField]
	private UILabel m_NameLabel;

	[SerializeField]
	private UIRating m_RatingObject;

	private TransportItem m_TransportItem;

	private WagonItem m_WagonItem;

	public TransportItem transportItem
	{
		get
		{
			return this.m_TransportItem;
		}
		set
		{
			this.m_TransportItem = value;
			this.Refresh();
		}
	}

	public WagonItem wagonItem
	{
		get
		{
			return this.m_WagonItem;
		}
		set
		{
			this.m_WagonItem = value;
			this.Refresh();
		}
	}

	public event Action<UITransportInUseItem> OnSelect;

	private void Start()
	{
		this.m_UnselectButton.OnButtonClick += new Action<UIBaseControl>(this.OnSelectButtonClicked);
		this.m_InfoButton.OnButtonClick += new Action<UIBaseControl>(this.OnInfoButtonClicked);
	}

	private void OnDisable()
	{
		this.OnSelect = null;
	}

	private void OnInfoButtonClicked(UIBaseControl obj)
	{
		if (this.transportItem != null)
		{
			UiUtility.ShowMessageLocalized(this.transportItem.m_itemDescriptionKey);
		}
		else if (this.wagonItem != null)
		{
			UiUtility.ShowMessageLocalized(this.wagonItem.m_itemDescriptionKey);
		}
	}

	private void OnSelectButtonClicked(UIBaseControl obj)
	{
		// Nothing is raised for an empty row, even when listeners exist.
		if ((this.transportItem != null || this.wagonItem != null) && this.OnSelect != null)
		{
			this.OnSelect(this);
		}
	}

	/// <summary>
	/// When both items are null the widgets are left untouched, so clearing an item keeps its old
	/// image, name and rating on screen.
	/// </summary>
	private void Refresh()
	{
		if (this.m_TransportItem != null)
		{
			this.m_ItemImage.TextureId = this.m_TransportItem.m_itemId;
			this.m_NameLabel.text = LocMan.GetStr(this.m_TransportItem.m_itemNameKey);
			this.m_RatingObject.gameObject.SetActive(true);
			this.m_RatingObject.SetRating(this.m_TransportItem.m_itemLevel);
		}
		else if (this.m_WagonItem != null)
		{
			this.m_ItemImage.TextureId = this.m_WagonItem.m_itemId;
			this.m_NameLabel.text = LocMan.GetStr(this.m_WagonItem.m_itemNameKey);
			this.m_RatingObject.gameObject.SetActive(true);
			this.m_RatingObject.SetRating(this.m_WagonItem.m_itemLevel);
		}
	}
}
