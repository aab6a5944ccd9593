using System.Linq;
using Drameren;
using UnityEngine;

// The engine window's list of the resources that the engine or wagon carries: what the contracts give
// that run on it.
public class UIEngineWindowResourcesContent : UIDataWidget<BaseItem>
{
	[SerializeField] private UIGrid m_Grid;

	protected override void OnDataChanged()
	{
		base.OnDataChanged();
		Tools.DestroyAllChildren(m_Grid.transform);
		if (Data != null)
		{
			int id = Data.m_itemId;
			var resourceIds = ItemManager.Instance.GetItems<ContractItem>()
				.Where(c => c.m_transportIds.Contains(id) || c.m_wagonIds.Contains(id))
				.SelectMany(c => c.m_rewardItems.Select(r => r.m_ItemId))
				.Distinct()
				.Where(r => ItemManager.Instance.GetItem(r) is ResourceItem);
			foreach (int resourceId in resourceIds)
			{
				Tools.CreateResourceItem(m_Grid.gameObject).Init(resourceId, 0, true);
			}
		}
		m_Grid.repositionNow = true;
	}
}
