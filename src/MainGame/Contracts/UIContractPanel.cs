/*
 * Lists contract panel items in a grid, pooling them so that reinitialising reuses hidden
 * instances instead of creating new ones. Init first moves every active item back to its cache,
 * decides between the normal and the alternative prefab for the whole list, then takes one item
 * per contract, optionally plus two sets of wrap copies. Each item instantiated here is subscribed
 * to OnContractButtonClick, which turns a click into a start, speed-up or collect event according
 * to the contract's state. OnDestroy tears down cached and active items alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drameren;
using UnityEngine;

public class UIContractPanel : MonoBehaviour
{
    [SerializeField]
    private UIContractPanelItem contractPanelItemPrefab;
    /// <summary>
    /// Leaving this prefab empty disables the alternative view altogether; when set, Init still
    /// uses it only for lists that pass its reward checks.
    /// </summary>
    [SerializeField]
    private UIContractPanelItem contractPanelItemAlternativePrefab;
    [SerializeField]
    private UIGrid m_Grid;
    /// <summary>
    /// When set, Init builds two extra copies of the whole list, kept as wrap items.
    /// </summary>
    [SerializeField] private bool m_CreateWrapItems;

    /// <summary>
    /// Active lists hold the items currently shown; the wrap list is kept apart so lookups such as
    /// ShowContractGuide see only the main items.
    /// </summary>
    public List<UIContractPanelItem> m_contractPanelActive = new List<UIContractPanelItem>();
    public List<UIContractPanelItem> m_contractPanelActiveWrap = new List<UIContractPanelItem>();

    /// <summary>
    /// Hidden items waiting for reuse, one cache per prefab kind, so a reused item matches the view
    /// it was built for.
    /// </summary>
    private readonly List<UIContractPanelItem> m_contractPanelCache = new List<UIContractPanelItem>();
    private readonly List<UIContractPanelItem> m_contractPanelCacheAlternative = new List<UIContractPanelItem>();


    #region events

    public event Action<Contract> OnSpeedUpContract;
    public event Action<Contract> OnStartContract;
    public event Action<Contract> OnCollectContract;

    #endregion

    void Awake()
    {
        if (m_Grid == null)
        {
            m_Grid = GetComponent<UIGrid>();
        }
    }

    #region private methods

    /// <summary>
    /// Closed and idle contracts raise OnStartContract; Working raises OnSpeedUpContract; any other
    /// state, such as waiting for close, raises OnCollectContract.
    /// </summary>
    private void OnContractButtonClick(UIContractPanelItem contractPanelItem)
    {
        if (contractPanelItem.Contract.State != ContractState.Closed && contractPanelItem.Contract.State != ContractState.Idle)
        {
            if (contractPanelItem.Contract.State == ContractState.Working)
            {
                if (OnSpeedUpContract != null)
                {
                    OnSpeedUpContract(contractPanelItem.Contract);
                }
            }
            else
            {
                if (OnCollectContract != null)
                {
                    OnCollectContract(contractPanelItem.Contract);
                }
            }
        }
        else
        {
            if (OnStartContract != null)
            {
                OnStartContract(contractPanelItem.Contract);
            }
        }
    }

    /// <summary>
    /// Each item is cleaned and unsubscribed before it is destroyed, then all four lists are
    /// emptied.
    /// </summary>
    void OnDestroy()
    {
        foreach (UIContractPanelItem item in m_contractPanelCacheAlternative)
        {
            item.Clean();
            item.OnContractButtonClick -= OnContractButtonClick;
            Tools.Destroy(item.gameObject);
        }
        foreach (UIContractPanelItem item in m_contractPanelCache)
        {
            item.Clean();
            item.OnContractButtonClick -= OnContractButtonClick;
			Tools.Destroy (item.gameObject);
        }
        foreach (UIContractPanelItem item in m_contractPanelActive)
        {
            item.Clean();
            item.OnContractButtonClick -= OnContractButtonClick;
			Tools.Destroy (item.gameObject);
        }
        foreach (UIContractPanelItem item in m_contractPanelActiveWrap)
        {
            item.Clean();
            item.OnContractButtonClick -= OnContractButtonClick;
            Tools.Destroy(item.gameObject);
        }
        m_contractPanelCache.Clear();
        m_contractPanelCacheAlternative.Clear();
		m_contractPanelActive.Clear();
        m_contractPanelActiveWrap.Clear();
    }

    #endregion

    #region public methods

    /// <summary>
    /// Every call rebuilds the grid from the given list; items from the previous call are hidden
    /// and cached, not destroyed.
    /// </summary>
    public void Init(List<UIContractPanelItemData> contractDataList, MapObjectStorage additionalStorage = null, bool showPlayerResources = true)
    {
        ClearActiveContractPanelItems();
        // The alternative view is kept only if every contract rewards no game money and at most
        // one item that is a crate or unknown to the item manager; for example a single contract
        // with two reward items switches the whole list to the normal view. An empty list keeps
        // the alternative view whenever its prefab is set.
        bool alternativeView = contractPanelItemAlternativePrefab != null;
        //если призы - только контейнеры, то идем напролом! если нет - только оригинальный вид
        if (alternativeView)
        {
            foreach (UIContractPanelItemData item in contractDataList)
            {
                if (item.Contract.ItemData.m_rewardItems.Length > 1)
                {
                    alternativeView = false;
                    break;
                }
                if (item.Contract.ItemData.m_rewardMoneyGame > 0)
                {
                    alternativeView = false;
                    break;
                }
                if (item.Contract.ItemData.m_rewardItems.Length == 1)
                {
                    BaseItem rewardItem = PrefabData<ItemManager>.Instance.GetItem(item.Contract.ItemData.m_rewardItems[0].m_ItemId);
                    if (rewardItem != null && !(rewardItem is CrateItem))
                    {
                        alternativeView = false;
                        break;
                    }
                }
            }
        }
        // The alternative view never shows the player's resources, whatever the caller passed.
        if (alternativeView)
        {
            showPlayerResources = false;
        }
        foreach (UIContractPanelItemData item in contractDataList)
        {
            UIContractPanelItem uiObject;
            if (alternativeView)
            {
                uiObject = CreateContractPanelItemAlternative();
            }
            else
            {
                uiObject = CreateContractPanelItem();
            }
            // The 02_ prefix for main items, with 01_ and 03_ for the two wrap sets, makes name
            // order put one wrap set before them and one after.
            uiObject.name = "02_" + item.Contract.ItemData.m_sortIndex + "_" + item.Contract.ItemData.m_itemLevel + "-contract";
            uiObject.Init(item, additionalStorage, showPlayerResources);

        }
        if (m_CreateWrapItems)
        {
            // With wrapping on, n contracts produce 3n items, for example 12 items for 4
            // contracts.
            bool wrap = true;
            foreach (UIContractPanelItemData item in contractDataList)
            {
                UIContractPanelItem uiObject = null;
                if (alternativeView)
                {
                    uiObject = CreateContractPanelItemAlternative(wrap);
                }
                else
                {
                    uiObject = CreateContractPanelItem(wrap);
                }
                uiObject.name = "01_" + item.Contract.ItemData.m_sortIndex + "_" + item.Contract.ItemData.m_itemLevel + "-wrap";

                uiObject.Init(item, additionalStorage, showPlayerResources);
            }
            foreach (UIContractPanelItemData item in contractDataList)
            {
                UIContractPanelItem uiObject = null;
                if (alternativeView)
                {
                    uiObject = CreateContractPanelItemAlternative(wrap);
                }
                else
                {
                    uiObject = CreateContractPanelItem(wrap);
                }
                uiObject.name = "03_" + item.Contract.ItemData.m_sortIndex + "_" + item.Contract.ItemData.m_itemLevel + "-wrap";

                uiObject.Init(item, additionalStorage, showPlayerResources);
            }
        }
        // Asks the grid to lay out the items that were just activated.
        m_Grid.repositionNow = true;
    }

    /// <summary>
    /// Pops from the end of the cache, which avoids shifting the list; the click handler is
    /// attached only when an item is instantiated, so a reused item relies on the subscription made
    /// then.
    /// </summary>
    private UIContractPanelItem CreateContractPanelItem(bool wrap = false) //не создаем новый, берем из кэша или cоздаем из префаба если кэш пуст и помещаем в активный список
    {
        UIContractPanelItem item = null;
        if (m_contractPanelCache.Count == 0)
        {
            item = Tools.Instantiate(contractPanelItemPrefab.gameObject, m_Grid.gameObject).GetComponent<UIContractPanelItem>();
            item.OnContractButtonClick += OnContractButtonClick;
        }
        else
        {
            int lastIndex = m_contractPanelCache.Count - 1;
            item = m_contractPanelCache[lastIndex];
            m_contractPanelCache.RemoveAt(lastIndex);
            item.gameObject.SetActive(true);
        }
        if (wrap)
        {
            m_contractPanelActiveWrap.Add(item);
        }
        else
        {
            m_contractPanelActive.Add(item);
        }
        return item;
    }

    private UIContractPanelItem CreateContractPanelItemAlternative(bool wrap = false) //не создаем новый, берем из кэша или cоздаем из префаба если кэш пуст и помещаем в активный список
    {
        UIContractPanelItem item = null;
        if (m_contractPanelCacheAlternative.Count == 0)
        {
            item = Tools.Instantiate(contractPanelItemAlternativePrefab.gameObject, m_Grid.gameObject).GetComponent<UIContractPanelItem>();
            // The flag tells ClearActiveContractPanelItems to return this item to the alternative
            // cache.
            item.m_AlternativePanel = true;
            item.OnContractButtonClick += OnContractButtonClick;
        }
        else
        {
            int lastIndex = m_contractPanelCacheAlternative.Count - 1;
            item = m_contractPanelCacheAlternative[lastIndex];
            m_contractPanelCacheAlternative.RemoveAt(lastIndex);
            item.gameObject.SetActive(true);
        }
        if (wrap)
        {
            m_contractPanelActiveWrap.Add(item);
        }
        else
        {
            m_contractPanelActive.Add(item);
        }
        return item;
    }

    /// <summary>
    /// Переносим все контракты в кэш
    /// </summary>
    private void ClearActiveContractPanelItems()
    {
        foreach (UIContractPanelItem item in m_contractPanelActive)
        {
            item.Clean();
            item.gameObject.SetActive(false);
            if (item.m_AlternativePanel)
            {
                m_contractPanelCacheAlternative.Add(item);
            }
            else
            {
                m_contractPanelCache.Add(item);
            }
        }
        foreach (UIContractPanelItem item in m_contractPanelActiveWrap)
        {
            item.Clean();
            item.gameObject.SetActive(false);
            if (item.m_AlternativePanel)
            {
                m_contractPanelCacheAlternative.Add(item);
            }
            else
            {
                m_contractPanelCache.Add(item);
            }
        }
        m_contractPanelActive.Clear();
        m_contractPanelActiveWrap.Clear();
    }

    public void ShowContractGuide(int contractItemId)
    {
        // Looks only among main items, not wrap copies, and takes the first match; with no match
        // nothing happens.
        UIContractPanelItem item = m_contractPanelActive.Where(x => x.Contract.ItemData.m_itemId == contractItemId).FirstOrDefault();

        if (item != null)
        {
            BaseGuide guide = item.startButton.GetComponent<BaseGuide>();
            guide.ShowGuide();
        }
    }
    #endregion
}
