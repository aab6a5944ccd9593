/*
 * Shows one collection at a time from the collection items loaded when the window opens, and lets
 * the player page through them and claim the one on screen. RefreshCollectionItems rebuilds four
 * grids from the collection at m_currentCollectionItem: its items, its prerequisites, its
 * experience and money rewards, and its item rewards. It then sets the collect button from
 * CanCollectCollection. The previous and next buttons move the index within bounds and refresh.
 * Collecting gathers the drops, collects each one, closes this window and opens the reward window
 * with those drops.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UICollectionWindow : UIBaseWindow 
{
    [SerializeField]
    private UIGrid m_collectionItemsGrid;
    [SerializeField] 
    private UIGridPlus m_prerequisiteItemsGrid;
    [SerializeField] 
    private UIGridPlus m_rewardMoneyGrid;
    [SerializeField] 
    private UIGridPlus m_rewardItemGrid;
    [SerializeField]
    private UIBaseButton m_prevCollectionButton;
    [SerializeField] 
    private UIBaseButton m_nextCollectionButton;
    [SerializeField] 
    private UILabel m_collectionName;
    [SerializeField] 
    private UIBaseButton m_closeWindow;
    [SerializeField] 
    private UIUpgradeButton m_collectButton;

    [SerializeField] 
    private GameObject m_collectionItemPrefab;
    [SerializeField] 
    private GameObject m_prerequisiteItemPrefab;
    [SerializeField] 
    private GameObject m_rewardItemPrefab;
    [SerializeField] 
    private GameObject m_rewardMoneyItemPrefab;

    /// <summary>
    /// Filled by OnOpened and null until the window has first opened; RefreshCollectionItems and
    /// the paging methods check for that.
    /// </summary>
    private CollectionItem[] m_collections;

    /// <summary>
    /// Index into m_collections of the collection on screen. OnOpened does not reset it, so a
    /// reopened window starts at the same position as before.
    /// </summary>
    private int m_currentCollectionItem;
    
    private void Awake()
    {
        // Clears whatever children the grids hold in the scene, so only entries built by
        // RefreshCollectionItems appear.
        Drameren.Tools.DestroyAllChildren(m_collectionItemsGrid.transform);
        Drameren.Tools.DestroyAllChildren(m_prerequisiteItemsGrid.transform);
        Drameren.Tools.DestroyAllChildren(m_rewardItemGrid.transform);
        Drameren.Tools.DestroyAllChildren(m_rewardMoneyGrid.transform);

        m_prevCollectionButton.OnButtonClick += OnPrevCollection;
        m_nextCollectionButton.OnButtonClick += OnNextCollection;
        m_closeWindow.OnButtonClick += OnCloseWindowClick;
        m_collectButton.OnButtonClick += OnCollectCollectionClick;
    }

    private void OnDestroy()
    {
        m_prevCollectionButton.OnButtonClick -= OnPrevCollection;
        m_nextCollectionButton.OnButtonClick -= OnNextCollection;
    }

    protected override void OnOpened(object context)
    {
        m_collections = PrefabData<ItemManager>.Instance.GetItems<CollectionItem>(true).ToArray();
        RefreshCollectionItems();
    }

    private void RefreshCollectionItems()
    {
        // With no collections the method returns before clearing, so the grids and the collect
        // button keep their earlier state.
        if (m_collections == null || m_collections.Length == 0)
        {
            return;
        }

        // Every refresh starts from empty grids, so entries from the previously shown collection
        // are removed before the new ones are built.
        Drameren.Tools.DestroyAllChildren(m_collectionItemsGrid.transform);
        Drameren.Tools.DestroyAllChildren(m_prerequisiteItemsGrid.transform);
        Drameren.Tools.DestroyAllChildren(m_rewardItemGrid.transform);
        Drameren.Tools.DestroyAllChildren(m_rewardMoneyGrid.transform);

        CollectionItem activeCollection = m_collections[m_currentCollectionItem];
        m_collectionName.text = LocMan.GetStr(activeCollection.m_itemNameKey);
        foreach (ItemPrice item in activeCollection.m_collectionItems)
        {
            UICollectionItem uiCollectionItem = (Drameren.Tools.Instantiate(m_collectionItemPrefab, m_collectionItemsGrid.gameObject)).GetComponent<UICollectionItem>();
            uiCollectionItem.Init(item.m_ItemId);
        }
        // Set after all children are added, so the grid lays out the full set.
        m_collectionItemsGrid.repositionNow = true;
        foreach (ItemPrice prerequisiteItem in activeCollection.m_prerequisiteItems)
        {
            UIPrerequisiteItem uiPrerequisiteItem = (Drameren.Tools.Instantiate(m_prerequisiteItemPrefab, m_prerequisiteItemsGrid.gameObject)).GetComponent<UIPrerequisiteItem>();
            uiPrerequisiteItem.Init(prerequisiteItem);
        }
        m_prerequisiteItemsGrid.repositionNow = true;
        // Each of the three rewards gets an entry only when it is above zero, so the money grid
        // holds zero to three entries. A collection giving 50 experience and 0 of both moneys
        // shows one entry. Each entry passes a fixed id where reward items pass their item id.
        if (activeCollection.m_rewardExperience > 0)
        {
            UIItemView rewardExperiense = (Drameren.Tools.Instantiate(m_rewardMoneyItemPrefab, m_rewardMoneyGrid.gameObject)).GetComponent<UIItemView>();
            rewardExperiense.Init(string.Empty, 900005, activeCollection.m_rewardExperience.ToString());
        }
        if (activeCollection.m_rewardMoneyGame > 0)
        {
            UIItemView rewardMGame = (Drameren.Tools.Instantiate(m_rewardMoneyItemPrefab, m_rewardMoneyGrid.gameObject)).GetComponent<UIItemView>();
            rewardMGame.Init(string.Empty, 900004, activeCollection.m_rewardMoneyGame.ToString());
        }
        if (activeCollection.m_rewardMoneyReal > 0)
        {
            UIItemView rewardMReal = (Drameren.Tools.Instantiate(m_rewardMoneyItemPrefab, m_rewardMoneyGrid.gameObject)).GetComponent<UIItemView>();
            rewardMReal.Init(string.Empty, 900003, activeCollection.m_rewardMoneyReal.ToString());
        }
        m_rewardMoneyGrid.repositionNow = true;
        foreach (ItemPrice rewardItem in activeCollection.m_rewardItems)
        {
            BaseItem item = PrefabData<ItemManager>.Instance.GetItem(rewardItem.m_ItemId);
            UIItemView uiItem = (Drameren.Tools.Instantiate(m_rewardItemPrefab, m_rewardItemGrid.gameObject)).GetComponent<UIItemView>();
            // The amount text is empty for a single item: an amount of 1 shows only the icon and
            // name, while an amount of 3 shows "3".
            uiItem.Init(LocMan.GetStr(item.m_itemNameKey), rewardItem.m_ItemId, rewardItem.m_Amount > 1 ? rewardItem.m_Amount.ToString() : string.Empty);
        }
        m_rewardItemGrid.repositionNow = true;

        // Re-evaluated on every refresh, so paging to a collection that cannot yet be collected
        // disables the button.
        if (!Drameren.Tools.CanCollectCollection(m_collections[m_currentCollectionItem].m_itemId))
        {
            m_collectButton.SetState(UIUpgradeButton.State.Disabled);
        }
        else
        {
            m_collectButton.SetState(UIUpgradeButton.State.Normal);
        }
    }

    private void NextCollection()
    {
        // Paging stops at the ends instead of wrapping. With 3 collections, Next at index 2 and
        // Prev at index 0 do nothing and skip the refresh.
        if (m_collections != null && (m_currentCollectionItem + 1) < m_collections.Length)
        {
            m_currentCollectionItem++;
            RefreshCollectionItems();
        }
    }

    private void PrevCollection()
    {
        if (m_collections != null && (m_currentCollectionItem - 1) >= 0)
        {
            m_currentCollectionItem--;
            RefreshCollectionItems();
        }
    }

    private void OnCollectCollectionClick(UIBaseControl obj)
    {
        // Checked again on click instead of relying on the button state set at the last refresh.
        if (Drameren.Tools.CanCollectCollection(m_collections[m_currentCollectionItem].m_itemId))
        {
            // The same list is first collected drop by drop and then handed to the reward window,
            // so that window receives drops on which Collect has already run.
            List<Drop> dropList = Drameren.Tools.CollectCollection(m_collections[m_currentCollectionItem].m_itemId);
            foreach (Drop drop in dropList)
            {
                drop.Collect();
            }
            Close();
            WindowsManager.Instance.OpenWindow("UIRewardWindow", new RewardWindowData(){m_drop = dropList});
        }
    }

    private void OnCloseWindowClick(UIBaseControl obj)
    {
        Close();
    }
    
    private void OnNextCollection(UIBaseControl obj)
    {
        NextCollection();
    }

    private void OnPrevCollection(UIBaseControl obj)
    {
        PrevCollection();
    }
}
