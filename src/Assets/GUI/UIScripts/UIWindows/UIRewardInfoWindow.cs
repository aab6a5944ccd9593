/*
 * Lists the rewards a player may get, as rows in a scrollable grid. The rewards come either from a
 * RewardContainer of weighted random groups or from an ItemPrice array of assured items. OnOpened
 * picks the mode from the context's type, sets the caption and description, and starts a
 * coroutine. That coroutine fills the grid, sizes the window frame and, one frame later, sets the
 * scroll panel's clip rectangle from two marker transforms. A context of any other type closes the
 * window at once.
 */
using UnityEngine;
using System.Collections;
using Drameren;

public class UIRewardInfoWindow : UIBaseWindow
{
    [SerializeField]
    private UISprite                        m_windowFrameSprite = null;

	[SerializeField]
	private UIWindowCaption						m_WindowCaption = null;

    [SerializeField]
    private UILabel                             m_RewardDescriptionLabel = null;

    [SerializeField]
    private UIBaseButton                 m_closeButton = null;

    [SerializeField]
    private UIBaseButton                 m_screenPlane = null;

    [SerializeField]
    private UIAllignedGridPlus              m_awardItemsGrid = null;

    [SerializeField]
    private UIDraggablePanel                m_draggablePanel = null;

    [SerializeField]
    private Transform                       m_dragPanelTopLeft = null;

    [SerializeField]
    private Transform                       m_dragPanelBottomRight = null;

    [SerializeField]
    private GameObject                      m_ScrollBar = null;

    private RewardContainer                 m_RewardContainer = null;

    private ItemPrice[]                     m_RewardItems = null;

    protected override void OnOpened(object contextObj)
    {
        m_closeButton.OnButtonClick += OnCloseButtonClicked;
        m_screenPlane.OnButtonClick += OnCloseButtonClicked;

        // Removes rows left over from a previous opening before new ones are added.
        m_awardItemsGrid.gameObject.DestroyAllChildren();

        // RewardContainer is tested first; if the cast gives null, the same context is tried as an
        // ItemPrice array.
        m_RewardContainer = contextObj as RewardContainer;

        if (m_RewardContainer != null)
        {
			m_WindowCaption.SetText(LocMan.GetStr("reward_window_random_caption"));
			m_RewardDescriptionLabel.text = LocMan.GetStr("crate_item_possible_label");

            StartCoroutine(OnOpenedCoroutine(m_RewardContainer));
            return;
        }

        m_RewardItems = contextObj as ItemPrice[];

        if (m_RewardItems != null)
        {
			m_WindowCaption.SetText(LocMan.GetStr("reward_window_assured_caption"));
			m_RewardDescriptionLabel.text = LocMan.GetStr("reward_window_assured_label");

            StartCoroutine(OnOpenedRewardItemsCoroutine(m_RewardItems));
            return;
        }

        Close();
    }

    /// <summary>
    /// Adds one row for each item of each available group, but only when the item is unlocked and
    /// available. The shown chance is the item weight times the group chance.
    /// </summary>
    private IEnumerator OnOpenedCoroutine(RewardContainer rewardContainer)
    {
        foreach (RewardContainerGroup rewardGroup in rewardContainer.Groups)
        {
            var groupChance = rewardGroup.Chance;

            if(rewardGroup.Available)
            {
                foreach (var rewardItem in rewardGroup.Items)
                {
                    var reward = PrefabData<ItemManager>.Instance.GetItem(rewardItem.ItemId);

                    if (reward.CheckUnlock() && reward.IsAvailable() ) 
                    {
                        var itemPanel = AddPanelToAwardItemsGrid();

                        itemPanel.m_TextureId = rewardItem.ItemId;
                        // Example: a weight of 0.5 in a group with chance 0.2 shows 0.1.
                        itemPanel.m_AwardChance = rewardItem.ChanceWeight * groupChance;
                        itemPanel.ItemCount = rewardItem.Amount;
                        itemPanel.m_ItemName = LocMan.GetStr(reward.m_itemNameKey);

                        // Each row gets a UIDragPanelContents bound to the draggable panel, so
                        // dragging on a row scrolls the list.
                        itemPanel.gameObject.AddComponent<UIDragPanelContents>();
                        itemPanel.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;

                    }
                }
            }
        }

        // When no item passes the filters, a single dummy row is added so the list is never empty.
        if (m_awardItemsGrid.transform.childCount == 0)
        {
            var dummiePanel = AddPanelToAwardItemsGrid();
            dummiePanel.m_isDummie = true;
            dummiePanel.gameObject.AddComponent<UIDragPanelContents>();
            dummiePanel.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
        }

        m_awardItemsGrid.Reposition();

        var newScale = m_windowFrameSprite.transform.localScale;

        // Frame height grows with the row count up to two and a half rows, plus 180 units. With a
        // cellHeight of 100, one row gives 280 and five rows give 430.
        newScale.y = Mathf.Min(m_awardItemsGrid.transform.childCount, 2.5f) * m_awardItemsGrid.cellHeight + 180f;
        m_windowFrameSprite.transform.localScale = newScale;

        // The scroll bar appears only when there are three or more rows.
        m_ScrollBar.SetActive(m_awardItemsGrid.transform.childCount > 2);

        // Marker positions are read after the end of this frame, once the frame rescale and the
        // grid reposition have run.
        yield return new WaitForEndOfFrame();

        Vector4 newClipping;

        // The clip centre is the midpoint of the two markers; z is the width (right minus left)
        // and w is the height (top minus bottom). Markers at (-200, 150) and (200, -150) give a
        // centre of (0, 0) and a size of 400 by 300.
        newClipping.x = (m_dragPanelTopLeft.localPosition.x + m_dragPanelBottomRight.localPosition.x) / 2;
        newClipping.y = (m_dragPanelTopLeft.localPosition.y + m_dragPanelBottomRight.localPosition.y) / 2;
        newClipping.z = -(m_dragPanelTopLeft.localPosition.x - m_dragPanelBottomRight.localPosition.x);
        newClipping.w = m_dragPanelTopLeft.localPosition.y - m_dragPanelBottomRight.localPosition.y;

        m_draggablePanel.panel.clipRange = newClipping;

        // Moves the content back to its start position within the new clip area.
        m_draggablePanel.ResetPosition();
    }

    /// <summary>
    /// Uses the same layout as OnOpenedCoroutine, but for an assured list. Every shown item has
    /// chance 1 and takes its amount from the ItemPrice, and items that fail the unlock or
    /// availability check are left out.
    /// </summary>
    private IEnumerator OnOpenedRewardItemsCoroutine(ItemPrice[] rewardItems)
    {
        foreach (var rewardItem in rewardItems)
        {
            var reward = PrefabData<ItemManager>.Instance.GetItem(rewardItem.m_ItemId);

            if (reward.CheckUnlock() && reward.IsAvailable())
            {
                var itemPanel = AddPanelToAwardItemsGrid();

                itemPanel.m_TextureId = rewardItem.m_ItemId;
                itemPanel.m_AwardChance = 1f;
                itemPanel.m_ItemName = LocMan.GetStr(reward.m_itemNameKey);
                itemPanel.ItemCount = rewardItem.m_Amount;

                itemPanel.gameObject.AddComponent<UIDragPanelContents>();
                itemPanel.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
            }
        }

        if (m_awardItemsGrid.transform.childCount == 0)
        {
            var dummiePanel = AddPanelToAwardItemsGrid();
            dummiePanel.m_isDummie = true;
            dummiePanel.gameObject.AddComponent<UIDragPanelContents>();
            dummiePanel.gameObject.GetComponent<UIDragPanelContents>().draggablePanel = m_draggablePanel;
        }

        m_awardItemsGrid.Reposition();

        var newScale = m_windowFrameSprite.transform.localScale;

        newScale.y = Mathf.Min(m_awardItemsGrid.transform.childCount, 2.5f) * m_awardItemsGrid.cellHeight + 180f;
        m_windowFrameSprite.transform.localScale = newScale;

        m_ScrollBar.SetActive(m_awardItemsGrid.transform.childCount > 2);

        yield return new WaitForEndOfFrame();

        Vector4 newClipping;

        newClipping.x = (m_dragPanelTopLeft.localPosition.x + m_dragPanelBottomRight.localPosition.x) / 2;
        newClipping.y = (m_dragPanelTopLeft.localPosition.y + m_dragPanelBottomRight.localPosition.y) / 2;
        newClipping.z = -(m_dragPanelTopLeft.localPosition.x - m_dragPanelBottomRight.localPosition.x);
        newClipping.w = m_dragPanelTopLeft.localPosition.y - m_dragPanelBottomRight.localPosition.y;

        m_draggablePanel.panel.clipRange = newClipping;

        m_draggablePanel.ResetPosition();
    }

    /// <summary>
    /// Instantiates one row prefab under the grid and returns its UIContractsInfoAwardItem. It
    /// returns null if the grid is unset, the prefab lacks that component or instantiation gives
    /// null.
    /// </summary>
    private UIContractsInfoAwardItem AddPanelToAwardItemsGrid()
    {
        if (m_awardItemsGrid == null)
            return null;

        var prefab = DynamicContentProvider.Load("Prefabs/GUI/Windows/GridItems/RewardInfoWindowItem") as GameObject;

        if (prefab.GetComponent<UIContractsInfoAwardItem>() == null)
            return null;

        var itemObj = Tools.Instantiate(prefab, m_awardItemsGrid.gameObject);

        return itemObj != null ? itemObj.GetComponent<UIContractsInfoAwardItem>() : null;
    }

    private void OnCloseButtonClicked(UIBaseControl obj)
    {
        Close();    
    }
}
