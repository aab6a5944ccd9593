using System.Collections;
using UnityEngine;

/// A phase that points at an object (tutorial button, arrow and focus over it) and completes when the player clicks it;
/// the click is passed on to the object (ClickAction). Fails when the object does not show up in time.
public abstract class PhaseClick : TutorialPhase
{
    private const float FIND_TARGET_TIMEOUT = 5.0f;
    private const float FIND_TARGET_INTERVAL = 0.1f;

    private GameObject m_Target;
    private Coroutine m_FindCoroutine;

    protected override void OnStarted()
    {
        InitAction();
        m_FindCoroutine = TutorialManager.Instance.StartCoroutine(FindTargetCoroutine());
    }

    protected override void OnCompleted()
    {
        if (m_FindCoroutine != null)
        {
            TutorialManager.Instance.StopCoroutine(m_FindCoroutine);
            m_FindCoroutine = null;
        }
        GUIManager gui = GUIManager.Instance;
        gui.TutorialButton.ButtonClicked -= OnTutorialButtonClicked;
        gui.TutorialButton.Hide(this);
        gui.TutorialArrow.Hide(this);
        gui.TutorialFocus.Hide();
        CompleteAction();
    }

    private IEnumerator FindTargetCoroutine()
    {
        float timeout = Time.time + FIND_TARGET_TIMEOUT;
        GameObject target = FindTarget();
        Camera camera = FindCamera();
        while ((target == null || camera == null) && Time.time < timeout)
        {
            yield return new WaitForSeconds(FIND_TARGET_INTERVAL);
            target = FindTarget();
            camera = FindCamera();
        }
        m_FindCoroutine = null;
        if (target == null || camera == null)
        {
            Debug.LogWarning(GetType().Name + ": tutorial target not found");
            Complete(false);
            yield break;
        }
        m_Target = target;
        GUIManager gui = GUIManager.Instance;
        gui.TutorialButton.ButtonClicked += OnTutorialButtonClicked;
        gui.TutorialButton.Show(target.transform, camera, GetButtonSize(), this);
        gui.TutorialArrow.Show(target.transform, camera, this, GetArrowStyle(), GetArrowViewportOffset());
        gui.TutorialFocus.Show(target.transform, camera, GetFocusSize(), GetFocusViewportOffset());
        StartAction();
    }

    private void OnTutorialButtonClicked(object userdata)
    {
        if (userdata == this)
        {
            ClickAction();
            Complete(true);
        }
    }

    protected abstract GameObject FindTarget();

    protected abstract Camera FindCamera();

    /// The object the message is about (the target unless a phase says otherwise).
    protected virtual GameObject FindMessageTarget()
    {
        return FindTarget();
    }

    protected virtual void InitAction()
    {
    }

    protected virtual void StartAction()
    {
    }

    /// Passes the click on to the target and what it holds (a map object's shield sits under its shield position), as NGUI does.
    protected virtual void ClickAction()
    {
        if (m_Target != null)
        {
            foreach (Transform t in m_Target.GetComponentsInChildren<Transform>())
            {
                t.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    protected virtual void CompleteAction()
    {
    }

    protected virtual TutorialArrowStyle GetArrowStyle()
    {
        return TutorialArrowStyle.Down;
    }

    protected virtual float GetButtonSize()
    {
        return 0.05f;
    }

    protected virtual float GetFocusSize()
    {
        return 0.05f;
    }

    protected virtual Vector2 GetArrowViewportOffset()
    {
        return Vector2.zero;
    }

    protected virtual Vector2 GetFocusViewportOffset()
    {
        return Vector2.zero;
    }
}
