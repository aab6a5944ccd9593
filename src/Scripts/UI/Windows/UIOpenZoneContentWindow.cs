/*
 * Shows what a global-map zone contains. Its cities go in one grid, and its active mines plus
 * certain city quarters go in a second grid. The sections are stacked vertically in a frame whose
 * height follows whichever sections are visible. The zone arrives as the open context; the window
 * rebuilds both lists from the city and mine managers, then arranges the blocks and resizes the
 * background. Refresh can run again at any time, and each run destroys the previous items before
 * creating new ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIOpenZoneContentWindow : UIBaseWindow
{
    #region Inspector

    [SerializeField]
    private UIBaseButton m_CloseButton;

    [SerializeField]
    private UIWidget m_BackgroundWidget;

    [SerializeField]
    private UIResizer m_FrameWidget;

    [SerializeField]
    private UIZoneCityItem m_CityItemPrefab;

    [SerializeField]
    private UIZoneMineItem m_MineItemPrefab;

    [SerializeField]
    private Transform m_CityBlock;

    [SerializeField]
    private Transform m_MineBlock;

    [SerializeField]
    private UIGridPlus m_CityGrid;

    [SerializeField]
    private UIGridPlus m_MineGrid;

    [SerializeField]
    private float m_SpaceBlockSize;

    [SerializeField]
    private float m_CityBlockSize;

    [SerializeField]
    private float m_MineBlockSize;

    /// <summary>
    /// Zone whose content is shown. It is null when the open context is not a GlobalMapZone,
    /// because the "as" cast yields null instead of throwing; both blocks are then emptied and
    /// hidden.
    /// </summary>
    private GlobalMapZone m_Zone;

    #endregion

    #region UIBaseWindow

    protected override void OnOpened(object baseContext)
    {
        m_Zone = baseContext as GlobalMapZone;
        
        Refresh();
        
        m_CloseButton.OnButtonClick += OnCloseButtonClicked;
    }

    protected override void OnClosed()
    {
        m_CloseButton.OnButtonClick -= OnCloseButtonClicked;
    }

    #endregion

    #region Methods

    public void Refresh()
    {
        RefreshCityContent();
        RefreshMineContent();
        // ArrangeContent must run after both refresh methods because it reads the block active
        // flags they set.
        ArrangeContent();
    }

    #endregion

    #region Private methods

    private void RefreshCityContent()
    {
        // Destroy all existing objects
        for (int i = 0; i < m_CityItems.Count; ++i)
        {
            Destroy(m_CityItems[i].gameObject);
        }
        m_CityItems.Clear();

        // Create new items
        if (m_Zone != null)
        {
            // Keeps the manager's order and takes only cities whose item id appears in the zone's
            // list; ids without a matching city produce nothing.
            CityScreenLogic[] citiesToDisplay = CityScreenManager.Instance.m_cities.Where(arg => m_Zone.Item.m_cityItemIds.Contains(arg.m_item.m_itemId)).ToArray();
            foreach (CityScreenLogic city in citiesToDisplay)
            {
                UIZoneCityItem item = CreateCityItem();
                m_CityItems.Add(item);
                item.Bind(city.m_item);
            }
        }

        // The block is active only with a zone and at least one city entry; ArrangeContent skips
        // inactive blocks when stacking.
        m_CityBlock.gameObject.SetActive(m_Zone != null && m_CityItems.Count > 0);
    }

    private void RefreshMineContent()
    {
        // Destroy all existing objects
        for (int i = 0; i < m_MineItems.Count; ++i)
        {
            Destroy(m_MineItems[i].gameObject);
        }
        m_MineItems.Clear();

        // Create new items
        if (m_Zone != null)
        {
            // A mine group is listed only when it belongs to the zone and has an active mine,
            // since the entry binds to that mine's item data.
            IEnumerable<MineGroupLogic> minesToDisplay = 
                MineManager.Instance.Groups.Where(arg => 
                    m_Zone.Item.m_mineGroupIds.Contains(arg.Id) &&
                    arg.ActiveMine != null); 
            foreach (MineGroupLogic mine in minesToDisplay)
            {
                UIZoneMineItem item = CreateMineItem();
                // The "002" prefix (and "001" for quarters below) is prepended to the instance's
                // existing name, keeping mine and quarter entries distinguishable in the grid.
                item.name = "002" + item.gameObject.name;
                m_MineItems.Add(item);
                item.Bind(mine.ActiveMine.ItemData);
            }

            // Quarters of the four listed types, from each of the zone's cities, share the mine
            // grid and are bound to their quarter item; cities GetCity cannot find are skipped.
            foreach (var cityItemId in m_Zone.Item.m_cityItemIds)
            {
                CityScreenLogic city = CityScreenManager.Instance.GetCity(cityItemId);
                if(city != null)
                {
                    var quarters = city.GetQuarters()
                        .Where(x=>x.m_item.m_type == QuarterItem.QuarterType.TransportAir ||
                            x.m_item.m_type == QuarterItem.QuarterType.Science ||
                            x.m_item.m_type == QuarterItem.QuarterType.Office ||
                            x.m_item.m_type == QuarterItem.QuarterType.ControlCenter)
                        .ToList();

                    if (quarters != null && quarters.Count > 0)
                    {
                        foreach (var q in quarters)
                        {
                            UIZoneMineItem item = CreateMineItem();
                            item.name = "001" + item.gameObject.name;
                            m_MineItems.Add(item);
                            item.Bind(q.m_item);
                        }
                    }
                }
            }
        }

        m_MineBlock.gameObject.SetActive(m_Zone != null && m_MineItems.Count > 0);
    }

    /// <summary>
    /// Stacks visible blocks downward from -m_SpaceBlockSize. Example: space 10, city 100, mine 80,
    /// both visible gives city at y=-10, mine at y=-110 and final y=-190, so the background y scale
    /// becomes 190. With only mines it is 90, and with neither it is 10.
    /// </summary>
    private void ArrangeContent()
    {
        Vector3 position = new Vector3(0.0f, -m_SpaceBlockSize);
        if (m_CityBlock.gameObject.activeSelf)
        {
            m_CityBlock.localPosition = position;
            position.y -= m_CityBlockSize;
        }
        if (m_MineBlock.gameObject.activeSelf)
        {
            m_MineBlock.localPosition = position;
            position.y -= m_MineBlockSize;
        }

        Vector3 scale = m_BackgroundWidget.transform.localScale;
        scale.y = Mathf.Abs(position.y);
        m_BackgroundWidget.transform.localScale = scale;
        m_FrameWidget.UpdateSize();

        // Grids are repositioned last to lay out the items the refresh methods created.
        m_CityGrid.Reposition();
        m_MineGrid.Reposition();
    }

    #endregion

    #region Cities

    private List<UIZoneCityItem> m_CityItems = new List<UIZoneCityItem>();

    #endregion

    #region Mines

    /// <summary>
    /// Entries under the mine grid, both mines and quarters; callers add each CreateMineItem result
    /// here, and every refresh destroys and clears them.
    /// </summary>
    private List<UIZoneMineItem> m_MineItems = new List<UIZoneMineItem>();

    #endregion

    #region Events

    private void OnCloseButtonClicked(UIBaseControl sender)
    {
        Close();
    }

    #endregion

    #region Builders

    /// <summary>
    /// Assigning transform.parent keeps the world position and scale, so both are reset to place
    /// the item at the grid origin at unit size. The caller adds the result to m_CityItems.
    /// </summary>
    private UIZoneCityItem CreateCityItem()
    {
        UIZoneCityItem newObject = Instantiate(m_CityItemPrefab) as UIZoneCityItem;
        newObject.transform.parent = m_CityGrid.transform;
        newObject.transform.localPosition = Vector3.zero;
        newObject.transform.localScale = Vector3.one;
        return newObject;
    }

    private UIZoneMineItem CreateMineItem()
    {
        UIZoneMineItem newObject = Instantiate(m_MineItemPrefab) as UIZoneMineItem;
        newObject.transform.parent = m_MineGrid.transform;
        newObject.transform.localPosition = Vector3.zero;
        newObject.transform.localScale = Vector3.one;
        return newObject;
    }

    #endregion
}
