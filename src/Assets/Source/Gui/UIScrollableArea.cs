/*
 * Drags a content container with the pointer and lets it coast after release. UIScrollableContent
 * calls Press and Drag from its NGUI press and drag events. The first Drag after a press projects
 * the touch onto a plane through the hit point, facing along the area's back axis. Each later call
 * moves the container by the pointer delta, scaled per axis by m_Scale, and builds up momentum.
 * After release, LateUpdate spends that momentum with spring damping until its magnitude is 10.01
 * or less, then stops and raises OnFinishMove.
 */
using System;
using UnityEngine;

public class UIScrollableArea : MonoBehaviour
{
	public GameObject m_ContentContainer;

	private float m_ScrollPosition;

	private bool m_DragStarted;

	private Vector3 m_LastPos;

	private bool m_ShouldMove;

	private Plane m_Plane;

	private float m_Scroll;

	private bool m_Pressed;

	public float m_MomentumAmount = 35f;

	public Vector3 m_Scale = Vector3.one;

	private Vector3 m_Momentum = Vector3.zero;

	public bool ShouldMove
	{
		get
		{
			return this.m_ShouldMove;
		}
		set
		{
			this.m_ShouldMove = value;
		}
	}

	public event Action OnFinishMove;

	public event Action OnStartDrag;

	public void Press(bool pressed)
	{
		// A new press after a drag clears m_DragStarted, so the next Drag starts a fresh drag and
		// re-anchors the plane.
		if (this.m_DragStarted && pressed)
		{
			this.m_DragStarted = false;
		}
		this.m_Pressed = pressed;
	}

	public void Drag()
	{
		// Only the first Drag of a press sets up state: it zeroes momentum, anchors m_LastPos at
		// the UI camera's last hit, and builds the plane that the touch ray is cast onto.
		if (!this.m_DragStarted && this.m_Pressed)
		{
			this.m_DragStarted = true;
			this.m_Momentum = Vector3.zero;
			this.m_LastPos = UICamera.lastHit.point;
			this.m_ShouldMove = true;
			this.m_Plane = new Plane(this.transform.rotation * Vector3.back, this.m_LastPos);
			this.m_Scroll = 0f;
			if (this.OnStartDrag != null)
			{
				this.OnStartDrag();
			}
		}
		if (this.m_ShouldMove)
		{
			Ray ray = UICamera.currentCamera.ScreenPointToRay((Vector3)UICamera.currentTouch.pos);
			float d = 0f;
			if (this.m_Plane.Raycast(ray, out d))
			{
				Vector3 point = ray.GetPoint(d);
				Vector3 vector = point - this.m_LastPos;
				this.m_LastPos = point;
				// Converts the world delta to local space, scales each axis and converts it back;
				// for example, an m_Scale of (0,1,1) keeps only vertical motion.
				if (vector.x != 0f || vector.y != 0f)
				{
					vector = this.transform.InverseTransformDirection(vector);
					vector.Scale(this.m_Scale);
					vector = this.transform.TransformDirection(vector);
				}
				// Adds 67% of delta * 0.01 * m_MomentumAmount to the momentum; with the default of
				// 35, a delta of 2 units adds 2 * 0.35 * 0.67 ≈ 0.47 per call.
				this.m_Momentum = Vector3.Lerp(this.m_Momentum, this.m_Momentum + vector * (0.01f * this.m_MomentumAmount), 0.67f);
				this.MoveAbsolute(vector);
			}
		}
	}

	/// <summary>
	/// Transforms both the offset and the world origin as points and subtracts them, so the area's
	/// own position cancels out and only a local-space offset remains.
	/// </summary>
	private void MoveAbsolute(Vector3 absolute)
	{
		Vector3 vector = this.transform.InverseTransformPoint(absolute);
		Vector3 vector2 = this.transform.InverseTransformPoint(Vector3.zero);
		this.MoveRelative(vector - vector2);
	}

	public void MoveRelative(Vector3 relative)
	{
		this.m_ContentContainer.transform.localPosition += relative;
	}

	private void UpdateDrag()
	{
	}

	private void LateUpdate()
	{
		// Coasting runs only after release while a drag is still active; otherwise the momentum is
		// just damped toward zero.
		if (this.m_ShouldMove && !this.m_Pressed)
		{
			this.m_Momentum -= this.m_Scale * (this.m_Scroll * 0.05f);
			// The frame on which the magnitude is no longer above 10.01 clears all motion state
			// and fires OnFinishMove once.
			if (this.m_Momentum.magnitude > 10.01f)
			{
				this.m_Scroll = NGUIMath.SpringLerp(this.m_Scroll, 0f, 20f, Time.deltaTime);
				Vector3 absolute = NGUIMath.SpringDampen(ref this.m_Momentum, 9f, Time.deltaTime);
				this.MoveAbsolute(absolute);
			}
			else
			{
				this.m_Scroll = 0f;
				this.m_Momentum = Vector3.zero;
				this.m_ShouldMove = false;
				if (this.OnFinishMove != null)
				{
					this.OnFinishMove();
				}
			}
		}
		else
		{
			NGUIMath.SpringDampen(ref this.m_Momentum, 9f, Time.deltaTime);
		}
	}
}
