using UnityEngine;

// The engine window's repair section: the price and time of a repair and the button that starts it.
public class UIEngineWindowRepairContent : UIDataWidget<object>
{
	[SerializeField] private UIGridPlus m_PriceList;
	[SerializeField] private UILabel m_TimeLabel;
	[SerializeField] private UIBaseButton m_RepairButton;

	private IRepairableItem Item { get { return Data as IRepairableItem; } }

	protected override void OnInitialize()
	{
		base.OnInitialize();
		if (m_RepairButton != null)
		{
			m_RepairButton.OnButtonClick += sender => Repair();
		}
	}

	protected override void OnDataChanging()
	{
		base.OnDataChanging();
		if (Item != null)
		{
			Item.OnRepairStateChange -= OnRepairStateChange;
		}
	}

	protected override void OnDataChanged()
	{
		base.OnDataChanged();
		if (Item != null)
		{
			Item.OnRepairStateChange += OnRepairStateChange;
		}
		Refresh();
	}

	private void OnRepairStateChange(IRepairableItem item, RepairState state)
	{
		Refresh();
	}

	private void Refresh()
	{
		IRepairableItem item = Item;
		if (m_PriceList != null)
		{
			UIResourceList.Fill(m_PriceList.gameObject, item != null ? item.RepairPrice : Drameren.Pay.Empty, true);
			m_PriceList.repositionNow = true;
		}
		if (m_TimeLabel != null)
		{
			m_TimeLabel.text = item != null ? Drameren.Tools.GetHHMMSStime(item.RepairDuration) : string.Empty;
		}
		if (m_RepairButton != null)
		{
			m_RepairButton.Locked = item == null || !item.CanStartRepairing();
		}
	}

	private void Repair()
	{
		IRepairableItem item = Item;
		if (item != null && item.CheckStartRepairing(Repair))
		{
			item.StartRepairing();
		}
	}
}
