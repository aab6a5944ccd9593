/*
 * Holds one slot of a vertically stacked list: its index, its computed local position and the
 * ReputationEventItem shown in it. Set the grid parent, drag panel and index before SetContent,
 * because SetContent reads those fields when it attaches an item. Visible changes and Refresh
 * notify listeners through RefreshSlot, which does the actual redraw.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class UIReputationEventWindowSlot
{
    public Transform m_GridTransform;
    public Vector3 m_Position;
    public int m_GlobalIndex;
    public ReputationEventItem m_ReputationEventItem;
    UICustomDraggablePanel m_DraggablePanel;
    UICustomDragPanelContents m_DragPanelContent;

    public event Action<UIReputationEventWindowSlot> RefreshSlot;
    public event Action<UIReputationEventWindowSlot> ExploitChange;

    DG.Tweening.Tweener m_SlotMoveTweener;

    public UIReputationEventWindowSlot()
    {
    }

    bool m_Visible;
    public bool Visible
    {
        get { return m_Visible; }
        // RefreshSlot fires only on a real change, so setting the same value twice does not
        // redraw.
        set
        {
            if (value != m_Visible)
            {
                m_Visible = value;
                Refresh();
            }
        }
    }

    public void Refresh()
    {
        if (RefreshSlot != null)
        {
            RefreshSlot(this);
        }
    }

    public void SetIndex(int index)
    {
        m_GlobalIndex = index;
        // Slots are 140 units apart going down; index 3 gives local position (0, -420, 0).
        m_Position = new Vector3(0f, m_GlobalIndex * -140f, 0f);
    }

    public void UpdateLocalPosition()
    {
        if (m_ReputationEventItem != null)
        {
            m_ReputationEventItem.transform.localPosition = m_Position;
        }
    }

    public void SetDraggablePanel(UICustomDraggablePanel draggablepanel)
    {
        m_DraggablePanel = draggablepanel;

        if (m_DragPanelContent != null)
        {
            m_DragPanelContent.draggablePanel = m_DraggablePanel;
        }
     }

    public void SetGridTransform(Transform gridTransform)
    {
        m_GridTransform = gridTransform;
        if (m_ReputationEventItem != null)
        {
            m_ReputationEventItem.transform.SetParent(m_GridTransform);
            m_ReputationEventItem.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Reparents the item, resets its scale to one, places it at m_Position and points its drag
    /// contents at the current panel before activating it.
    /// </summary>
    public void SetContent(ReputationEventItem panel)
    {
        panel.transform.SetParent(m_GridTransform);
        panel.transform.localScale = Vector3.one;
        panel.transform.localPosition = m_Position;
        panel.DragPanelContent.draggablePanel = m_DraggablePanel;
        panel.gameObject.SetActive(true);
        m_ReputationEventItem = panel;
    }
}
