/*
 * Sets up each shop grid cell from the item at the same index in the data list, and exposes the
 * grid's cell offset.
 */
using UnityEngine;

public class UIShopGridsList : UIGridsList<UIShopListData>
{
	public override void InitItem(GameObject item, int indx)
	{
		UIShopItem component = item.GetComponent<UIShopItem>();
		if (component != null)
		{
			// Cells without a UIShopItem component are left unchanged.
			component.Setup(this._itemsData[indx], null, false);
		}
	}

	public Vector3 GetCellOffset()
	{
		return this._vGridOffest;
	}
}
