/*
 * Virtualises the leaderboard scroll list. It holds the slots, sizes the draggable panel at 140
 * units per slot, and as the panel is dragged marks as visible only the slots near the current top
 * index. The window clears slots with PushAllSlots, adds new ones with InstantAddComponent, then
 * calls ResetPosition to return to the top.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class UIReputationEventWindowMoveContent : MonoBehaviour
{
	private const float ITEM_HEIGHT = 140f;
	[SerializeField]
	private UIGrid m_ItemsGrid;
	[SerializeField]
	private UICustomDraggablePanel m_CustomDraggablePanel;
	
	private Tweener m_MoveTweener;
	public List<UIReputationEventWindowSlot> m_Slots = new List<UIReputationEventWindowSlot>();

	private float m_SavePos;
	public int m_CurrentIndex;
  private float m_CustomDraggablePanelStartPosition = 0;
  private UIPanel m_Panel;
  private UnityEngine.Vector4 m_CashedPanelClipRange;

	public event Action<UIReputationEventWindowSlot, UIDepoWindowMoveContent> AddSlotComplete;

	private void Update()
	{
		// Visibility is recomputed only after the panel has moved more than one item height since
		// the last check; e.g. with a start position of 0 and a panel y of 700, the index becomes
		// 700 / 140 = 5.
		if (Mathf.Abs(m_SavePos - m_CustomDraggablePanel.transform.localPosition.y) > ITEM_HEIGHT)
		{
			m_SavePos = m_CustomDraggablePanel.transform.localPosition.y;
			m_CurrentIndex = Mathf.FloorToInt(Mathf.Abs((m_CustomDraggablePanel.transform.localPosition.y - m_CustomDraggablePanelStartPosition) / ITEM_HEIGHT));
			UpdateVisible();
		}
	}

	public void Scroll(float scroll)
	{
		m_CustomDraggablePanel.Scroll(scroll);
	}

	public void ResetPosition()
	{
		m_CurrentIndex = 0;
		m_CustomDraggablePanel.ResetPosition();
    m_CustomDraggablePanelStartPosition = m_CustomDraggablePanel.transform.localPosition.y;
    
		foreach (var slot in m_Slots)
		{
			slot.Visible = false;
		}

		UpdateVisible();
	}

	private void UpdateVisible()
	{
		foreach (var slot in m_Slots)
		{
			slot.Visible = CheckVisibleIndex(slot.m_GlobalIndex);
		}
	}

	private bool CheckVisibleIndex(int index)
	{
    // Both bounds are exclusive, so at most 19 slots are visible: at index 5 that is slots -4 to
    // 14, in practice 0 to 14.
    return index > m_CurrentIndex - 10 && index < m_CurrentIndex + 10;
	}

	private void UpdateCustomDraggablePanelSize()
	{
		m_CustomDraggablePanel.Size = new Vector2(100, (m_Slots.Count) * ITEM_HEIGHT);
	}

	public void InstantAddComponent(UIReputationEventWindowSlot slot)
	{
		slot.SetDraggablePanel(m_CustomDraggablePanel);
		m_Slots.Add(slot);
		slot.SetGridTransform(m_ItemsGrid.transform);
		slot.Visible = CheckVisibleIndex(slot.m_GlobalIndex);
		UpdateCustomDraggablePanelSize();
	}

	public void PushAllSlots()
	{
		foreach (var slot in m_Slots)
		{
			slot.Visible = false;
		}
		m_Slots.Clear();
	}
}
