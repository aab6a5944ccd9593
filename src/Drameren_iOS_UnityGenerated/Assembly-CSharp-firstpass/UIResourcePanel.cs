/*
 * Shows the cost parts of a Drameren.Pay as rows of a grid, one row per positive amount. Display
 * grows a pool of rows on demand through CreateListItem, fills rows in order (m_GameMoney,
 * m_RealMoney, then each m_Items entry), turns filled rows on and the rest off, then calls the
 * inherited Reposition to lay them out. Rows are never destroyed here, so the pool only grows
 * across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Drameren;

public class UIResourcePanel : UIGrid
{
	private UIBaseListItem m_ListItemPrefab;

	/// <summary>
	/// Pooled rows reused by every Display call; list order is display order.
	/// </summary>
	private List<UIBaseListItem> m_ListItems = new List<UIBaseListItem>();

	public UIResourcePanel()
	{
	}

	public void Display(Drameren.Pay pay)
	{
		// Upper bound on rows needed: two money slots plus one per item, e.g. 3 items give 5, even
		// if some amounts turn out to be zero.
		int num = 2 + ((pay.m_Items == null) ? 0 : pay.m_Items.Count<ItemPrice>());
		int num2 = num - this.m_ListItems.Count;
		for (int i = 0; i < num2; i++)
		{
			this.CreateListItem();
		}
		int num3 = 0;
		if (pay.m_GameMoney > 0)
		{
			this.m_ListItems[num3].TextureId = 900004;
			this.m_ListItems[num3].Text = pay.m_GameMoney.ToString();
			// Row names mark the kind of cost: "0" for m_GameMoney, "1" for m_RealMoney, "2" for
			// any item.
			this.m_ListItems[num3].name = "0";
			num3++;
		}
		if (pay.m_RealMoney > 0)
		{
			this.m_ListItems[num3].TextureId = 900003;
			this.m_ListItems[num3].Text = pay.m_RealMoney.ToString();
			this.m_ListItems[num3].name = "1";
			num3++;
		}
		if (pay.m_Items != null)
		{
			foreach (ItemPrice current in pay.m_Items)
			{
				if (current.m_Amount > 0)
				{
					this.m_ListItems[num3].TextureId = current.m_ItemId;
					this.m_ListItems[num3].Text = current.m_Amount.ToString();
					this.m_ListItems[num3].name = "2";
					num3++;
				}
			}
		}
		for (int i = 0; i < num3; i++)
		{
			this.m_ListItems[i].gameObject.SetActive(true);
		}
		// Rows past num3 may still hold data from an earlier call, so hiding them keeps them out
		// of view and layout.
		for (int i = num3; i < this.m_ListItems.Count; i++)
		{
			this.m_ListItems[i].gameObject.SetActive(false);
		}
		this.Reposition();
	}

	private void CreateListItem()
	{
		if (this.m_ListItemPrefab == null)
		{
			// The prefab is loaded once and cached for all later rows.
			GameObject gameObject = DynamicContentProvider.Load("prefabs/GUI/Windows/GridItems/TransportResourceListItem") as GameObject;
			this.m_ListItemPrefab = gameObject.GetComponent<UIBaseListItem>();
		}
		UIBaseListItem uIBaseListItem = UnityEngine.Object.Instantiate<UIBaseListItem>(this.m_ListItemPrefab);
		uIBaseListItem.transform.parent = base.transform;
		uIBaseListItem.transform.localScale = Vector3.one;
		this.m_ListItems.Add(uIBaseListItem);
	}
}
