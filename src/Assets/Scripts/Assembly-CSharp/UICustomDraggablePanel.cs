using UnityEngine;

// A draggable panel whose content has a size set by its owner (Size, from the content's top-left corner)
// instead of the bounds of its widgets. Positions along an axis count how far the view has scrolled.
public class UICustomDraggablePanel : UIDraggablePanel
{
	public Vector2 relativePositionOnReset = Vector2.zero;

	public float scrollWheelFactor = 1f;

	public Vector2 Size { get; set; }

	public bool shouldMoveHorizontally { get { return Size.x > View().x; } }

	public new bool shouldMoveVertically { get { return Size.y > View().y; } }

	Vector2 View()
	{
		Vector4 cr = panel.clipRange;
		Vector2 soft = panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness : Vector2.zero;
		return new Vector2(cr.z - soft.x * 2f, cr.w - soft.y * 2f);
	}

	// How far the view has scrolled from the content's left and top edges.
	Vector2 Scrolled()
	{
		Vector2 view = View();
		Vector4 cr = panel.clipRange;
		return new Vector2(cr.x - view.x * 0.5f, -(cr.y + view.y * 0.5f));
	}

	public void MoveRelative(Vector3 delta)
	{
		transform.localPosition = transform.localPosition + delta;
		Vector4 cr = panel.clipRange;
		cr.x -= delta.x;
		cr.y -= delta.y;
		panel.clipRange = cr;
	}

	void ScrollTo(Vector2 target)
	{
		Vector2 s = Scrolled();
		MoveRelative(new Vector3(scale.x != 0f ? s.x - target.x : 0f, scale.y != 0f ? target.y - s.y : 0f, 0f));
	}

	float Clamp(float s, float length, float view, float relative)
	{
		return length <= view ? -relative * (view - length) : Mathf.Clamp(s, 0f, length - view);
	}

	public bool RestrictWithinBounds(bool instant)
	{
		Vector2 s = Scrolled(), view = View();
		Vector2 target = new Vector2(Clamp(s.x, Size.x, view.x, relativePositionOnReset.x), Clamp(s.y, Size.y, view.y, relativePositionOnReset.y));
		if ((scale.x == 0f || Mathf.Approximately(target.x, s.x)) && (scale.y == 0f || Mathf.Approximately(target.y, s.y)))
		{
			return false;
		}
		ScrollTo(target);
		return true;
	}

	public new void ResetPosition()
	{
		Vector2 view = View();
		ScrollTo(new Vector2(Clamp(0f, Size.x, view.x, relativePositionOnReset.x), Clamp(0f, Size.y, view.y, relativePositionOnReset.y)));
	}

	// Puts the content at the given offset, as its local position counts it: negative along x, positive along y.
	public void MoveToPosition(float position)
	{
		ScrollTo(new Vector2(-position, position));
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Vector2 view = View();
		ScrollTo(new Vector2(x * Mathf.Max(0f, Size.x - view.x), y * Mathf.Max(0f, Size.y - view.y)));
	}

	public void Scroll(float delta, float factor = 1f)
	{
		ScrollTo(Scrolled() + new Vector2(delta, delta) * factor * scrollWheelFactor);
		RestrictWithinBounds(true);
	}

	// The stand-in has no drag momentum to stop.
	public void Stop()
	{
	}
}
