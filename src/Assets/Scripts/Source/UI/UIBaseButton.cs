/*
 * A button control that turns its protected input handlers (click, drag, press, tooltip) into C#
 * events, and suppresses all of them while Locked. Clicks are also throttled by a cooldown. Locked
 * switches which of two optional child objects is active. Setting Caption writes the label and
 * resizes every child UIResizer.
 */
using UnityEngine;

public class UIBaseButton : UIBaseControl
{
	public event System.Action<UIBaseControl> OnButtonClick;
	public event System.Action<UIBaseControl, Vector2> OnButtonDrag;
	public event System.Action<UIBaseControl, bool> OnButtonPress;
	public event System.Action<UIBaseControl, bool> OnTooltipShow;
	[SerializeField]
	public float m_Cooldown;
	[SerializeField]
	private UILabel m_CaptionLabel;
	[SerializeField]
	private GameObject m_LockedContent;
	[SerializeField]
	private GameObject m_UnlockedContent;
	private float m_LastClickTime;
	private bool m_Locked;
	
	public float Cooldown
	{
		get
		{
			return m_Cooldown;
		}
		set
		{
			m_Cooldown = value;
		}
	}
	
	public UILabel CaptionLabel => m_CaptionLabel;

	public GameObject LockedContent => m_LockedContent;

	public GameObject UnlockedContent => m_UnlockedContent;

	public string Caption
	{
		get
		{
			if (CaptionLabel)
			{
				return CaptionLabel.text;
			}
			return string.Empty;
		}
		set
		{
			if (CaptionLabel)
			{
				CaptionLabel.text = value;
				RefreshResizerComponents();
			}
		}
	}
	
	public object UserData
	{
		get;
		set;
	}

	public bool Locked
	{
		get
		{
			return m_Locked;
		}
		set
		{
			// The refresh runs only when the value changes, so Awake has to apply the initial lock
			// state itself.
			if (m_Locked != value)
			{
				m_Locked = value;
				RefreshLockContent();
			}
		}
	}
	
    protected virtual void Awake()
    {
        RefreshLockContent();
    }

    protected virtual void OnClick()
    {
        if (!Locked && OnButtonClick != null)
        {
        	float currentTime = Time.time;
        	// The first click always passes because m_LastClickTime starts at 0. After that, a
        	// click must come strictly more than m_Cooldown seconds after the last accepted click.
        	// With a cooldown of 0.5 and the last accepted click at 10.0, a click at 10.4 is
        	// dropped and one at 10.6 fires. Dropped clicks do not move the timestamp.
        	if (m_LastClickTime == 0f || (currentTime - m_LastClickTime) > m_Cooldown)
        	{
        		m_LastClickTime = currentTime;
        		OnButtonClick(this);
        	}
        }
    }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (!Locked && OnButtonDrag != null)
        {
            OnButtonDrag(this, delta);
        }
    }

    protected virtual void OnPress(bool isDown)
    {
        if (!Locked && OnButtonPress != null)
        {
            OnButtonPress(this, isDown);
        }
    }

    protected virtual void OnTooltip(object obj)
    {
        // obj must be a boxed bool. The cast happens before the Locked check, so it throws even on
        // a locked button.
        bool showTooltip = (bool)obj;
        if (!Locked && OnTooltipShow != null)
        {
            OnTooltipShow(this, showTooltip);
        }
    }
	
    protected virtual void Update()
    {
    }
    
    private void RefreshLockContent()
    {
		if (LockedContent)
		{
			LockedContent.SetActiveAndUpdateWidgets(Locked);
		}
		if (UnlockedContent)
		{
			UnlockedContent.SetActiveAndUpdateWidgets(!Locked);
		}
    }
    
    public void RefreshResizerComponents()
    {
        // Passing true includes inactive children, so hidden resizers are updated as well.
        UIResizer[] resizers = transform.GetComponentsInChildren<UIResizer>(true);
        for (int i = 0, c = resizers.Length; i < c; ++i)
        {
        	resizers[i].UpdateSize();
        }
    }
}
