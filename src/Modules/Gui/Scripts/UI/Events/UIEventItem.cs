/*
 * Base for event tiles: Show and Hide only raise the Showing and Hiding events with the item
 * itself and leave any movement to subscribers. A click on m_button is passed on as OnItemClicked.
 * Subclasses override Type to name their kind, and the base returns unknown.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class UIEventItem : MonoBehaviour
{
    public enum State
    {
        created,
        showing,
        hiding,
    };

    public enum MyEventType
    {
        unknown = 0,
        amazon,
        google,
        socialevent,
        bankevent,
    }

    public UIBaseButton m_button;
	
    public GameObject m_container;

	public float m_hidePosX = 240.0f;
	public float m_showPosX = 0.0f;
	public Tweener tween;

    public State MyState = State.created;

    public event Action<UIEventItem> Showing;
    
    public event Action<UIEventItem> Hiding;

    public event Action<UIEventItem> OnItemClicked;
    
    public virtual MyEventType Type
    {
        get
        {
            return MyEventType.unknown;
        }
    }

    public virtual void Show()
    {
        if (Showing != null)
            Showing(this);
    }

    public virtual void Hide()
    {
        // Turning off the collider first stops clicks on the button while the item is being
        // hidden.
        m_button.collider.enabled = false;
        if (Hiding != null)
            Hiding(this);
    }

    public virtual void Init()
    {
        // Clicks are passed on only after Init, and OnDestroy removes this handler again.
        m_button.OnButtonClick += HandleOnButtonClick;
    }

    public virtual void HandleOnButtonClick(UIBaseControl obj)
    {
        if (OnItemClicked != null)
            OnItemClicked(this);
    }

    void OnDestroy()
    {
        m_button.OnButtonClick -= HandleOnButtonClick;
    }
}
