/*
 * Forwards NGUI press and drag events on this object to a UIScrollableArea. If none is assigned,
 * Start looks for one among the parents. Events are ignored while this component is disabled or
 * its object is inactive.
 */
using UnityEngine;

public class UIScrollableContent : MonoBehaviour
{
	public UIScrollableArea m_ScrollableArea;

	private void Start()
	{
		if (this.m_ScrollableArea == null)
		{
			this.m_ScrollableArea = NGUITools.FindInParents<UIScrollableArea>(base.gameObject);
		}
	}

	private void OnPress(bool pressed)
	{
		if (base.enabled && NGUITools.GetActive(base.gameObject) && this.m_ScrollableArea != null)
		{
			this.m_ScrollableArea.Press(pressed);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (base.enabled && NGUITools.GetActive(base.gameObject) && this.m_ScrollableArea != null)
		{
			this.m_ScrollableArea.Drag();
		}
	}
}
