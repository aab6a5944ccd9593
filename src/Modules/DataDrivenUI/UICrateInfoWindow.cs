/*
 * Shows a crate's picture, name and description, and fills a scrolling grid with the items the
 * crate can drop, each with its best chance. OnOpened closes the window for any context that is
 * not a CrateItem. Otherwise it wires the close button and the background plane to Close, clears
 * old grid children and starts a coroutine. The coroutine merges the available reward groups into
 * a list of unique items and spawns one panel per item, or one dummy panel when the list is empty.
 * It then grows the frame to fit and, a frame later, sets the scroll clip area from two marker
 * transforms.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class UICrateInfoWindow : UIBaseWindow
{
	[SerializeField]
	private UISprite m_windowFrameSprite;

	[SerializeField]
	private UIBaseImage m_contractItemImage;

	[SerializeField]
	private UIWindowCaption m_WindowCaption;

	[SerializeField]
	private UILabel m_contractDescriptionLabel;

	[SerializeField]
	private UIBaseButton m_closeButton;

	[SerializeField]
	private UIBaseButton m_screenPlane;

	[SerializeField]
	private UIAllignedGridPlus m_awardItemsGrid;

	[SerializeField]
	private UIDraggablePanel m_draggablePanel;

	[SerializeField]
	private Transform m_dragPanelTopLeft;

	[SerializeField]
	private Transform m_dragPanelBottomRight;

	protected override void OnOpened(object contextObj)
	{
		CrateItem crateItem = contextObj as CrateItem;
		if (crateItem == null)
		{
			Close();
			return;
		}
		m_closeButton.OnButtonClick += OnCloseButtonClicked;
		m_screenPlane.OnButtonClick += OnCloseButtonClicked;
		m_contractItemImage.TextureId = crateItem.m_itemId;
		m_WindowCaption.text = LocMan.GetStr(crateItem.m_itemNameKey);
		m_contractDescriptionLabel.text = LocMan.GetStr(crateItem.m_itemDescriptionKey);
		// Clearing the grid first keeps panels from an earlier opening from mixing with the new
		// ones.
		Tools.DestroyAllChildren(m_awardItemsGrid.gameObject);
		StartCoroutine(OnOpenedCoroutine(crateItem));
	}

	private IEnumerator OnOpenedCoroutine(CrateItem crateItem)
	{
		List<CrateRewardInfo> uniqueRewards = new List<CrateRewardInfo>();
		foreach (RewardContainerGroup rewardGroup in crateItem.m_completeRewards.Groups)
		{
			float groupChance = rewardGroup.Chance;
			if (!rewardGroup.Available)
			{
				continue;
			}
			foreach (RewardContainerItem rewardContainerItem in rewardGroup.Items)
			{
				BaseItem rewardItem = PrefabData<ItemManager>.Instance.GetItem(rewardContainerItem.ItemId);
				// Duplicates are matched by item reference, so an item listed in several groups,
				// or twice in one group, keeps a single entry.
				CrateRewardInfo crateRewardInfo = uniqueRewards.FirstOrDefault((CrateRewardInfo arg) => arg.m_Item == rewardItem);
				if (crateRewardInfo != null)
				{
					// For a duplicate the highest weight-times-group-chance wins, not the sum;
					// e.g. weights 2 and 5 in groups of chance 0.5 and 0.1 give 1.0 and 0.5, so
					// the panel shows 1.0.
					crateRewardInfo.m_Chance = Mathf.Max(crateRewardInfo.m_Chance, (float)rewardContainerItem.ChanceWeight * groupChance);
				}
				else if (rewardItem.CheckUnlock() && rewardItem.IsAvailable())
				{
					// Only items that pass CheckUnlock and IsAvailable are stored; a later
					// duplicate of a skipped item finds no entry and is checked again.
					crateRewardInfo = new CrateRewardInfo();
					crateRewardInfo.m_Item = rewardItem;
					crateRewardInfo.m_Chance = (float)rewardContainerItem.ChanceWeight * groupChance;
					uniqueRewards.Add(crateRewardInfo);
				}
			}
		}
		int panelsCount = 0;
		for (int i = 0; i < uniqueRewards.Count; i++)
		{
			CrateRewardInfo crateRewardInfo2 = uniqueRewards[i];
			UIContractsInfoAwardItem currentPanel = AddPanelToAwardItemsGrid();
			currentPanel.m_TextureId = crateRewardInfo2.m_Item.m_itemId;
			currentPanel.m_AwardChance = crateRewardInfo2.m_Chance;
			currentPanel.m_ItemName = LocMan.GetStr(crateRewardInfo2.m_Item.m_itemNameKey);
			currentPanel.gameObject.AddComponent<UIDragPanelContents>();
			currentPanel.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
			// The name is the item's sort index padded to six digits, e.g. 42 becomes "000042", so
			// names compare as strings in numeric order.
			currentPanel.name = crateRewardInfo2.m_Item.m_sortIndex.ToString("D6");
			panelsCount++;
		}
		// With no rewards a single dummy panel is added, so the grid is never empty and
		// panelsCount is at least 1.
		if (uniqueRewards.Count == 0)
		{
			UIContractsInfoAwardItem currentPanel2 = AddPanelToAwardItemsGrid();
			currentPanel2.m_isDummie = true;
			currentPanel2.gameObject.AddComponent<UIDragPanelContents>();
			currentPanel2.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
			panelsCount++;
		}
		m_awardItemsGrid.Reposition();
		Vector3 newScale = m_windowFrameSprite.transform.localScale;
		// The frame grows by panelsCount - 1 cells, capped at 1.5: one panel adds nothing, two add
		// one cellHeight, and three or more add 1.5 cellHeight (150 for a cellHeight of 100).
		newScale.y += Mathf.Min(panelsCount - 1, 1.5f) * m_awardItemsGrid.cellHeight;
		m_windowFrameSprite.transform.localScale = newScale;
		// Waiting for the end of the frame means the markers are read after this frame's scale
		// change and grid layout have been applied.
		yield return new WaitForEndOfFrame();
		// The clip range is centre x, centre y, width and height between the two markers; a
		// top-left of (-200, 150) and a bottom-right of (200, -150) give (0, 0, 400, 300).
		Vector4 newClipping = default(Vector4);
		newClipping.x = (m_dragPanelTopLeft.localPosition.x + m_dragPanelBottomRight.localPosition.x) / 2f;
		newClipping.y = (m_dragPanelTopLeft.localPosition.y + m_dragPanelBottomRight.localPosition.y) / 2f;
		newClipping.z = 0f - (m_dragPanelTopLeft.localPosition.x - m_dragPanelBottomRight.localPosition.x);
		newClipping.w = m_dragPanelTopLeft.localPosition.y - m_dragPanelBottomRight.localPosition.y;
		m_draggablePanel.panel.clipRange = newClipping;
		m_draggablePanel.ResetPosition();
	}

	/// <summary>
	/// Loads the award-item prefab and instantiates it under the grid; returns null when the grid
	/// is unset, the prefab lacks UIContractsInfoAwardItem, or instantiation yields null.
	/// </summary>
	private UIContractsInfoAwardItem AddPanelToAwardItemsGrid()
	{
		if (m_awardItemsGrid == null)
		{
			return null;
		}
		GameObject gameObject = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/ContractsInfoAwardItem") as GameObject;
		if (gameObject.GetComponent<UIContractsInfoAwardItem>() == null)
		{
			return null;
		}
		GameObject gameObject2 = Tools.Instantiate(gameObject, m_awardItemsGrid.gameObject);
		return (!(gameObject2 != null)) ? null : gameObject2.GetComponent<UIContractsInfoAwardItem>();
	}

	private void OnCloseButtonClicked(UIBaseControl obj)
	{
		Close();
	}

	/// <summary>
	/// One merged drop entry: the item and its highest weighted chance across groups.
	/// </summary>
	private class CrateRewardInfo
	{
		public BaseItem m_Item;

		public float m_Chance;
	}
}
