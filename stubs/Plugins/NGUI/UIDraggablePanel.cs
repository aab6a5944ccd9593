// Stand-in for NGUI (not rebuilt): a clipped panel whose content moves inside the clipping area
// along the axes of `scale`, kept within the content's bounds.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	const float WheelStep = 100f;

	public Vector3 scale = new Vector3(1f, 0f, 0f);
	public float m_PageSize;

	UIPanel mPanel;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	// Bounds of the content's widgets in the panel's local space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform); } }

	public bool shouldMoveVertically { get { return bounds.size.y > ClipSize().y; } }

	Vector2 ClipSize()
	{
		Vector4 cr = panel.clipRange;
		Vector2 soft = panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness : Vector2.zero;
		return new Vector2(cr.z - soft.x * 2f, cr.w - soft.y * 2f);
	}

	// Moves the content and the clipping area the other way, so that the area stays on screen.
	void MoveRelative(Vector3 delta)
	{
		transform.localPosition = transform.localPosition + delta;
		Vector4 cr = panel.clipRange;
		cr.x -= delta.x;
		cr.y -= delta.y;
		panel.clipRange = cr;
	}

	// How far the content has to move to sit at its start (left/top edge at the clipping area's),
	// or, with `clampOnly`, only as far as to fill the area where it can.
	Vector3 Offset(bool clampOnly)
	{
		Bounds b = bounds;
		Vector4 cr = panel.clipRange;
		Vector2 size = ClipSize();
		float left = cr.x - size.x * 0.5f, right = cr.x + size.x * 0.5f, top = cr.y + size.y * 0.5f, bottom = cr.y - size.y * 0.5f;
		Vector3 d = Vector3.zero;
		if (scale.x != 0f)
		{
			if (!clampOnly || b.size.x <= size.x || b.min.x > left) d.x = left - b.min.x;
			else if (b.max.x < right) d.x = right - b.max.x;
		}
		if (scale.y != 0f)
		{
			if (!clampOnly || b.size.y <= size.y || b.max.y < top) d.y = top - b.max.y;
			else if (b.min.y > bottom) d.y = bottom - b.min.y;
		}
		return d;
	}

	public void ResetPosition()
	{
		MoveRelative(Offset(false));
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
		// The stand-in has no scroll bars to update.
	}

	// Scrolls as the mouse wheel does: a positive delta moves the content back along its axes.
	public void Scroll(float delta)
	{
		MoveRelative(scale * (-delta * WheelStep));
		MoveRelative(Offset(true));
	}

	public void ScrollPage(int pages)
	{
		MoveRelative(new Vector3(-scale.x, scale.y, 0f) * (pages * m_PageSize));
		MoveRelative(Offset(true));
	}

	public void MoveToPage(int page)
	{
		ResetPosition();
		ScrollPage(page);
	}
}
