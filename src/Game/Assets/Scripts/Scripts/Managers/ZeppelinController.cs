/*
 * Moves a zeppelin along a route in step with a contract's remaining time, flying out and then
 * back. Initialize supplies the route and contract. Each Update counts a local timer down, then
 * picks a route point, places the object there and chooses the view frame that matches its
 * heading. When the height changes, it rescales the body and moves and cross-fades the shadows.
 * OnHover tints all child sprites and OnClick opens the contract window; both are blocked while
 * route selection mode is active.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


public class ZeppelinController : MonoBehaviour, IHoverable
{
    /// <summary>
    /// Route units per second; the route length divided by this gives the one-way travel time.
    /// </summary>
    private const float MOTION_SPEED = 30.0f;

    [SerializeField]
    private tk2dBaseSprite[] m_bladesSprites;

    [SerializeField] 
    private tk2dBaseSprite m_shadow;

	[SerializeField] 
	private tk2dBaseSprite m_shadowBlured;

	[SerializeField]
	public FrameController m_frameController;

	public float m_maxHeight = 400.0f;

	public float m_height = 0;
	private float m_prevHeight;

	public Vector2 m_shadowDir = Vector2.zero;

	public float m_detailedShadowHeight = 100.0f;

	public float m_scaleFactor = 0.3f;

	/// <summary>
	/// Filled in Start with every child sprite, blades and shadows included.
	/// </summary>
	private List<tk2dBaseSprite> m_HoverSprites = new List<tk2dBaseSprite>();

    RouteLogic m_route = null;
    Contract m_Contract = null;
    float m_RemainingTime = 0.0f;

	void Start() 
	{
		m_prevHeight = m_height;
		m_frameController.OnFrameChanged += PseudoRotateBlades;

		m_HoverSprites.AddRange(gameObject.GetComponentsInChildren<tk2dBaseSprite>());
	}

	void PseudoRotateBlades(int frameNum)
	{
		Vector3 scale = Vector3.one;
		scale.x = Mathf.Cos(Mathf.PI * ((float)(2 * frameNum) / (float)m_frameController.GetFramesCount()));
		scale.x *= 0.9f;
		scale.x += scale.x > 0 ? 0.1f : -0.1f;

		foreach (tk2dBaseSprite b in m_bladesSprites)
		{
			b.transform.localScale = scale;
		}
	}

	public void OnHover(bool hover)
	{
		// Hover highlighting is forced off while route selection is active.
		if (RouteManager.Instance.SelectionModeActive) {
			hover = false;
		}

		var hoverColor = GameManager.Instance.m_MapCamera.m_HoverColor;

		foreach(tk2dBaseSprite s in m_HoverSprites)
		{	
			// Each sprite keeps its own alpha, so faded shadows keep their transparency when
			// tinted.
			float a = s.color.a;
			Color col = hover ? hoverColor : Color.white;
			col.a = a;
			s.color = col;	
		}
	}

    public void Initialize(RouteLogic route, Contract contract)
    {
        m_route = route;
        m_Contract = contract;

        // With no contract the timer is 0, and UpdatePosition then returns early. Calling it here
        // places the zeppelin before the next frame.
        m_RemainingTime = (m_Contract != null) ? m_Contract.RemainingTime : 0;
        UpdatePosition();
    }

    private void Update()
    {
        m_RemainingTime = Mathf.Max(m_RemainingTime - Time.deltaTime, 0.0f);
        // The local countdown runs smoothly, but it snaps back to the contract's value when the
        // two differ by more than 2 seconds.
        if (m_Contract != null && Math.Abs(m_RemainingTime - m_Contract.RemainingTime) > 2.0f)
        {
            m_RemainingTime = m_Contract.RemainingTime;
        }  
        UpdatePosition();
    }

    private void UpdatePosition()
    {
        if (m_route == null)
        {
            return;
        }

        if (m_Contract == null)
        {
            return;
        }

        // Example: length 300 gives 10 s each way. With duration 60 and remaining 55, the elapsed
        // 5 s gives outbound phase 0.5. Remaining 4 gives 1 - 0.4 = 0.6 with reverse set. In
        // between, the outbound phase is clamped at 1.
        float motionTime = m_route.Length / MOTION_SPEED;
        if (m_RemainingTime > motionTime)
        {
           
            float movePhase = Mathf.Clamp01((m_Contract.Duration - m_RemainingTime) / motionTime);
            UpdatePosition(movePhase, false);
        }
        else
        {
            float movePhase = Mathf.Clamp01(1.0f - m_RemainingTime / motionTime);
            UpdatePosition(movePhase, true);
        }
    }

    private void UpdatePosition(float movePhase, bool reverse)
    {
        int framesCount = m_frameController.GetFramesCount();
        float frameAngle = 360.0f / (float)framesCount;

        RoutePoint p = m_route.GetPoint(movePhase, reverse);

        Vector3 pos = p.m_Position;
        // Fixed depth for every route point.
        pos.z = -6200;
        this.transform.position = pos;

        float angle = p.m_Angle;
        // The route point's alpha is scaled to m_maxHeight. The block below redraws scale and
        // shadows only when this differs from the last drawn height.
        m_height = p.m_Alpha * m_maxHeight;

        // Angles in RoutePoints are counted from right camera direction.
        // So whe need to rotate frames from zeppelin correctly.
        // 0 degree frame is view from right camera direction.
        // We need add 90 degrees of rotation
        angle += 90.0f;

        // We need to normalize angle to [0, 360) interval
        angle = (angle % 360 + 360) % 360;

        // Need to identify frame number because of not integer framesCount
        int currentFrame = (int)((angle + frameAngle * 0.5f) / frameAngle) % framesCount;

        // Rounds to the nearest frame and wraps the top back to 0. With 8 frames (45° each), 350°
        // gives (350 + 22.5) / 45 = 8.27 → 8 % 8 = 0.
        m_frameController.SetFrame(currentFrame);
        m_scaleFactor = Mathf.Clamp01(m_scaleFactor);
        if(m_height != m_prevHeight)
        {
            m_height = Mathf.Clamp(m_height, 0.0f, m_maxHeight); 
                     
            Vector3 relativeMovement = new Vector3(0.0f, m_height * 0.5f, 0.0f);
            Vector3 relativeScaling = new Vector3( 1.0f - m_scaleFactor * (m_maxHeight - m_height) / (m_maxHeight), 1.0f - m_scaleFactor * (m_maxHeight - m_height) / (m_maxHeight), 1.0f);
            m_frameController.transform.localPosition = relativeMovement;
            m_frameController.transform.localScale = relativeScaling;

            // set shadow position
            Vector3 shadowPos = this.transform.position + new Vector3(m_height * m_shadowDir.x, m_height * m_shadowDir.y, 0.0f);
            m_shadow.transform.position = shadowPos;
            m_shadowBlured.transform.position = shadowPos;

            // set shadow visibility
            m_shadow.gameObject.SetActive(m_height <= m_detailedShadowHeight);

            if (m_shadow.gameObject.activeSelf)
            {
                m_shadow.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - m_height / m_detailedShadowHeight);
                m_shadowBlured.color = new Color(1.0f, 1.0f, 1.0f, m_height / m_detailedShadowHeight);
            }
            else
            {
                m_shadowBlured.color = new Color(1.0f, 1.0f, 1.0f);
            }

            m_prevHeight = m_height;
        }
    }
    
    private void OnClick()
    {
        if (m_Contract != null && !RouteManager.Instance.SelectionModeActive)
        {
            WindowsManager.Instance.OpenWindow("UIRapidContractWindow", m_Contract, true, false);
        }
    }
}
