/*
 * Lists the inventory items that have a positive amount and are visible, and closes from either of
 * its two buttons. The list is rebuilt on open, on enable, and when ShowWindow is called.
 */
using UnityEngine;

public class UIOldInventoryWindow : UIBaseWindow
{
	[SerializeField]
	private UIInventoryList m_InventoryList;
	[SerializeField]
	private UIBaseButton m_closeButton;
	[SerializeField]
	private UIBaseButton m_okButton;

	protected override void OnOpened(object context)
	{
		Refresh();
		if (m_closeButton != null)
		{
			m_closeButton.OnButtonClick += OnButtonCloseClicked;
		}
		if (m_okButton != null)
		{
			m_okButton.OnButtonClick += OnButtonCloseClicked;
		}
	}

	public void OnEnable()
	{
		Refresh();
	}

	public void ShowWindow()
	{
		Refresh();
    }

	private void OnButtonCloseClicked(object data)
	{
		Close();
	}

	public void Refresh()
	{
		// Clears the list before adding, so each call rebuilds it from the current inventory slots
		// instead of appending to it.
		m_InventoryList.ClearList();
		foreach (var i in InventoryManager.Instance.GetSlots())
		{
			// Slots with zero amount, or that are not visible, are left out. Only the item id of a
			// listed slot is passed to the list.
			if (i.Amount > 0 && i.Visible)
			{
				m_InventoryList.AddItem(i.ItemId);
			}
		}
	}
}
