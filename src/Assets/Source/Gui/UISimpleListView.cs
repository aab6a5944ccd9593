/*
 * A list view that builds its own clipping and dragging parts when initialized. It adds a
 * soft-clipped UIPanel the size of m_Size, a child trigger BoxCollider that receives drag input,
 * and a draggable panel locked to the list's orientation. Each Refresh resizes the draggable panel
 * and the collider to the current content size. Setting ScrollPosition turns a distance along the
 * content into the panel's normalized drag amount.
 */
using UnityEngine;

public sealed class UISimpleListView : UIListView
{
	private UICustomDraggablePanel m_DraggablePanel;

	private BoxCollider m_DragCollider;

	protected override void Initialize()
	{
		base.Initialize();
		UIPanel uipanel = base.gameObject.AddComponent<UIPanel>();
		uipanel.clipping = UIDrawCall.Clipping.SoftClip;
		// The clip center is offset right and down by half the size, so the view's origin is its
		// top-left corner; for an m_Size of 400x300 the center is (200,-150).
		uipanel.clipRange = new Vector4(this.m_Size.x * 0.5f, -this.m_Size.y * 0.5f, this.m_Size.x, this.m_Size.y);
		if (this.m_VerticalOrientation)
		{
			// Only the scrolling axis gets a 20-unit soft edge.
			uipanel.clipSoftness = new Vector2(0f, 20f);
		}
		else
		{
			uipanel.clipSoftness = new Vector2(20f, 0f);
		}
		GameObject gameObject = new GameObject("Collider");
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		this.m_DragCollider = gameObject.AddComponent<BoxCollider>();
		this.m_DragCollider.isTrigger = true;
		this.m_DraggablePanel = base.gameObject.AddComponent<UICustomDraggablePanel>();
		if (this.m_VerticalOrientation)
		{
			// The zero component locks the non-scrolling axis, so dragging moves along one axis
			// only.
			this.m_DraggablePanel.scale = new Vector3(0f, 1f);
		}
		else
		{
			this.m_DraggablePanel.scale = new Vector3(1f, 0f);
		}
		this.m_DraggablePanel.scrollWheelFactor = 1f;
		gameObject.AddComponent<UICustomDragPanelContents>();
	}

	protected override void Refresh()
	{
		base.Refresh();
		this.RefreshSize();
	}

	private void RefreshSize()
	{
		Vector2 contentSize = this.GetContentSize();
		this.m_DraggablePanel.Size = contentSize;
		this.m_DragCollider.size = contentSize;
		// The collider is centered half the content size right and down, which matches the
		// top-left origin used for clipping.
		this.m_DragCollider.center = new Vector3(contentSize.x, -contentSize.y) * 0.5f;
	}

	public override Camera ViewCamera
	{
		get
		{
			return this.GetDisplayCamera();
		}
	}

	public override float ScrollPosition
	{
		get
		{
			return 0f;
		}
		set
		{
			// A pending invalidation is resolved first, so the sizes used below are current.
			if (this.m_Invalidated)
			{
				this.Refresh();
			}
			// The value is divided by each content dimension, clamped to 0..1 and then zeroed on
			// the locked axis; for vertical content 1000 high, a value of 250 gives a drag amount
			// of 0.25 on y and 0 on x.
			float x = Mathf.Clamp01(value / this.m_DraggablePanel.Size.x) * this.m_DraggablePanel.scale.x;
			float y = Mathf.Clamp01(value / this.m_DraggablePanel.Size.y) * this.m_DraggablePanel.scale.y;
			this.m_DraggablePanel.SetDragAmount(x, y, false);
		}
	}

	private void OnDrawGizmos()
	{
		// Red outlines the area inside the paddings and cyan outlines the full m_Size, both drawn
		// from the top-left origin.
		Gizmos.matrix = base.transform.localToWorldMatrix;
		Gizmos.color = Color.red;
		Vector2 a = new Vector3(this.m_LeftPadding - this.m_RightPadding, -(this.m_TopPadding - this.m_BottomPadding)) * 0.5f;
		Gizmos.DrawWireCube(new Vector2(this.m_Size.x, -this.m_Size.y) * 0.5f + a, this.m_Size - new Vector2(this.m_LeftPadding + this.m_RightPadding, this.m_TopPadding + this.m_BottomPadding));
		Gizmos.color = Color.cyan;
		Gizmos.DrawWireCube(new Vector2(this.m_Size.x, -this.m_Size.y) * 0.5f, this.m_Size);
	}
}
