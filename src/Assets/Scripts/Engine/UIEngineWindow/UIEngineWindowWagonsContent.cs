using Drameren;
using UnityEngine;

// The engine window's list of the wagons that the engine pulls.
public class UIEngineWindowWagonsContent : UIDataWidget<TransportItem>
{
	[SerializeField] private UIGrid m_Grid;

	protected override void OnDataChanged()
	{
		base.OnDataChanged();
		Tools.DestroyAllChildren(m_Grid.transform);
		if (Data != null)
		{
			foreach (int wagonId in Data.m_wagonIds)
			{
				Tools.CreateResourceItem(m_Grid.gameObject).Init(wagonId, 1, true);
			}
		}
		m_Grid.repositionNow = true;
	}
}
