/*
 * Shield marker that floats above a route on the map. It shows a countdown while the route builds
 * or upgrades, and a localized action label otherwise. Bind moves the StateChanged subscription to
 * the new route and refreshes, so the sprite and labels follow state changes, while Update only
 * rewrites the timer text. LateUpdate projects the anchor from the game camera into the interface
 * camera each frame. A pop-up scale animation with a random delay can be started and stopped.
 */
using System;
using LorvoRiaUtils.Enumerations;
using UnityEngine;

public sealed class UIRouteSelectingPanel : UIWorldAnchor, IHoverable, ITestScriptEntity
{
	[SerializeField]
	private UILabel	m_timerLabel = null;

	[SerializeField]
	private UILabel m_selectLabel = null;

	[SerializeField]
	private tk2dSprite m_Sprite = null;

	public float m_RouteDisplayLayer;

	private RouteLogic m_Route;

	private string m_BlueBackground = "shield_route_select";
	private string m_GreenBackground = "shield_route_select_green";
	private string m_RedBackground = "shield_route_select_red";

	public void OnHover(bool hover)
	{
		// The hover tint comes from the map camera, and the sprite's current alpha is kept.
		var light = GameManager.Instance.m_MapCamera.m_HoverColor;
		var alpha = m_Sprite.color.a;

		var color = hover ? light : Color.white;
		color.a = alpha;

		m_Sprite.color = color;
	}

	public event Action<UIRouteSelectingPanel> OnButtonClick;

	private void OnClick()
	{
        if (OnButtonClick != null)
        {
            this.OnButtonClick(this);
        }
	}

	private void OnDestroy()
	{
		StopAnimation();

        // Unsubscribing stops the route from calling back into a destroyed panel.
        if (m_Route != null) {
            m_Route.StateChanged -= OnRouteStateChanged;
        }
	}

	public void Bind(RouteLogic route)
	{
        if (m_Route != null) {
            m_Route.StateChanged -= OnRouteStateChanged;
        }

		m_Route = route;

        if (m_Route != null) {
            m_Route.StateChanged += OnRouteStateChanged;
			Refresh();
        }
	}

	protected override void LateUpdate()
	{
        if (m_GameCamera == null || m_InterfaceCamera == null)
        {
            return;
        }

        // The new z comes from the cache, so only x or y movement counts as a change and triggers
        // a transform update.
        var position = m_WorldOffset;
        if (m_WorldAnchor != null)
        {
            position += m_WorldAnchor.position;
        }

        var screenPosition = m_GameCamera.WorldToScreenPoint(position) + m_ScreenOffset;
        var worldPosition = m_InterfaceCamera.ScreenToWorldPoint(screenPosition);

        var newPosition = new Vector3(worldPosition.x, worldPosition.y, m_CachedPosition.z);
        if (m_CachedPosition != newPosition)
        {
            m_CachedPosition = newPosition;
            // The placed z is the cached z minus m_RouteDisplayLayer; with a cached z of 0 and a
            // layer of 2, the panel sits at z -2.
            m_CachedTransform.position = newPosition - new Vector3(0, 0, m_RouteDisplayLayer);
        }
	}

	private void Awake()
	{
		transform.localScale = GetDefaultLocalScale();
	}

	private void OnRouteStateChanged(RouteLogic route, RouteState state)
	{
		Refresh();
	}

	public void Refresh()
	{
		if (m_Route != null)
		{
			if (m_Route.State == RouteState.Building) {
				m_timerLabel.gameObject.SetActive(true);
				m_selectLabel.gameObject.SetActive(false);
				m_Sprite.SetSprite(m_BlueBackground);
			}
			else if (m_Route.State == RouteState.Upgrading) {
				m_timerLabel.gameObject.SetActive(true);
				m_selectLabel.gameObject.SetActive(false);
				m_Sprite.SetSprite(m_GreenBackground);
			}
			else if (m_Route.State == RouteState.Working) {
				// A working route below max level offers an upgrade. At max level, only a train
				// route above level 0 offers destroy; any other max-level route keeps its previous
				// sprite and labels.
				if (m_Route.Level < m_Route.GetMaxLevel()) {
					m_timerLabel.gameObject.SetActive(false);
					m_selectLabel.gameObject.SetActive(true);
					m_selectLabel.text = LocMan.GetStr("start_upgrade");
					m_Sprite.SetSprite(m_GreenBackground);
				}
                else if (m_Route.TransportType == TransportType.Train && m_Route.Level > 0)
                {
                    m_timerLabel.gameObject.SetActive(false);
                    m_selectLabel.gameObject.SetActive(true);
                    m_selectLabel.text = LocMan.GetStr("route_destroy_window_button");
                    m_Sprite.SetSprite(m_RedBackground);
                }
			}
			else {
				m_timerLabel.gameObject.SetActive(false);
				m_selectLabel.gameObject.SetActive(true);
				m_selectLabel.text = LocMan.GetStr("select_road_label");
				m_Sprite.SetSprite(m_BlueBackground);
			}
		}
	}

	private void Update()
	{
		if (m_Route != null)
		{
			if(m_Route.State == RouteState.Building || m_Route.State == RouteState.Upgrading)
			{
				m_timerLabel.text = Drameren.Tools.GetHHMMSStime(m_Route.RemainingTime);
			}
		}
	}

	public void StartPopUpAnimation()
	{
		StopAnimation();

		// Starts at a tenth of its size and bounces up to the default scale over 0.5 seconds,
		// after a random delay of up to 0.2 seconds.
		transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		this.SavedDOScale(GetDefaultLocalScale(), 0.5f).SetDelay(UnityEngine.Random.Range(0f, 0.2f)).SetEase(DG.Tweening.Ease.InBounce);
	}

	public void StopAnimation()
	{
		// Kills tweens that target the transform, then restores the default scale unless the
		// component has been destroyed.
		DG.Tweening.DOTween.Kill(transform);

        if (this != null)
		{
			transform.localScale = GetDefaultLocalScale();
		}
	}

	private Vector3 GetDefaultLocalScale()
	{
		// Builds a uniform scale from the ShieldScale run option, read once for each axis.
		return new Vector3(RunOptions.Container.ShieldScale.GetValue(), RunOptions.Container.ShieldScale.GetValue(), RunOptions.Container.ShieldScale.GetValue());
	}

	/// <summary>
	/// Label events from a test script are sent to this object as Unity messages; events for any
	/// other component return false.
	/// </summary>
	public bool CallEvent(ComponentId componentIdentifier, UIEventId eventIdentifier, int itemId)
	{
		switch (componentIdentifier)
		{
			case ComponentId.Label:
				gameObject.SendMessage(eventIdentifier.GetStringValue());
				return true;
		}
		return false;
	}
}
