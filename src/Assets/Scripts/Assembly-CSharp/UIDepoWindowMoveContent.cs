/*
 * Runs a horizontally scrolling strip of depot slots on a custom draggable panel, with each slot
 * spaced ITEM_HEIGHT units apart along x. Update derives the current index from the panel's x
 * offset, and only slots within a window around that index stay visible. Each slot's position and
 * local index follow the order of its global index, not the order it was added. Slots are added
 * either at once or through a coroutine that first scrolls to where the slot will land; m_Moving
 * queues overlapping adds. Scrolling to an engine's slot can end by showing a pointer on one of
 * its buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class UIDepoWindowMoveContent : MonoBehaviour
{
    /// <summary>
    /// The spacing of one slot along x. Panel size, slot positions, the current index and scroll
    /// targets are all computed from it.
    /// </summary>
    private const float ITEM_HEIGHT = 360f;

    /// <summary>
    /// Supplies the camera used when showing pointers, so it must be assigned before a highlight
    /// runs.
    /// </summary>
    public UIDepoWindow m_UIDepoWindow;
    
    [SerializeField]
    private UIGridPlus m_ItemsGrid;

    [SerializeField]
    private UICustomDraggablePanel m_CustomDraggablePanel;

    /// <summary>
    /// Held so that a new scroll can kill a tween that is still running.
    /// </summary>
    private Tweener m_MoveTweener;

    private Vector3 m_SavePosition = Vector3.zero;

    /// <summary>
    /// The panel's x position at the last index recompute, compared against in Update.
    /// </summary>
    private float m_SaveXPos;

    public int m_CurrentIndex;

    public List<UIDepoWindowSlot> m_Slots = new List<UIDepoWindowSlot>();

    private List<UIDepoWindowMovePanel> m_Objects = new List<UIDepoWindowMovePanel>();

    private float m_Delta;

    /// <summary>
    /// The baseline x captured by ResetPosition. The current index is measured from here.
    /// </summary>
    private float m_CustomDraggablePanelStartPosition;

    private UIPanel m_Panel;

    private Vector4 m_CashedPanelClipRange;
    
    /// <summary>
    /// True while AddSlotFrom is between its first wait and its end, so that later adds wait their
    /// turn.
    /// </summary>
    private bool m_Moving = false;

    /// <summary>
    /// Raised once the added slot has been placed and refreshed, with the slot and this content.
    /// </summary>
    public event Action<UIDepoWindowSlot, UIDepoWindowMoveContent> AddSlotComplete;

    private void Update()
    {
        // Recomputes only after the panel has moved more than half a slot (180) since the last
        // recompute. For example, with start 0 and the panel at -1000, the index is
        // floor(1000/360) = 2. Abs ignores direction.
        if (Mathf.Abs(this.m_SaveXPos - this.m_CustomDraggablePanel.transform.localPosition.x) > ITEM_HEIGHT/2)
        {
            this.m_SaveXPos = this.m_CustomDraggablePanel.transform.localPosition.x;
            this.m_CurrentIndex = Mathf.FloorToInt(Mathf.Abs((this.m_CustomDraggablePanel.transform.localPosition.x - this.m_CustomDraggablePanelStartPosition)/ITEM_HEIGHT));
            this.UpdateVisible();
        }
    }

    /// <summary>
    /// Must run before Update's index math, because it sets the baseline that the math is measured
    /// from.
    /// </summary>
    public void ResetPosition()
    {
        this.m_CurrentIndex = 0;
        this.m_CustomDraggablePanel.ResetPosition();
        this.m_CustomDraggablePanelStartPosition = this.m_CustomDraggablePanel.transform.localPosition.x;
        this.UpdateLocalIndexes();
    }

    public List<UIDepoWindowSlot> GetSlotsByType(UIItemPanel.UIItemPanelType panelType)
    {
        // Slots that have no panel data are never returned.
        return m_Slots.Where(x => x.m_PanelData != null && x.m_PanelData.m_PanelType == panelType).ToList();
    }

    public UIDepoWindowSlot GetSlotByEngineID(int id)
    {
        return m_Slots.FirstOrDefault(x => x.m_Engine != null && x.m_Engine.Id == id);
    }

    public void RemoveSlot(UIDepoWindowSlot slot)
    {
        // A slot not in the list is ignored.
        if (m_Slots.Contains(slot))
        {
            m_Slots.Remove(slot);
            this.UpdateVisible();
            this.UpdateLocalIndexes();
            // The slot is destroyed only when it is parented to this grid. Otherwise it is only
            // dropped from the list.
            if (slot.m_GridTransform == this.m_ItemsGrid.transform)
            {
                slot.Destroy();
            }
            // The panel width shrinks by one slot.
            UpdateCustomDraggablePanelSize();
        }
    }

    public void AddSlotFromMoveContent(UIDepoWindowSlot slot)
    {
        StartCoroutine(AddSlotFrom(slot));
    }

    public void MoveToSlotWithEngineId(int id, bool highlightMainButton = false, bool highlightInfoButton = false, bool instant = false)
    {
        UIDepoWindowSlot slot = m_Slots.FirstOrDefault(x => x.m_Engine != null && x.m_Engine.Id == id);
        if (slot != null)
        {
            StartCoroutine(MoveToSlotWithEngineIdCoroutine(slot, highlightMainButton, highlightInfoButton, instant));
        }
    }

    /// <summary>
    /// Stops the panel's motion first. A non-instant call waits 0.5 s plus a frame before
    /// scrolling.
    /// </summary>
    private IEnumerator MoveToSlotWithEngineIdCoroutine(UIDepoWindowSlot slot, bool highlightMainButton = false, bool highlightInfoButton = false, bool instant = false)
    {
        m_CustomDraggablePanel.Stop();
        if(!instant)
        {
            yield return new WaitForSeconds(0.5f);
            yield return new WaitForEndOfFrame();
        }
        // The slot's position is its rank by global index, which matches the local indexes.
        int slotIndex = this.m_Slots.OrderBy(x => x.m_GlobalIndex).ToList().IndexOf(slot);
        
        // Waits 0.5 s only when a scroll actually started, matching the tween length.
        if (this.MoveToItemIndex(slotIndex, instant))
        {
            yield return new WaitForSeconds(0.5f);
        }
        yield return new WaitForEndOfFrame();

        // When both flags are set, the second block runs after this one and calls
        // RemoveAllPointers again before showing the info-button pointer.
        if (highlightMainButton)
        {
            UIItemPanelView higlightView = null;
            if (slot.m_UIInventoryItem != null)
            {
                higlightView = slot.m_UIInventoryItem.gameObject.GetComponentInChildren<UIItemPanelView>();
            }
            else if (slot.m_UIRepairableItem != null)
            {
                higlightView = slot.m_UIRepairableItem.gameObject.GetComponentInChildren<UIItemPanelView>();
            }
            if (higlightView != null)
            {
                GUIManager.Instance.m_Pointer.RemoveAllPointers();
                GUIManager.Instance.m_Pointer.ShowPointer(higlightView.m_MainButton.transform, Vector3.zero, this.m_UIDepoWindow.WindowCamera, this, 5f);
            }
        }
        if (highlightInfoButton)
        {
            UIItemPanelView higlightView = null;
            if (slot.m_UIInventoryItem != null)
            {
                higlightView = slot.m_UIInventoryItem.gameObject.GetComponentInChildren<UIItemPanelView>();
            }
            else if (slot.m_UIRepairableItem != null)
            {
                higlightView = slot.m_UIRepairableItem.gameObject.GetComponentInChildren<UIItemPanelView>();
            }
            if (higlightView != null)
            {
                GUIManager.Instance.m_Pointer.RemoveAllPointers();
                GUIManager.Instance.m_Pointer.ShowPointer(higlightView.m_InfoButton.transform, Vector3.zero, this.m_UIDepoWindow.WindowCamera, this, 5f);
            }
        }
    }

    private IEnumerator AddSlotFrom(UIDepoWindowSlot slot)
    {
        m_CustomDraggablePanel.Stop();
        // If another add is in progress, this polls every 0.2 s until it ends. Otherwise it uses
        // the same 0.5 s plus frame delay as a move.
        if (m_Moving)
        {
            while (m_Moving)
            {
                yield return new WaitForSeconds(0.2f);
            }
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            yield return new WaitForEndOfFrame();
        }
        m_Moving = true;
        // The rank is computed on a copy that already contains the new slot, so the scroll targets
        // where it will land. For example, with existing global indexes 1, 3 and 7, a new slot
        // with 5 gets rank 2.
        List<UIDepoWindowSlot> futureSlots = new List<UIDepoWindowSlot>();
        futureSlots.AddRange(this.m_Slots);
        futureSlots.Add(slot);
        int slotIndex = futureSlots.OrderBy(x => x.m_GlobalIndex).ToList().IndexOf(slot);
        
        if (this.MoveToItemIndex(slotIndex))
        {
            yield return new WaitForSeconds(0.5f); 
        }
        yield return new WaitForEndOfFrame();

        // The slot joins the list only after the scroll wait, then takes this panel and grid as
        // its parents.
        this.m_Slots.Add(slot);
        slot.SetDraggablePanel(this.m_CustomDraggablePanel);
        slot.SetGridTransform(this.m_ItemsGrid.transform);

        this.UpdateLocalIndexes();
        this.UpdateCustomDraggablePanelSize();
        this.UpdateVisible();

        // The slot is refreshed only after another 0.2 s plus a frame, then the event fires and
        // the lock is released.
        yield return new WaitForSeconds(0.2f);
        yield return new WaitForEndOfFrame();
        slot.Refresh();

        if(this.AddSlotComplete != null)
        {
            this.AddSlotComplete(slot, this);
        }
        m_Moving = false;
    }

    private void UpdateCustomDraggablePanelSize()
    {
        // Width is count × 360, so 4 slots give 1440. The height is fixed at 100.
        this.m_CustomDraggablePanel.Size = new Vector2(m_Slots.Count * ITEM_HEIGHT, 100);
    }

    /// <summary>
    /// Adds without scrolling or waiting: the position is set directly from the slot's rank, and
    /// then all local indexes are renumbered.
    /// </summary>
    public void InstantAddComponent(UIDepoWindowSlot slot)
    {
        slot.SetDraggablePanel(this.m_CustomDraggablePanel);

        this.m_Slots.Add(slot);

        slot.SetGridTransform(this.m_ItemsGrid.transform);
        int index = this.m_Slots.OrderBy(x => x.m_GlobalIndex).ToList().IndexOf(slot);
        // For example, rank 2 gives x = 720.
        slot.m_Position = new Vector3(index * ITEM_HEIGHT, 0, 0);
        slot.m_LocalIndex = index;
        slot.Visible = this.CheckVisibleIndex(slot.m_LocalIndex);

        this.UpdateLocalIndexes();
        this.UpdateCustomDraggablePanelSize();
    }

    private bool CheckVisibleIndex(int index)
    {
        // Visible means from current−4 to current+5, which is ten indexes. With current 10 that is
        // 6 through 15.
        return index > this.m_CurrentIndex - 5 && index < this.m_CurrentIndex + 6;
    }

    /// <summary>
    /// Returns true when a scroll was started, which callers use to decide whether to wait. An
    /// instant move jumps to −(index×360 − 180), so index 3 gives −900.
    /// </summary>
    private bool MoveToItemIndex(int itemIndex, bool instant = false)
    {
        int delta = this.GetDifference(itemIndex);
        if (delta != 0)
        {
            if (instant)
            {
                this.m_CustomDraggablePanel.MoveToPosition(-(itemIndex * ITEM_HEIGHT - (ITEM_HEIGHT /2)));
                UpdateVisible();
            }
            else
            {
                StartCoroutine(this.MoveToTopItemCoroutine(itemIndex));
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// A target 1–3 ahead of the current index gives 0, so no scroll happens. Any other target is
    /// compared against page−1, clamped at 0. For example, with current 2: page 4 gives 0, page 7
    /// gives −4, and page 2 gives 1, so it still scrolls.
    /// </summary>
    private int GetDifference(int page)
    {
        var savePage = page;
        if (page > this.m_CurrentIndex)
        {
            if (page - this.m_CurrentIndex < 4)
            {
                savePage = this.m_CurrentIndex;
            }
            else
            {
                savePage = Mathf.Max(0, page - 1);
            }
        }
        else
        {
            savePage = Mathf.Max(0, page - 1);
        }

        var delta = this.m_CurrentIndex - savePage;
        return delta;
    }

    private IEnumerator MoveToTopItemCoroutine(int targetId)
    {
        m_CustomDraggablePanel.Stop();
        Vector3 startPos = this.m_CustomDraggablePanel.transform.localPosition;

        // Forward targets go to −(id×360 + 900) and backward ones to −(id×360 − 180). For example,
        // forward target 5 gives −2700 and backward target 1 gives −180.
        if (targetId > this.m_CurrentIndex)
        {
             this.m_CustomDraggablePanel.MoveToPosition(-(targetId * ITEM_HEIGHT + (ITEM_HEIGHT * 2.5f)));
        }
        else
        {
            this.m_CustomDraggablePanel.MoveToPosition(-(targetId * ITEM_HEIGHT - (ITEM_HEIGHT /2)));
        }
       
        // The panel is moved and clamped only to read the bounded destination, then snapped back
        // to its start so the tween can animate the move.
        m_CustomDraggablePanel.RestrictWithinBounds(true);
        Vector3 endPos = this.m_CustomDraggablePanel.transform.localPosition;
        this.m_CustomDraggablePanel.transform.localPosition = startPos;

        if (this.m_MoveTweener != null)
        {
            this.m_MoveTweener.Kill();
        }
        this.m_MoveTweener = this.m_CustomDraggablePanel.transform.SavedDOLocalMove(endPos, 0.5f);
        yield return new WaitForSeconds(0.5f);
    }

    /// <summary>
    /// Local index is the 0-based rank by global index, used for visibility and positions.
    /// </summary>
    private void UpdateLocalIndexes()
    {
        int i = 0;
        foreach (var item in this.m_Slots.OrderBy(x => x.m_GlobalIndex))
        {
            item.UpdateLocalIndex(i);
            i++;
        }
    }

    /// <summary>
    /// Uses each slot's stored local index against the current index.
    /// </summary>
    private void UpdateVisible()
    {
        foreach (var item in this.m_Slots)
        {
            item.Visible = CheckVisibleIndex(item.m_LocalIndex);
        }
    }
}
