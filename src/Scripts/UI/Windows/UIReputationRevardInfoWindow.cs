/*
 * Lists the rewards for a reputation event place in a scrollable grid. OnOpened closes without a
 * ReputationEventRevardData; otherwise it sets the place text, wires closing, clears the grid and
 * starts the fill coroutine. The coroutine adds experience, silver and gold cells for positive
 * amounts, then one cell per item. For each item it picks a counted panel or a bare image through
 * the two Add helpers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Drameren;

public class UIReputationRevardInfoWindow : UIBaseWindow 
{
	[SerializeField]
	private UISprite m_windowFrameSprite;
	[SerializeField]
	private UILabel m_contractDescriptionLabel;
	[SerializeField]
	private UIBaseButton m_closeButton;
	[SerializeField]
	private UIBaseButton m_screenPlane;
	[SerializeField]
	private UIGridPlus m_ItemsGrid;
	[SerializeField]
	private UIDraggablePanel m_DraggablePanel;

	protected override void OnOpened (object contextObj)
	{
		ReputationEventRevardData revardData = contextObj as ReputationEventRevardData;
		if(revardData == null)
		{
			Close();
			return;
		}
		
		m_contractDescriptionLabel.text = LocMan.GetStrFormat ("reputation_reward_info_window_label", new object[]{revardData.m_Place.ToString()});	
		
		m_closeButton.OnButtonClick += OnCloseButtonClicked;
		m_screenPlane.OnButtonClick += OnCloseButtonClicked;
		
		Tools.DestroyAllChildren (m_ItemsGrid.gameObject);
		// StartCoroutine runs the body up to its first yield at once, and the only yield comes
		// after Reposition, so the grid is filled before OnOpened returns.
		StartCoroutine (OnOpenedCoroutine (revardData));
	}
	
	private IEnumerator OnOpenedCoroutine(ReputationEventRevardData revardData)
	{
		if (revardData.m_Exp > 0)
		{
			var itemPanel = AddPanelToAwardItemsGrid();
			itemPanel.EnableLack = false;
			itemPanel.Init(UIResourceItem.EXPERIENCE, revardData.m_Exp, true);
		}
		if (revardData.m_MoneyGame > 0)
		{
			var itemPanel = AddPanelToAwardItemsGrid();
			itemPanel.EnableLack = false;
			itemPanel.Init(UIResourceItem.SILVER, revardData.m_MoneyGame, true);
		}
		if (revardData.m_MoneyReal > 0)
		{
			var itemPanel = AddPanelToAwardItemsGrid();
			itemPanel.EnableLack = false;
			itemPanel.Init(UIResourceItem.GOLD, revardData.m_MoneyReal, true);
		}

		foreach (var item in revardData.m_Items)
		{
			UIResourceItem itemPanel;
			// Items with more than one unit get the counted panel and single units only the image;
			// for example, a value of 1 uses ResourceItemImage.
			if (item.Value > 1)
			{
				itemPanel = AddPanelToAwardItemsGrid();
			}
			else
			{
				itemPanel = AddImageToAwardItemsGrid();
			}
			if (itemPanel != null)
			{
				itemPanel.EnableLack = false;
				itemPanel.Init(item.Key, item.Value, true);
			}
		}
		// Reposition lays out all added children once, after the last cell is created.
		m_ItemsGrid.Reposition();
		yield return new WaitForEndOfFrame();	
	}
	
	/// <summary>
	/// Returns null when there is no grid or when the loaded prefab has no UIResourceItem;
	/// otherwise it instantiates the prefab under the grid.
	/// </summary>
	private UIResourceItem AddPanelToAwardItemsGrid()
	{
		if (m_ItemsGrid == null)
		{
			return null;
		}

		var resourceItemPrefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/ResourceItem") as GameObject;
		if (resourceItemPrefab.GetComponent<UIResourceItem>() == null)
			return null;
		
		var instantiatedResourceItem = Tools.Instantiate(resourceItemPrefab, m_ItemsGrid.gameObject);			
		
		// Linking the cell's drag contents to the panel lets dragging on a cell scroll the list.
		if (m_DraggablePanel != null && instantiatedResourceItem != null)
		{
			var dragPanelComponent = instantiatedResourceItem.GetComponentInChildren<UIDragPanelContents>();
			if (dragPanelComponent != null)
			{
				dragPanelComponent.draggablePanel = m_DraggablePanel;
			}
		}
		return instantiatedResourceItem != null ? instantiatedResourceItem.GetComponent<UIResourceItem>() : null;
	}
	
	/// <summary>
	/// Same steps as AddPanelToAwardItemsGrid, using the image prefab.
	/// </summary>
	private UIResourceItem AddImageToAwardItemsGrid()
	{
		if (m_ItemsGrid == null)
		{
			return null;
		}
		
		var resourceItemPrefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/ResourceItemImage") as GameObject;
		if (resourceItemPrefab.GetComponent<UIResourceItem>() == null)
			return null;
		
		var instantiatedResourceItem = Tools.Instantiate(resourceItemPrefab, m_ItemsGrid.gameObject);			
		
		if (m_DraggablePanel != null && instantiatedResourceItem != null)
		{
			var dragPanelComponent = instantiatedResourceItem.GetComponentInChildren<UIDragPanelContents>();
			if (dragPanelComponent != null)
			{
				dragPanelComponent.draggablePanel = m_DraggablePanel;
			}
		}
		return instantiatedResourceItem != null ? instantiatedResourceItem.GetComponent<UIResourceItem>() : null;
	}
	
	private void OnCloseButtonClicked(UIBaseControl obj)
	{
		Close();
	}
}
