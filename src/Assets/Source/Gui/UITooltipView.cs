/*
 * A tooltip that fades in and out with DOTween and follows the mouse. Show activates the object,
 * sets the text, marks the state Showing and tweens the panel alpha to 1. Hide tweens the alpha
 * back to 0 and marks the state Hiden at once, deactivating the object only when the fade
 * completes. Every frame it resizes its child resizers and places itself at the cursor, flipped if
 * needed so it stays on screen.
 */
using DG.Tweening;
using UnityEngine;

public class UITooltipView : MonoBehaviour
{
	public Camera m_Camera;

	public UIPanel m_Panel;

	public UIWidget m_Frame;

	public UILabel m_TooltipTextLabel;

	public UIResizer[] m_Resizers;

	public Vector2 m_Offset = new Vector3(20f, -20f);

	public float m_ShowTooltipTime = 0.3f;

	public float m_HideTooltipTime = 0.3f;

	public TooltipState State
	{
		get;
		private set;
	}

	public void Awake()
	{
		// Starts hidden and fully transparent, so the first Show fades in from 0.
		this.State = TooltipState.Hiden;
		this.m_Resizers = base.GetComponentsInChildren<UIResizer>();
		base.gameObject.SetActive(false);
		this.m_Panel.alpha = 0f;
	}

	public void Show(string text)
	{
		base.gameObject.SetActive(true);
		this.m_TooltipTextLabel.text = text;
		this.State = TooltipState.Showing;
		DOTween.To(() => this.m_Panel.alpha, delegate(float x)
		{
			this.m_Panel.alpha = x;
		}, 1f, this.m_ShowTooltipTime);
	}

	public void Hide()
	{
		DOTween.To(() => this.m_Panel.alpha, delegate(float x)
		{
			this.m_Panel.alpha = x;
		}, 0f, this.m_HideTooltipTime).OnComplete(new TweenCallback(this.OnCompleteFadeOut));
		this.State = TooltipState.Hiden;
	}

	private void OnCompleteFadeOut()
	{
		// Unity's destroyed-object check skips the deactivation if the component was destroyed
		// during the fade.
		if (this)
		{
			base.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		this.UpdateResizers();
		if (this.m_Frame != null)
		{
			Vector3 localScale = this.m_Frame.transform.localScale;
			Vector3 position = this.m_Camera.ScreenToWorldPoint(Input.mousePosition);
			// Projects the frame's far corner, right by its width and down by its height, into
			// screen space to test whether it would leave the screen.
			Vector3 vector = this.m_Camera.WorldToScreenPoint(new Vector3(position.x + localScale.x, position.y - localScale.y, position.z));
			float num = 1f;
			float num2 = 1f;
			// Past the right edge, the tooltip moves left of the cursor by its width and the x
			// offset is flipped; past the bottom, it moves above the cursor in the same way. With
			// the default offset (20,-20), a tooltip that fits sits 20 units right of and 20 units
			// below the cursor.
			if (vector.x > (float)Screen.width)
			{
				position.x -= localScale.x;
				num = -1f;
			}
			if (vector.y < 0f)
			{
				position.y += localScale.y;
				num2 = -1f;
			}
			position.x += num * this.m_Offset.x;
			position.y += num2 * this.m_Offset.y;
			base.transform.position = position;
		}
		else
		{
			base.transform.position = this.m_Camera.ScreenToWorldPoint(Input.mousePosition);
		}
	}

	private void UpdateResizers()
	{
		foreach (UIResizer uiresizer in this.m_Resizers)
		{
			uiresizer.UpdateSize();
		}
	}
}
