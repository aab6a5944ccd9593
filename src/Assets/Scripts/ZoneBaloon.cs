/*
 * A map balloon marker that tints its sprites on hover, raises OnClicked when clicked, and fades
 * in or out through ShowBaloon. While RouteManager's selection mode is active, hover shows
 * untinted and clicks are ignored, and clicks are also ignored once the balloon is hidden. The
 * ShowBaloon overloads set the label and then call the two-argument version. That version tweens
 * SpriteAlpha with DOTween over one second and deactivates the object after fading out, while
 * forced skips the tween. m_hidden holds the target state, so repeating the same request does
 * nothing.
 */
using UnityEngine;
using DG.Tweening;

public class ZoneBaloon: MonoBehaviour, IHoverable
{
	public Animation m_BaloonAnimation;
	public Animation m_PlateAnimation;
	public event System.Action OnClicked = null;
	public void OnHover(bool hover)
	{
		if (RouteManager.Instance.SelectionModeActive)
		{
			hover = false;
		}

		Color hoverColor = GameManager.Instance.m_MapCamera.m_HoverColor;
		foreach (var s in m_sprites)
		{
			// Keeps each sprite's current alpha, so hovering does not undo a running fade.
			float oldAlpha = s.color.a;
			Color newColor = hover ? hoverColor : Color.white;
			newColor.a = oldAlpha;
			s.color = newColor;
		}
	}

	public UILabel m_label;
	public GameObject Lock;

	private bool m_hidden;
	private Tweener m_tweenerIn;
	private Tweener m_tweenerOut;
	private float m_alpha = 1.0f;
	public float SpriteAlpha
	{
		get
		{
			return m_alpha;
		}
		set
		{
			m_alpha = value;
			foreach (var s in m_sprites)
			{
				Color c = s.color;
				c.a = m_alpha;
				s.color = c;
			}
            Color c1 = m_label.color;
			c1.a = m_alpha;
			m_label.color = c1;
		}
	}

	public tk2dBaseSprite[] m_sprites;


	void Awake()
	{
		m_label.text = LocMan.GetStr("open_label");
	}

	void OnEnable() 
	{
		m_PlateAnimation.Play();
		m_BaloonAnimation.Play();
		// Starts each clip at a random point, so separate balloons do not move in step.
		foreach (AnimationState state in m_PlateAnimation) {
			state.normalizedTime = UnityEngine.Random.value;
		}
		foreach (AnimationState state in m_BaloonAnimation)
        {
			state.normalizedTime = UnityEngine.Random.value;
		}
	}

	void OnDisable()
	{
		if (m_PlateAnimation != null)
			m_PlateAnimation.Stop();
		if (m_BaloonAnimation != null)
			m_BaloonAnimation.Stop();
	}

	void OnClick()
	{
		if (m_hidden || RouteManager.Instance.SelectionModeActive)
		{
			return;
		}
		if(OnClicked != null)
		{
			OnClicked();
		}
	}

	public void ShowBaloon(bool isShow, bool forced, string label_text, bool showLock)
	{
		if (showLock)
		{
			// Shifts the label 12 units right to make room for the lock icon.
			var pos = m_label.transform.localPosition;
			pos.x = 12.0f;
			m_label.transform.localPosition = pos;
		} else {
			var pos = m_label.transform.localPosition;
			pos.x = 0.0f;
			m_label.transform.localPosition = pos;
		}

		Lock.SetActive(showLock);
		m_label.text = label_text;
		ShowBaloon(isShow, forced);
	}

	public void ShowBaloon(bool isShow, bool forced, int zoneLvl)
	{
		m_label.text = LocMan.GetStrFormat("basic_level", zoneLvl.ToString());
		ShowBaloon(isShow, forced);
	}

	public void ShowBaloon(bool isShow, bool forced = false)
	{
		if (isShow)
		{
			if (m_hidden)
			{
				gameObject.SetActive(true);
				// Killing the fade-out stops its completion callback from deactivating a balloon
				// that has just been shown again.
				if (m_tweenerOut != null)
					m_tweenerOut.Kill();
				if (forced)
				{
					SpriteAlpha = 1.0f;
				}
				else
				{
					m_tweenerIn = DOTween.To(() => SpriteAlpha, x => SpriteAlpha = x, 1, 1f);
				}
				m_hidden = false;
			}
		}
		else
		{
			if (!m_hidden)
			{
				if (m_tweenerIn != null)
					m_tweenerIn.Kill();
				if (forced)
				{
					Disable();
				}
				else
				{
					m_tweenerOut = DOTween.To(() => SpriteAlpha, x => SpriteAlpha = x, 0, 1f)
						.OnComplete(() => Disable());
				}
				m_hidden = true;
			}
		}
	}

	void Disable()
	{
		// The this check catches a destroyed Unity object, because the tween callback can fire
		// after destruction.
		if (this && gameObject != null) { gameObject.SetActive(false); }
	}
}
