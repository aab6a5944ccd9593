/*
 * Keeps a UI object over a point in the game world each frame. The point is the anchor's position
 * plus a world offset, or the offset alone if there is no anchor. It is projected by the game
 * camera, shifted by the screen offset and unprojected by the interface camera.
 */
using System;
using UnityEngine;

public class UIWorldAnchor : MonoBehaviour
{
	[NonSerialized]
	protected Transform m_WorldAnchor;

	[SerializeField]
	protected Vector3 m_WorldOffset = Vector3.zero;

	[SerializeField]
	public Vector3 m_ScreenOffset = Vector3.zero;

	protected Camera m_GameCamera;
	protected Camera m_InterfaceCamera;

	protected Transform m_CachedTransform;

	protected Vector3 m_CachedPosition;

	public Transform WorldAnchor
	{
		get
		{
			return m_WorldAnchor;
		}
		set
		{
			m_WorldAnchor = value;
		}
	}

	public Vector3 WorldOffset
	{
		get
		{
			return m_WorldOffset;
		}
		set
		{
			m_WorldOffset = value;
		}
	}

	public Vector3 ScreenOffset
	{
		get
		{
			return m_ScreenOffset;
		}
		set
		{
			m_ScreenOffset = value;
		}
	}

	public Camera InterfaceCamera
	{
		get
		{
			return m_InterfaceCamera;
		}
		set
		{
			m_InterfaceCamera = value;
		}
	}

	public Camera GameCamera
	{
		get
		{
			return m_GameCamera;
		}
		set
		{
			m_GameCamera = value;
		}
	}

	protected virtual void Start()
	{
		m_CachedTransform = transform;
		// The cameras come from the game and GUI managers; until both are set, LateUpdate leaves
		// the object where it is.
		m_CachedPosition = m_CachedTransform.position;

		m_GameCamera = GameManager.Instance.MainCamera;
		m_InterfaceCamera = GUIManager.Instance.m_InterfaceCamera;
	}

	protected virtual void LateUpdate()
	{
		if ( m_GameCamera == null || m_InterfaceCamera == null )
		{
			return;
		}

		Vector3 worldPosition = m_WorldOffset;

		if ( m_WorldAnchor != null )
		{
			worldPosition += m_WorldAnchor.position;

		}

		var screenPosition = m_GameCamera.WorldToScreenPoint( worldPosition ) + m_ScreenOffset;

		Vector3 point = m_InterfaceCamera.ScreenToWorldPoint( screenPosition );

		// The object's own depth is kept, and the transform is written only when the position
		// changes.
		Vector3 newpos = new Vector3( point.x, point.y, m_CachedPosition.z );

		if ( m_CachedPosition != newpos )
		{
			m_CachedPosition = newpos;
			m_CachedTransform.position = newpos;
		}
	}
}
