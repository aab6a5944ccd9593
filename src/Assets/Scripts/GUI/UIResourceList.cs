using Drameren;
using UnityEngine;

// A row of resource items showing a price: gold, silver and items, each marked where the player lacks it.
public class UIResourceList : MonoBehaviour
{
	[SerializeField]
	private UIGridPlus m_Grid;

	public void Init(Pay pay)
	{
		Fill(m_Grid != null ? m_Grid.gameObject : gameObject, pay, true);
		if (m_Grid != null)
		{
			m_Grid.repositionNow = true;
		}
	}

	// Replaces the children of `parent` with a resource item for each part of `pay`.
	public static void Fill(GameObject parent, Pay pay, bool enableLack)
	{
		Tools.DestroyAllChildren(parent.transform);
		if (pay.m_RealMoney > 0)
		{
			Add(parent, UIResourceItem.GOLD, pay.m_RealMoney, enableLack);
		}
		if (pay.m_GameMoney > 0)
		{
			Add(parent, UIResourceItem.SILVER, pay.m_GameMoney, enableLack);
		}
		if (pay.m_Items != null)
		{
			foreach (ItemPrice item in pay.m_Items)
			{
				if (item.m_Amount > 0)
				{
					Add(parent, item.m_ItemId, item.m_Amount, enableLack);
				}
			}
		}
	}

	private static void Add(GameObject parent, int id, int amount, bool enableLack)
	{
		UIResourceItem item = Tools.CreateResourceItem(parent);
		item.Init(id, amount, true);
		item.EnableLack = enableLack;
	}
}
