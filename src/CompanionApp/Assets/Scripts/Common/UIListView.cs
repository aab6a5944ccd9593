using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A class, representing a list of regular UI items.
/// </summary>
public abstract class UIListView : UIBaseControl
{
    #region Properties

    /// <summary>
    /// The left padding for the items.
    /// </summary>
    [SerializeField]
    protected float m_LeftPadding = 0.0f;

    /// <summary>
    /// The right padding.
    /// </summary>
    [SerializeField]
    protected float m_RightPadding = 0.0f;

    /// <summary>
    /// The top padding.
    /// </summary>
    [SerializeField]
    protected float m_TopPadding = 0.0f;

    /// <summary>
    /// The bottom padding.
    /// </summary>
    [SerializeField]
    protected float m_BottomPadding = 0.0f;

    /// <summary>
    /// The currently highlighted item.
    /// </summary>
    protected GameObject m_HighlightedItem;

    /// <summary>
    /// A value, indicating whether the items need to be arranged again.
    /// </summary>
    protected bool m_Invalidated;

    /// <summary>
    /// The last evaluated content size.
    /// </summary>
    private Vector2 m_CachedContentSize;

    /// <summary>
    /// The window this list view belongs to.
    /// </summary>
    protected UIBaseWindow m_window;

    #endregion Properties

    /// <summary>
    /// The default size of an item.
    /// </summary>
    [SerializeField]
    protected Vector2 m_ItemSize = new Vector2(100.0f, 160.0f);

    /// <summary>
    /// How many items to show per line (or per row).
    /// </summary>
    [SerializeField]
    protected int m_ItemsPerLine = 1;

    /// <summary>
    /// Are the items stretched from the top of the window to the bottom?
    /// </summary>
    [SerializeField]
    protected bool m_VerticalOrientation = true;

    /// <summary>
    /// The container for the items.
    /// </summary>
    protected Transform m_ItemsContainer { get; private set; }

    /// <summary>
    /// The items currently shown in the UI.
    /// </summary>
    protected List<GameObject> m_Items = new List<GameObject>();

    /// <summary>
    /// The position given to a newly added item before it is arranged.
    /// </summary>
    protected static Vector3 DEFAULT_ITEM_POSITION = Vector3.one * 32768.0f;

    /// <summary>
    /// The scale given to a newly added item.
    /// </summary>
    protected static Vector3 DEFAULT_ITEM_SCALE = Vector3.one;

    #region Encapsulation API

    /// <summary>
    /// Gets or sets the scroll position.
    /// </summary>
    public abstract float ScrollPosition { get; set; }

    /// <summary>
    /// The size of the list view.
    /// </summary>
    [SerializeField]
    protected Vector2 m_Size = new Vector2(100.0f, 160.0f);

    /// <summary>
    /// A value, indicating whether the items are continuing one after another vertically or horizontally.
    /// </summary>
    public bool VerticalOrientation { get { return m_VerticalOrientation; } }

    /// <summary>
    /// Gets the items.
    /// </summary>
    public IEnumerable<GameObject> Items { get { return m_Items; } }

    /// <summary>
    /// Gets the amount of items.
    /// </summary>
    public int Count { get { return m_Items.Count; } }

    /// <summary>
    /// Gets the camera, which displays all items in this list view.
    /// </summary>
    public virtual Camera ViewCamera { get { return null; } }

    /// <summary>
    /// Gets the size of the viewport.
    /// </summary>
    public Vector2 ContentViewportSize
    {
        get
        {
            // This returns the configured m_Size, not the arranged content size.
            Vector2 size = m_Size;
            return size;
        }
    }

    #endregion Encapsulation API

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected void Start()
    {
        Initialize();
    }

    /// <summary>
    /// Sets the window this list view belongs to.
    /// </summary>
    public virtual void SetWindow(UIBaseWindow window)
    {
        m_window = window;
    }

    /// <summary>
    /// Initializes this instance.
    /// </summary>
    protected virtual void Initialize()
    {
        // The container is created in Start, so AddItem before Start has no parent to attach to.
        m_ItemsContainer = new GameObject("ItemContainer").transform;
        m_ItemsContainer.parent = transform;

        m_ItemsContainer.localPosition = Vector3.zero;
        m_ItemsContainer.localScale = Vector3.one;
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    protected virtual void Update()
    {
        // Layout is deferred to the next frame, so several adds or removes in one frame cost a
        // single arrangement.
        if (m_Invalidated)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Refresh the state of the list view.
    /// Mainly arrange its items and evaluate the new content size.
    /// </summary>
    protected virtual void Refresh()
    {
        m_Invalidated = false;
        ArrangeItems();
        // The content size is cached here, after arranging, and stays stale until the next Update
        // following a change.
        m_CachedContentSize = EvaluateContentSize();
    }

    /// <summary>
    /// Arranges the items.
    /// </summary>
    public void ArrangeItems()
    {
        // Items are ordered by object name rather than insertion order, so "Item10" sorts before
        // "Item2"; name items with fixed-width numbers to keep the order intended.
        m_Items.Sort((x, y) => string.Compare(x.name, y.name));

        if (VerticalOrientation)
        {
            ArrangeItemsVertical();
        }
        else
        {
            ArrangeItemsHorizontal();
        }
    }

    private void ArrangeItemsVertical()
    {
        // The top padding is negated because lines grow downward along negative local y.
        Vector3 padding = new Vector3(m_LeftPadding, -m_TopPadding);

        Vector3 position = Vector3.zero;
        float yOffset = 0.0f;
        for (var i = 0; i < m_Items.Count; ++i)
        {
            // A new line starts every m_ItemsPerLine items; m_ItemsPerLine must be at least 1,
            // since zero throws on the modulo.
            if (i % m_ItemsPerLine == 0)
            {
                position.x = 0;
                // Each row moves down by the tallest item of the previous row; for the first item
                // yOffset is 0, so row one sits at y = 0.
                position.y -= yOffset;
                yOffset = 0.0f;
            }

            // The position is set before this item's width is added, so it marks the item's
            // top-left corner.
            m_Items[i].transform.localPosition = position + padding;

            Vector2 itemSize = EvaluateItemSize(m_Items[i]);

            // With items of 100x160 and 100x200 in one row, the next row starts 200 lower.
            yOffset = Mathf.Max(yOffset, itemSize.y);
            position.x += itemSize.x;
        }
    }

    private void ArrangeItemsHorizontal()
    {
        Vector3 padding = new Vector3(m_LeftPadding, -m_TopPadding);

        Vector3 position = Vector3.zero;
        float xPdffset = 0.0f;
        for (var i = 0; i < m_Items.Count; ++i)
        {
            if (i % m_ItemsPerLine == 0)
            {
                position.y = 0;
                // Columns advance by the widest item of the previous column.
                position.x += xPdffset;
                xPdffset = 0.0f;
            }

            m_Items[i].transform.localPosition = position + padding;

            Vector2 itemSize = EvaluateItemSize(m_Items[i]);

            xPdffset = Mathf.Max(xPdffset, itemSize.x);
            position.y += itemSize.y;
        }
    }

    private Vector2 EvaluateItemSize(GameObject item)
    {
        UIListViewItemSize isc = item.GetComponent<UIListViewItemSize>();
        // A UIListViewItemSize on the item overrides the default m_ItemSize.
        return isc != null ? isc.Size : m_ItemSize;
    }

    private Vector2 EvaluateItemLineSize(int lineNumber)
    {
        Vector2 result = new Vector2();
        int index = lineNumber * m_ItemsPerLine;
        int lim = Mathf.Min(index + m_ItemsPerLine, m_Items.Count);

        if (m_VerticalOrientation)
        {
            for (int i = index; i < lim; ++i)
            {
                Vector2 itemSize = EvaluateItemSize(m_Items[i]);
                result.x += itemSize.x;
                result.y = Mathf.Max(result.y, itemSize.y);
            }
        }
        else
        {
            for (int i = index; i < lim; ++i)
            {
                Vector2 itemSize = EvaluateItemSize(m_Items[i]);
                result.x = Mathf.Max(result.x, itemSize.x);
                result.y += itemSize.y;
            }
        }

        return result;
    }

    private Vector2 EvaluateContentSize()
    {
        Vector2 result = new Vector2();
        // The line count is rounded up, so 7 items at 3 per line give 3 lines.
        int count = Mathf.CeilToInt(((float)m_Items.Count) / ((float)m_ItemsPerLine));
        if (m_VerticalOrientation)
        {
            for (int i = 0; i < count; ++i)
            {
                
                Vector2 size = EvaluateItemLineSize(i);
                result.x = Mathf.Max(result.x, size.x);
                result.y += size.y;
            }
        }
        else
        {
            for (int i = 0; i < count; ++i)
            {
                Vector2 size = EvaluateItemLineSize(i);
                result.x += size.x;
                result.y = Mathf.Max(result.y, size.y);
            }
        }

        // Padding is added once around the whole content, not per line.
        result.x += (m_LeftPadding + m_RightPadding);
        result.y += (m_TopPadding + m_BottomPadding);

        return result;
    }

    /// <summary>
    /// Gets the content size.
    /// </summary>
    public Vector2 GetContentSize()
    {
        // This reflects the last Refresh, not items added or removed since then.
        return m_CachedContentSize;
    }

    /// <summary>
    /// Adds and arranges the items in given enumerable.
    /// </summary>
    public void AddItemsRange(IEnumerable<GameObject> items)
    {
        foreach (var item in items)
        {
            AddItem(item);
        }
    }

    /// <summary>
    /// Adds an item.
    /// </summary>
    public void AddItem(GameObject item)
    {
        // Duplicates are ignored, so adding the same item twice has no effect.
        if (!m_Items.Contains(item))
        {
            item.transform.parent = m_ItemsContainer.transform;
            // The item is parked at a distant position until the next Refresh places it.
            item.transform.localPosition = DEFAULT_ITEM_POSITION;
            item.transform.localScale = DEFAULT_ITEM_SCALE;

            m_Items.Add(item);
            m_Invalidated = true;
            // This tells NGUI widgets under the item that their parent changed after reparenting.
            NGUITools.MarkParentAsChanged(item);

            OnItemAdded(item);
        }
    }

    /// <summary>
    /// Removes an item.
    /// </summary>
    public void RemoveItem(GameObject item)
    {
        if (m_Items.Contains(item))
        {
            // The item is neither destroyed nor reparented here; it stays under the container
            // unless OnItemRemoved handles it.
            m_Items.Remove(item);
            m_Invalidated = true;

            OnItemRemoved(item);
        }
    }

    /// <summary>
    /// Clears the list.
    /// </summary>
    public void Clear()
    {
        
        // Callbacks run before the list is emptied, so overrides still see every item in m_Items.
        foreach (var item in m_Items)
        {
            OnItemRemoved(item);
        }

        m_Items.Clear();
        m_Invalidated = true;
    }

    /// <summary>
    /// Fired when an item is added to the view.
    /// </summary>
    protected virtual void OnItemAdded(GameObject item) { }

    /// <summary>
    /// Fired when an item is removed from the view.
    /// </summary>
    protected virtual void OnItemRemoved(GameObject item) { }

    /// <summary>
    /// Scrolls the view to the beginning.
    /// </summary>
    public void ScrollToBegin()
    {
        ScrollPosition = 0.0f;
    }

    /// <summary>
    /// Scrolls the view to the end.
    /// </summary>
    public void ScrollToEnd()
    {
        if (m_VerticalOrientation)
        {
            // This is integer division, so 7 items at 3 per line give 2 lines times the default
            // item height; per-item sizes are not used.
            ScrollPosition = Mathf.Floor((m_Items.Count / m_ItemsPerLine)) * m_ItemSize.y;
        }
        else
        {
            ScrollPosition = Mathf.Floor((m_Items.Count / m_ItemsPerLine)) * m_ItemSize.x;
        }
    }

    /// <summary>
    /// Scrolls the view to the specified item.
    /// </summary>
    public void ScrollToItem(GameObject item)
    {
        int index = m_Items.IndexOf(item);

        if (index >= 0)
        {
            ScrollToItem(index);
        }
    }

    /// <summary>
    /// Scrolls the view to the item at the specified index.
    /// </summary>
    public void ScrollToItem(int index)
    {
        // The index is clamped to the range 0 through Count inclusive.
        index = Mathf.Clamp(index, 0, m_Items.Count);

        if (m_VerticalOrientation)
        {
            int line = Mathf.FloorToInt(((float)index) / ((float)m_ItemsPerLine));
            float yOffset = 0.0f;
            for (int i = 0; i < line; ++i)
            {
                yOffset += EvaluateItemLineSize(i).y;
            }

            ScrollPosition = yOffset;
        }
        else
        {
            int line = Mathf.FloorToInt(((float)index) / ((float)m_ItemsPerLine));
            float xOffset = 0.0f;
            for (int i = 0; i < line; ++i)
            {
                xOffset += EvaluateItemLineSize(i).x;
            }

            ScrollPosition = xOffset;
        }
    }

    /// <summary>
    /// Scrolls up the view.
    /// </summary>
    public void ScrollUp()
    {
        // Each step is one default item size, whatever the per-item sizes are.
        ScrollPosition -= VerticalOrientation ? m_ItemSize.y : m_ItemSize.x;
    }

    /// <summary>
    /// Scrolls down the view.
    /// </summary>
    public void ScrollDown()
    {
        ScrollPosition += VerticalOrientation ? m_ItemSize.y : m_ItemSize.x;
    }

    public virtual Camera GetDisplayCamera()
    {
        // The window is looked up on every call instead of using m_window from SetWindow.
        return NGUITools.FindInParents<UIBaseWindow>(gameObject).WindowCamera;
    }
}
