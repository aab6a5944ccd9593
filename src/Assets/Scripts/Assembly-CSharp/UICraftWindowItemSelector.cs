/*
 * Shows one pooled list entry per item in a draggable panel, scrolls it by fixed steps, and can
 * scroll one entry into view and point at it. DisplayItems must run before FocusItem, because
 * focusing finds the widget it created by matching its Data to the given item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UICraftWindowItemSelector : UIBaseControl 
{
    public enum FocusType
    {
        None,
        Craft,
        Icon
    }

    private const int ITEMS_PER_ROW = 3;
    /// <summary>
    /// Row spacing, used to arrange the entries, to size the panel and to centre a focused entry.
    /// </summary>
    private const float ITEM_HEIGHT = 360.0f;
    private const float SCROLL_STEP = 500;

    [SerializeField]
    private Transform m_Container;

    [SerializeField]
    private UICustomDraggablePanel m_DraggablePanel;

    public Transform Container { get { return m_Container; } }
    public UICustomDraggablePanel DraggablePanel { get { return m_DraggablePanel; } }

    public List<BaseItem> Items { get; private set; }
    MonoBehaviourPool m_ItemsPool;
    List<UICraftWindowItemSelectorItem> m_Widgets = new List<UICraftWindowItemSelectorItem>();
    public List<UICraftWindowItemSelectorItem> Widgets
    {
        get
        {
            return m_Widgets;
        }
        private set
        {
            m_Widgets = value;
        }
    }

    void Awake()
    {
        // The pool is created in Awake, so it exists before DisplayItems is first called. Its
        // entries are parented to Container.
        m_ItemsPool = new MonoBehaviourPool("Prefabs/GUI/Craft/Craft List Item", Container, false);
    }

    public void ScrollUp()
    {
        DraggablePanel.Scroll(SCROLL_STEP, 1f);
    }

    public void ScrollDown()
    {
        DraggablePanel.Scroll(-SCROLL_STEP, 1f);
    }

    public void DisplayItems(List<BaseItem> items)
    {
        Items = items;       

        var ui = GUIManager.Instance;

        // Every old entry is recycled first: its pointer is hidden and its Data is cleared, so
        // FindWidget can no longer match it.
        for(int i = 0; i < Widgets.Count; ++i)
        {
            ui.m_Pointer.HidePointer(Widgets[i]);
            Widgets[i].Data = null;
            m_ItemsPool.Push(Widgets[i].gameObject);
        }
        Widgets.Clear();

        for (int i = 0; i < Items.Count; i++)
        {
            var go = m_ItemsPool.Pop();
            go.SetActiveAndUpdateWidgets(true);
            // Named by index with zero padding, for example index 7 becomes "007".
            go.name = i.ToString("D3");
            var itemSelectorEntry = go.GetComponent<UICraftWindowItemSelectorItem>();
            itemSelectorEntry.Data = Items[i];
            Widgets.Add(itemSelectorEntry);
        }

        // Anything still in the pool after the pops is an unused leftover and is hidden.
        foreach(GameObject obj in m_ItemsPool.PoolObjects)
        {
            obj.SetActiveAndUpdateWidgets(false);
        }

        // An empty list leaves the panel's previous size and position untouched.
        if (Widgets.Count > 0)
        {
            Container.ArrangeChildren(new Vector3(0f, -ITEM_HEIGHT), false, true);
            // The height grows with the entry count: 5 entries give 5 × 360 = 1800.
            DraggablePanel.Size = new Vector2(100, Widgets.Count * ITEM_HEIGHT);
            DraggablePanel.ResetPosition();
        }
    }

    public void FocusItem(object item, FocusType focusType, float scaleFactor)
    {
        if (item == null) return;
        UICraftWindowItemSelectorItem widget = FindWidget(item);
        if (widget != null)
        {
            Vector3 localPosition = widget.GetComponent<Transform>().localPosition;
            // Scrolls so the entry sits near the panel's top edge. An entry at y = -720 with scale
            // 1 gives -(-720 - 180) = 900, and RestrictWithinBounds then clamps the result to the
            // panel's range.
            DraggablePanel.MoveToPosition(-(localPosition.y - (ITEM_HEIGHT * 0.5f)) * scaleFactor);
            DraggablePanel.RestrictWithinBounds(true);
            StartCoroutine(ShowPointer(1f, widget, focusType));            
        }
    }


    public UICraftWindowItemSelectorItem FindWidget(object item)
    {
        // item is typed as object, so this is a reference comparison with each widget's Data.
        return Widgets.FirstOrDefault(arg => (arg.Data == item));
    }

    IEnumerator ShowPointer(float delay, UICraftWindowItemSelectorItem widget, FocusType focusType)
    {
        // Waits for the delay, giving the scroll time to move before the pointer is shown.
        yield return new WaitForSeconds(delay);
        if (widget != null)
        {
            if (focusType == FocusType.Craft)
            {
                GUIManager.Instance.m_Pointer.ShowPointer(widget.ActionButton.GetComponent<Transform>(), Vector3.zero, GetComponentInParent<UIBaseWindow>().WindowCamera, widget, 5f);
            }
            else if (focusType == FocusType.Icon)
            {
                // FocusType.None matches neither branch, so no pointer is shown.
                GUIManager.Instance.m_Pointer.ShowPointer(widget.MainImage.GetComponent<Transform>(), new Vector3(0f, 100f, 0f), GetComponentInParent<UIBaseWindow>().WindowCamera, widget, 5f);
            }
        }
    }
}
