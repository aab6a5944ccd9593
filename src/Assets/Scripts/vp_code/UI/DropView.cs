/*
 * Shows a collectible drop as a HUD icon that hops along an arc from its emit point, waits to be
 * clicked, hovered or auto-collected, then flies to a collection point and tells its Drop to
 * collect. Emit, Collect and their tween callbacks move a state machine forward only. LateUpdate
 * places the icon each frame from the current state and the tweened progress values in
 * m_AnimationData. During the emit phase, positions are planned in map camera world space and
 * carried through the screen into interface camera space every frame. The view destroys itself
 * when its Drop raises Collected or Discarded.
 */
using UnityEngine;
using System;
using DG.Tweening;

public class UIDropView : MonoBehaviour
{
    /// <summary>
    /// Peak height of the emit arc, in map world units along +y, reached when the altitude curve
    /// gives 1.
    /// </summary>
    private const float EMIT_ALTITUDE_DELTA = 80f;
    private const float EMIT_ANIMATION_DURATION = 0.65f;

    /// <summary>
    /// Collect flight speed in interface units per second: the tween lasts distance / 2048, so a
    /// 1024-unit flight takes 0.5 s.
    /// </summary>
    private const float COLLECT_ANIMATION_SPEED = 2048f;

    private const float AUTOCOLLECT_DELAY = 5f;

    [SerializeField]
    private UIBaseImage m_Image;

    private DropViewState m_State = DropViewState.Initial;

    private Vector2 m_StartPosition;

    private Vector2 m_DeltaPosition;

    private Vector2 m_DeltaAltitude;

    private Vector3 m_WorldPosition;

    private Camera m_MapCamera;

    private Camera m_InterfaceCamera;

    private float m_AutocollectCountdown;

    [SerializeField]
    private AnimationCurve m_EmitAltitudeAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

    private AnimationData m_AnimationData = new AnimationData();

    /// <summary>
    /// Tween targets. Each field runs from 0 to 1, and LateUpdate reads it as the fraction of the
    /// planned move done so far.
    /// </summary>
    private class AnimationData
    {
        public float m_DistanceAdvance;

        public float m_AltitudeAdvance;
    }

    public event Action<UIDropView> Collecting;

    public event Action<UIDropView> Destroying;

    public Drop Drop
    {
        get;
        set;
    }

    public DropViewState State
    {
        get
        {
            return m_State;
        }
        private set
        {
            m_State = value;
        }
    }

    /// <summary>
    /// The cameras cached here are used by every projection in LateUpdate and Collect.
    /// </summary>
    private void Start()
    {
        m_MapCamera = GameManager.Instance.MainCamera;

        m_InterfaceCamera = GUIManager.Instance.m_InterfaceCamera;

        DropManager.Instance.RegisterDropView(this);
    }

    private void OnDestroy()
    {
        // The view unregisters only while the manager still exists.
        if (DropManager.Instance != null)
        {
            DropManager.Instance.UnregisterDropView(this);
        }

        DOTween.Kill(m_AnimationData);
    }

    /// <summary>
    /// A Drop is accepted only before Emit, so it cannot change after its events are subscribed.
    /// </summary>
    public void Bind(Drop drop)
    {
        if (State == DropViewState.Initial)
        {
            Drop = drop;
        }
    }

    public void Emit(Vector2 startPosition, Vector2 deltaPosition, float animationDelay)
    {
        // Emit needs a bound Drop. A second call does nothing, because the state has already left
        // Initial.
        if (State == DropViewState.Initial && Drop != null)
        {
            State = DropViewState.Emiting;
            // The collider stays off while the icon is in flight, so clicks and hovers cannot
            // collect it mid-arc.
            GetComponent<Collider>().enabled = false;

            m_StartPosition = startPosition;
            m_DeltaPosition = deltaPosition;
            m_DeltaAltitude = new Vector2(0f, EMIT_ALTITUDE_DELTA);

            // A new instance restarts both progress values at 0.
            m_AnimationData = new AnimationData();
            // Worked example with the default curve: at half duration, distance is 0.5² = 0.25
            // under InQuad and altitude is 1, so the icon sits at start + 0.25·delta + (0, 80).
            DOTween.To(() => m_AnimationData.m_DistanceAdvance, (x) => m_AnimationData.m_DistanceAdvance = x, 1f, EMIT_ANIMATION_DURATION).SetDelay(animationDelay).SetEase(Ease.InQuad);
            DOTween.To(() => m_AnimationData.m_AltitudeAdvance, (x) => m_AnimationData.m_AltitudeAdvance = x, 1f, EMIT_ANIMATION_DURATION).SetDelay(animationDelay).SetEase(m_EmitAltitudeAnimationCurve).OnComplete(OnEmitAnimationCompleted);

            m_Image.TextureId = Drop.GetTextureId();

            // These subscriptions are removed in OnDropCollectedOrDiscarded, which also destroys
            // this view.
            Drop.Collected += OnDropCollectedOrDiscarded;
            Drop.Discarded += OnDropCollectedOrDiscarded;
        }
    }

    private void OnEmitAnimationCompleted()
    {
        if (State == DropViewState.Emiting)
        {
            State = DropViewState.WaitingForCollect;

            // The callback can run after the GameObject is destroyed, and Unity's overloaded null
            // check on this detects that.
            if (this != null && GetComponent<Collider>() != null)
            {
                GetComponent<Collider>().enabled = true;
            }

            // Auto-collect fires after 5 to 7 seconds, because Random.value lies in [0, 1].
            m_AutocollectCountdown = AUTOCOLLECT_DELAY + UnityEngine.Random.value * 2f;
        }
    }

    public void Collect()
    {
        if (State == DropViewState.WaitingForCollect)
        {
            State = DropViewState.Collecting;
            GetComponent<Collider>().enabled = false;

            {
                var popupInstance = UIDropPopup.Create();
                // The popup uses the emit end point before m_StartPosition and m_DeltaPosition are
                // overwritten below, so it appears where the icon landed.
                popupInstance.Emit(m_StartPosition + m_DeltaPosition, "+" + Drop.Amount + " " + LocMan.GetStr(Drop.GetLocalizationKey()));
            }

            // For an interface-space target, the flight is computed directly in the icon's own
            // space, from its current position to the GUI collection anchor, with no camera
            // conversion.
            if (!Drop.IsCollectPointInWorldSpace)
            {
                m_StartPosition = transform.position;
                m_DeltaPosition = GUIManager.Instance.GetDropCollectionPoint(Drop.GetCollectionPointId()).position - transform.position;
                m_DeltaAltitude = Quaternion.Euler(0f, 0f, 90f) * (m_DeltaPosition * 0.1f);

                m_AnimationData = new AnimationData();
                DOTween.To(() => m_AnimationData.m_DistanceAdvance, (x) => m_AnimationData.m_DistanceAdvance = x, 1f, m_DeltaPosition.magnitude / COLLECT_ANIMATION_SPEED).SetEase(Ease.InOutSine).OnComplete(OnCollectAnimationCompleted);
            }
            else
            {
                // For a world-space target, the icon position is carried into map world space
                // through the screen and tweened there for 1 s. LateUpdate projects it back each
                // frame, so the icon follows camera movement.
                var viewScreenPos = m_InterfaceCamera.WorldToScreenPoint(transform.position);
                m_WorldPosition = m_MapCamera.ScreenToWorldPoint(viewScreenPos);
                DOTween.To(() => m_WorldPosition, (x) => m_WorldPosition = x, Drop.CollectPointInWorldSpace, 1f).SetEase(Ease.InOutSine).OnComplete(OnCollectAnimationCompleted);
            }

            // This is raised at most once per view, after the flight has started, because Collect
            // only proceeds from WaitingForCollect.
            if (Collecting != null)
            {
                Collecting(this);
            }
        }
    }

    private void OnCollectAnimationCompleted()
    {
        if (State == DropViewState.Collecting)
        {
            // Leaving Collecting stops LateUpdate from moving the icon once the flight has ended.
            State = DropViewState.WaitingForEmit;

            Drop.Collect();
        }
    }

    private void OnDropCollectedOrDiscarded(Drop drop)
    {
        Drop.Collected -= OnDropCollectedOrDiscarded;
        Drop.Discarded -= OnDropCollectedOrDiscarded;
        // Unity defers Destroy to the end of the frame, so Destroying handlers still receive a
        // live object.
        Destroy(gameObject);

        if (Destroying != null)
        {
            Destroying(this);
        }
    }

    private void LateUpdate()
    {
        // The countdown pauses, but does not reset, while auto-collect is disabled.
        if (State == DropViewState.WaitingForCollect && DropManager.Instance.AutocollectEnabled)
        {
            m_AutocollectCountdown -= Time.deltaTime;
            if (m_AutocollectCountdown <= 0)
            {
                Collect();
            }
        }

        if (State == DropViewState.Emiting || State == DropViewState.WaitingForCollect)
        {
            // The emit position is start + delta·distance + (0, 80)·altitude in map world space.
            // It goes to the screen through the map camera and back into interface space, keeping
            // the icon's own z.
            var newWorldPosition = m_StartPosition + m_DeltaPosition * m_AnimationData.m_DistanceAdvance + m_DeltaAltitude * m_AnimationData.m_AltitudeAdvance;
            var newScreenPosition = m_MapCamera.WorldToScreenPoint(newWorldPosition);
            var newInterfacePosition = m_InterfaceCamera.ScreenToWorldPoint(newScreenPosition);
            var newTransformPosition = new Vector3(newInterfacePosition.x, newInterfacePosition.y, transform.position.z);
            transform.position = newTransformPosition;
        }
        else if (State == DropViewState.Collecting)
        {
            if (!Drop.IsCollectPointInWorldSpace)
            {
                // Altitude is not used here, so the collect flight is a straight line.
                var newWorldPosition = m_StartPosition + m_DeltaPosition * m_AnimationData.m_DistanceAdvance;
                var newTransformPosition = new Vector3(newWorldPosition.x, newWorldPosition.y, transform.position.z);
                transform.position = newTransformPosition;
            }
            else
            {
                var newScreenPosition = m_MapCamera.WorldToScreenPoint(m_WorldPosition);
                var newInterfacePosition = m_InterfaceCamera.ScreenToWorldPoint(newScreenPosition);
                newInterfacePosition.z = transform.position.z;
                transform.position = newInterfacePosition;
            }
        }
    }

    /// <summary>
    /// Collect ignores calls outside WaitingForCollect, but the sound still plays on every click.
    /// </summary>
    private void OnClick()
    {
        Collect();
        SoundManager.Instance.PlaySound("sfx_013");

    }

    /// <summary>
    /// Hovering collects the same way as a click, whatever the value of isOver.
    /// </summary>
    private void OnHover(bool isOver)
    {
        Collect();
        SoundManager.Instance.PlaySound("sfx_013");
    }

    /// <summary>
    /// Builds a view from the prefab, parented under the top HUD camera at its origin and scaled
    /// evenly by the ShieldScale option. Callers then need Bind before Emit.
    /// </summary>
    public static UIDropView Create()
    {
        GameObject viewPrefab = DynamicContentProvider.Load("Prefabs/GUI/DropView") as GameObject;
        GameObject viewGameObject = Instantiate(viewPrefab) as GameObject;
        viewGameObject.transform.parent = GUIManager.Instance.m_TopHudCamera.transform;
        viewGameObject.transform.localPosition = Vector3.zero;
        viewGameObject.transform.localScale = new Vector3(RunOptions.Container.ShieldScale.GetValue(), RunOptions.Container.ShieldScale.GetValue(), RunOptions.Container.ShieldScale.GetValue());
        return viewGameObject.GetComponent<UIDropView>();
    }
}
