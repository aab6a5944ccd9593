/*
 * Turns mouse and touch input into touch-down, click, drag (begin, move, end) and zoom events,
 * once per LateUpdate. The mouse path runs only when no finger is down, while the touch path runs
 * every frame. Both paths share the press start point, the previous position, the drag flag and
 * the started-on-interface flag. Touch handling is a small state machine (none, one or two
 * fingers), and clicks or drag ends are decided when it returns to none. A press that begins over
 * a UI collider never produces a click or a drag.
 */
using System;
using UnityEngine;

public class InputController : BaseManager
{
    public event Action<Vector3> OnBeginDrag;
    public event Action<Vector3> OnDrag;
    public event Action<Vector3> OnEndDrag;
    public event Action<Vector3> OnTouchDown;
    public event Action<Vector3> OnClick;
    public event Action<float> OnZoom;

    /// <summary>
    /// Squared pixel distance (40 px) a press must travel from its start before it becomes a drag.
    /// It is kept squared so it can be compared with sqrMagnitude without a square root.
    /// </summary>
    public float m_StartDragThresholdSqr = 40.0f * 40.0f;

    /// <summary>
    /// Looked up through GameManager on each access; it is null when there is no GameManager.
    /// </summary>
    public static InputController Instance
    {
        get
        {
            if (GameManager.Instance != null)
            {
                return GameManager.Instance.GetManager<InputController>();
            }
            return null;
        }
    }

    /// <summary>
    /// Which gesture is being tracked: one finger, two fingers, or nothing pressed.
    /// </summary>
    private enum TouchState
    {
        one,
        two,
        none
    }

    /// <summary>
    /// Finger spacing from the previous pinch frame, used as the baseline for the next zoom delta.
    /// </summary>
    private float m_oldDeltaTouch = 0.0f;
    private bool m_bZooming = false;

    private bool m_isDrag = false;

    /// <summary>
    /// When false, LateUpdate skips all input handling, so every gesture flag keeps its current
    /// value.
    /// </summary>
    public bool m_isEnabled = true;

    private bool m_TouchStartedOnInterface = false;

    /// <summary>
    /// Holds at most two active touches; any further fingers are ignored.
    /// </summary>
    private Touch[] m_aTouches = new Touch[2];

    private int m_UnfinishedTouchesCount = 0;

    private TouchState m_TouchState = TouchState.none;

    private Vector3 m_PreviousTouchPosition = Vector3.zero;

    private Vector3 m_StartTouchPosition = Vector3.zero;

    private bool m_buttonPressed = false;

    private void InvokeOnTouchDown(Vector3 pos)
    {
        if (OnTouchDown != null)
        {
            OnTouchDown(pos);
        }
    }

    private void InvokeOnClick(Vector3 pos)
    {
        // Fires the frame trigger before the event, even when nothing is subscribed to OnClick.
        FrameInputTrigger.TriggerClick();
        if (OnClick != null)
        {
            OnClick(pos);
        }
    }

    private void InvokeOnBeginDrag(Vector3 pos)
    {
        if (OnBeginDrag != null)
        {
            OnBeginDrag(pos);
        }
    }

    private void InvokeOnDrag(Vector3 pos)
    {
        if (OnDrag != null)
        {
            OnDrag(pos);
        }
    }

    private void InvokeOnEndDrag(Vector3 pos)
    {
        if (OnEndDrag != null)
        {
            OnEndDrag(pos);
        }
    }

    private void InvokeOnZoom(float zoom)
    {
        if (OnZoom != null)
        {
            OnZoom(zoom);
        }
    }

    void LateUpdate()
    {
        if (!GameManager.Instance.IsInitialized)
        {
            return;
        }

        if (!m_isEnabled)
        {
            return;
        }

        // After the mouse path, TouchControl still runs with zero touches and enters its release
        // branch. That branch clears m_bZooming but leaves m_TouchState at none.
        if (Input.touchCount == 0)
        {
            // use an old input system
            MouseControl();
        }
        TouchControl();
    }

    private void MouseControl()
    {
        // The scroll value is scaled by 0.1 and sent negated, so a wheel axis of 1 gives a zoom of
        // -0.1.
        float zoom = (Input.GetAxis("Mouse ScrollWheel") * 0.1f);
        if (zoom != 0.0f)
        {
            m_bZooming = true;

            InvokeOnZoom(-zoom);
        }
        else
        {
            m_bZooming = false;
        }

        // touch down
        if (Input.GetMouseButton(0) && !m_buttonPressed)
        {
            // m_TouchStartedOnInterface is set only here and cleared on release. A press that
            // lands on a UI collider therefore suppresses click and drag until the button comes
            // up.
            m_buttonPressed = true;

            m_StartTouchPosition = Input.mousePosition;
            if (CheckRaycastInterface())
            {
                m_TouchStartedOnInterface = true;
            }

            InvokeOnTouchDown(Input.mousePosition);
        }

        // touch up
        if (!Input.GetMouseButton(0) && m_buttonPressed)
        {
            m_buttonPressed = false;

            if (!m_TouchStartedOnInterface)
            {
                if (!m_isDrag)
                {
                    InvokeOnClick(Input.mousePosition);
                }
                else
                {
                    EndDrag();
                }
            }
            m_TouchStartedOnInterface = false;
        }

        // dragging
        if (m_buttonPressed && !m_isDrag && !m_TouchStartedOnInterface)
        {
            // The drag starts only once the pointer leaves a 40 px circle around the press point;
            // smaller wobbles still end as a click.
            if ((Input.mousePosition - m_StartTouchPosition).sqrMagnitude > m_StartDragThresholdSqr)
            {
                BeginDrag();
            }
        }

        if (m_buttonPressed && m_isDrag && !m_TouchStartedOnInterface)
        {
            // The delta is previous minus current, so the reported vector points against the
            // pointer's motion: moving 10 px right gives (-10, 0, 0).
            InvokeOnDrag(m_PreviousTouchPosition - Input.mousePosition);
        }

        // Updated every frame, pressed or not, so each drag delta covers only one frame of
        // movement.
        m_PreviousTouchPosition = Input.mousePosition;
    }

    /// <summary>
    /// Checks that the raw first touch (for twoTouches, the first two) is neither ended nor
    /// canceled. It reads Input.GetTouch rather than the filtered m_aTouches.
    /// </summary>
    private bool oneTouch
    {
        get
        {
            return ((Input.GetTouch(0).phase != TouchPhase.Canceled) && (Input.GetTouch(0).phase != TouchPhase.Ended));
        }
    }

    private bool twoTouches
    {
        get
        {
            return ((Input.GetTouch(0).phase != TouchPhase.Canceled) && (Input.GetTouch(1).phase != TouchPhase.Canceled) && (Input.GetTouch(0).phase != TouchPhase.Ended) && (Input.GetTouch(1).phase != TouchPhase.Ended));
        }
    }

    /// <summary>
    /// Classifies the frame by its count of active touches and advances the one/two/none state
    /// machine. With processUnfinished true, the touches are skipped and the release branch ends
    /// any gesture in progress.
    /// </summary>
    private void TouchControl(bool processUnfinished = false)
    {
        int touches = 0;
        if (!processUnfinished)
        {
            foreach (Touch t in Input.touches)
            {
                if ((t.phase != TouchPhase.Canceled) && (t.phase != TouchPhase.Ended))
                {
                    m_aTouches[touches] = t;
                    touches++;
                    if (touches == 2)
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            touches = 0;
        }

        if (touches == 1)
        {
            m_bZooming = false;
            Vector3 touchPosition = Input.GetTouch(0).position;
            // Entering single touch from nothing is a fresh press: it records the start point,
            // runs the interface check and fires touch down. Entering from two fingers only resets
            // the previous position, so the next drag delta starts at zero.
            if ((m_TouchState != TouchState.one) && oneTouch)
            {
                if (m_TouchState == TouchState.none)
                {
                    m_StartTouchPosition = touchPosition;
                    m_TouchStartedOnInterface = CheckRaycastInterface();
                    InvokeOnTouchDown(touchPosition);
                }
                m_TouchState = TouchState.one;
                m_PreviousTouchPosition = touchPosition;
            }

            if (m_TouchState == TouchState.one && !m_isDrag && !m_TouchStartedOnInterface)
            {
                if ((m_StartTouchPosition - touchPosition).sqrMagnitude > m_StartDragThresholdSqr)
                {
                    BeginDrag();
                }
            }

            if (m_TouchState == TouchState.one && m_isDrag && !m_TouchStartedOnInterface)
            {
                InvokeOnDrag(m_PreviousTouchPosition - touchPosition);
            }

            m_PreviousTouchPosition = touchPosition;
        }
        else
        {
            if (touches == 2)
            {
                Vector3 btnFirstTouchVelocity = Input.GetTouch(0).position;
                // Same entry rules as for one finger, tracking the first touch for dragging. Going
                // from one finger to two does not fire a second touch down.
                if (m_TouchState != TouchState.two && twoTouches)
                {
                    if (m_TouchState == TouchState.none)
                    {
                        m_StartTouchPosition = btnFirstTouchVelocity;
                        m_TouchStartedOnInterface = CheckRaycastInterface();
                        InvokeOnTouchDown(btnFirstTouchVelocity);
                    }
                    m_TouchState = TouchState.two;
                    m_PreviousTouchPosition = btnFirstTouchVelocity;
                }

                if (m_TouchState == TouchState.two && !m_isDrag && !m_TouchStartedOnInterface)
                {
                    if ((m_StartTouchPosition - btnFirstTouchVelocity).sqrMagnitude > m_StartDragThresholdSqr)
                    {
                        BeginDrag();
                    }
                }

                if (m_TouchState == TouchState.two && m_isDrag && !m_TouchStartedOnInterface)
                {
                    InvokeOnDrag(m_PreviousTouchPosition - btnFirstTouchVelocity);
                }

                // The pinch uses the stored active touches. On the first two-finger frame the
                // baseline is set to the current distance, so the first zoom is 0. After that,
                // spreading the fingers by 100 px gives (old - new) * 0.001 = -0.1.
                float deltaDist = (m_aTouches[0].position - m_aTouches[1].position).magnitude;
                if (!m_bZooming)
                {
                    m_bZooming = true;
                    m_oldDeltaTouch = deltaDist;
                }

                InvokeOnZoom((m_oldDeltaTouch - deltaDist) * 0.001f);

                m_oldDeltaTouch = deltaDist;

                m_PreviousTouchPosition = btnFirstTouchVelocity;
            }
            else  // no touches
            {
                m_bZooming = false;
                // Only a single-finger press that never became a drag counts as a click. A
                // two-finger release without a drag fires nothing.
                if (m_TouchState != TouchState.none)
                {
                    if (!m_TouchStartedOnInterface)
                    {
                        if (!m_isDrag)
                        {
                            if (m_TouchState == TouchState.one)
                            {
                                // Uses a touch still reported this frame, such as one just ended,
                                // and otherwise the zero vector.
                                if(Input.touchCount > 0)
                                    InvokeOnClick(Input.GetTouch(0).position);
                                else
                                    InvokeOnClick(Vector2.zero);                   
                            }
                        }
                        else
                        {
                            EndDrag();
                        }
                    }
                    m_TouchStartedOnInterface = false;
                    m_TouchState = TouchState.none;
                }
            }
        }

        // Count of stored touches still in progress; it stays at zero when processUnfinished is
        // true.
        m_UnfinishedTouchesCount = 0;
        if (!processUnfinished)
        {
            for (int i = 0; i < touches; i++)
            {
                if (m_aTouches[i].phase != TouchPhase.Canceled && m_aTouches[i].phase != TouchPhase.Ended)
                {
                    m_UnfinishedTouchesCount++;
                }
            }
        }
    }

    /// <summary>
    /// m_isDrag changes even with no subscribers. Drag start and drag end both report
    /// Input.mousePosition, for mouse and touch alike.
    /// </summary>
    private void BeginDrag()
    {
        m_isDrag = true;
        if (OnBeginDrag != null)
        {
            InvokeOnBeginDrag(Input.mousePosition);
        }
    }

    private void EndDrag()
    {
        m_isDrag = false;
        if (OnEndDrag != null)
        {
            InvokeOnEndDrag(Input.mousePosition);
        }
    }

    /// <summary>
    /// Any physics hit on a ray from the pointer through the interface camera, or else through the
    /// top HUD camera, counts as a press on UI. The ray is cast from Input.mousePosition in both
    /// input paths.
    /// </summary>
    public bool CheckRaycastInterface()
    {
        var interfaceCam = GUIManager.Instance.m_InterfaceCamera;
        if (interfaceCam == null)
        {
            // no interface camera (in some editor screens)
            return false;
        }
        // check whether message window active
        Ray r = interfaceCam.ScreenPointToRay(Input.mousePosition);
        RaycastHit a;
        if (Physics.Raycast(r, out a))
        {
            return true;
        }
        // check whether railways window active
        r = GUIManager.Instance.m_TopHudCamera.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(r, out a))
        {
            return true;
        }

        return false;
    }
}
