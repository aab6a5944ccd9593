/*
 * A list of BaseItem that reports its element count through IGridListData.
 */
using System.Collections.Generic;

public class UIShopListData : List<BaseItem>, IGridListData
{
	public int ItemsCount()
	{
		return base.Count;
	}
}
