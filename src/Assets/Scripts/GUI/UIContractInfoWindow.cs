/*
 * Shows a contract's name, description and the rewards it can give, with each reward's chance, in
 * a scrolling grid. OnOpened closes at once if the context is not a ContractItem. Otherwise it
 * attaches close handlers, fills the text, clears the grid and starts a coroutine. The coroutine
 * adds panels, grows the frame to fit them, waits for the end of the frame, then sets the scroll
 * panel's clip area from two corner markers.
 */
using UnityEngine;
using System.Collections;

public class UIContractInfoWindow : UIBaseWindow
{
	[SerializeField]
	private UISprite 					m_windowFrameSprite;
	
	[SerializeField]
	private UIBaseImage 				m_contractItemImage;
	
	[SerializeField]
	private UILabel 					m_contractNameLabel;
	
	[SerializeField]
	private UILabel 					m_contractDescriptionLabel;
	
	[SerializeField]
	private UIBaseButton 				m_closeButton;
	
	[SerializeField]
	private UIBaseButton 				m_screenPlane;

	[SerializeField]
	private UIAllignedGridPlus			m_awardItemsGrid;
	
	[SerializeField]
	private UIDraggablePanel			m_draggablePanel;
	
	[SerializeField]
	private Transform					m_dragPanelTopLeft;
	
	[SerializeField]
	private Transform					m_dragPanelBottomRight;

	// ----------------------------------
	
	protected override void OnOpened(object contextObj)
	{
		ContractItem contractItem = contextObj as ContractItem;

		if(contractItem == null)
		{
			Close();

			return;
		}
		
		m_closeButton.OnButtonClick += OnCloseButtonClicked;
		// Clicking the background plane closes the window too.
		m_screenPlane.OnButtonClick += OnCloseButtonClicked;
		
		m_contractItemImage.TextureId = contractItem.m_itemId;
		m_contractNameLabel.text = LocMan.GetStr(contractItem.m_itemNameKey);
		m_contractDescriptionLabel.text = LocMan.GetStr(contractItem.m_itemDescriptionKey);
		
		// FILL AWARD ITEMS GRID
		
		Drameren.Tools.DestroyAllChildren(m_awardItemsGrid.gameObject);
		
		StartCoroutine(OnOpenedCoroutine(contractItem));
	}

	private IEnumerator OnOpenedCoroutine(ContractItem contractItem)
	{
		// Only items in available groups, and only those unlocked and available themselves, are
		// listed.
		foreach(RewardContainerGroup rewardGroup in contractItem.m_completeRewards.Groups)
		{
			float groupChance = rewardGroup.Chance;
			
			if(rewardGroup.Available)
			{
				foreach(RewardContainerItem rewardItem in rewardGroup.Items)
				{
					BaseItem reward = PrefabData<ItemManager>.Instance.GetItem(rewardItem.ItemId);

					if(reward.CheckUnlock() && reward.IsAvailable())
					{
						
						UIContractsInfoAwardItem itemPanel = AddPanelToAwardItemsGrid();
					
						itemPanel.m_TextureId = rewardItem.ItemId;
						// The shown chance is the item's weight times its group's chance; weight
						// 0.5 in a group with chance 0.4 gives 0.2.
						itemPanel.m_AwardChance = rewardItem.ChanceWeight * groupChance;
						itemPanel.m_ItemName = LocMan.GetStr(reward.m_itemNameKey);
						
						//for clear up cliping logic cleaning
						itemPanel.gameObject.AddComponent<UIDragPanelContents>();
						itemPanel.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
					}
				}
			}
		}
		
		// If nothing qualified, one placeholder panel is added so the grid is never empty.
		if(m_awardItemsGrid.transform.childCount == 0)
		{
			UIContractsInfoAwardItem dummiePanel = AddPanelToAwardItemsGrid();
			dummiePanel.m_isDummie = true;

			//for clear up cliping logic cleaning
			dummiePanel.gameObject.AddComponent<UIDragPanelContents>();
			dummiePanel.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
		}
		
		m_awardItemsGrid.Reposition();	
		
		// calc
		
		Vector3 newScale = m_windowFrameSprite.transform.localScale;
		// The frame grows by one cell per panel after the first, capped at two and a half cells: 1
		// panel adds 0, 3 panels add 2 cells, and 10 panels add 2.5.
		newScale.y += Mathf.Min(m_awardItemsGrid.transform.childCount - 1, 2.5f) * m_awardItemsGrid.cellHeight;
		m_windowFrameSprite.transform.localScale = newScale;
		
		// The clip area is computed only after this frame ends, following the frame resize above.
		yield return new WaitForEndOfFrame();
		
		Vector4 newClipping;
		// The clip range is center x, center y, width, height; corners (-100, 50) and (100, -50)
		// give (0, 0, 200, 100).
		newClipping.x = (m_dragPanelTopLeft.localPosition.x + m_dragPanelBottomRight.localPosition.x) / 2; // center of the line
		newClipping.y = (m_dragPanelTopLeft.localPosition.y + m_dragPanelBottomRight.localPosition.y) / 2; // center of the column
		newClipping.z = -(m_dragPanelTopLeft.localPosition.x - m_dragPanelBottomRight.localPosition.x); // width
		newClipping.w = m_dragPanelTopLeft.localPosition.y - m_dragPanelBottomRight.localPosition.y; // height
		m_draggablePanel.panel.clipRange = newClipping;
	}
	
	/// <summary>
	/// Instantiates one award panel under the grid. It returns null when the grid is missing, when
	/// the prefab lacks the award component, or when instantiation yields nothing.
	/// </summary>
	private UIContractsInfoAwardItem AddPanelToAwardItemsGrid()
	{
		if(m_awardItemsGrid == null)
		{
			return null;
		}
		
		string resourcePath = "Prefabs/GUI/Windows/GridItems/ContractsInfoAwardItem";
		var prefabTmp = DynamicContentProvider.Load(resourcePath) as GameObject;
		
		UIContractsInfoAwardItem awardItem = prefabTmp.GetComponent<UIContractsInfoAwardItem>();
		
		if(awardItem == null)
		{
			return null;
		}
		
		var resultObj  = Drameren.Tools.Instantiate(prefabTmp, m_awardItemsGrid.gameObject);
		
		return (resultObj != null) ? resultObj.GetComponent<UIContractsInfoAwardItem>() : null;
	}
	
	private void OnCloseButtonClicked(UIBaseControl obj)
	{
		Close();
	}
}
