/*
 * Places UI pointers that follow anchors in another camera's view and removes them on a timer or
 * whenever a window is created or the last window is destroyed. ShowPointer creates a pointer
 * object and its tracker. LateUpdate updates every tracker each frame. HidePointer,
 * HideSelectedPointer and RemoveAllPointers raise the tracker's events, destroy its object and
 * remove it from the list. Expired timed pointers are hidden through
 * GUIManager.Instance.m_Pointer, keyed by their context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIHighlightPointer : MonoBehaviour {
  #region オーバーライド
  public void Start() {
    var windowsManager = WindowsManager.Instance;
    if (windowsManager != null) {
      // Opening any window clears all pointers.
      windowsManager.OnWindowCreating += HandleOnWindowOpen;
      windowsManager.OnLastWindowDestroy += HandleOnLastWindowClosed;
    }
  }

  public void OnDestroy() {
    var windowsManager = WindowsManager.Instance;
    if (windowsManager != null) {
      windowsManager.OnWindowCreating -= HandleOnWindowOpen;
      windowsManager.OnLastWindowDestroy -= HandleOnLastWindowClosed;
    }
  }

  private void HandleOnLastWindowClosed(UIBaseWindow window) {
    RemoveAllPointers();
  }

  private void HandleOnWindowOpen(UIBaseWindow window) {
    RemoveAllPointers();
  }
  #endregion

  /// <summary>
  /// A pointer that counts its lifetime down every frame and asks to be hidden once the count falls
  /// below zero.
  /// </summary>
  private class AutoRemovablePointer : Pointer {
    public float m_LifetimeThreshold = 0.0f;

    public override void Update() {
      base.Update();

      // For example, a 5 s lifetime is hidden on the first frame after 5 s. A lifetime of 0 goes
      // negative on the first update.
      m_LifetimeThreshold -= Time.deltaTime;
      if (m_LifetimeThreshold < 0.0f) {
        GUIManager.Instance.m_Pointer.HidePointer(m_Context);
      }
    }
  }

  /// <summary>
  /// Tracks one pointer object and moves it onto the screen spot of its anchor. OnRemoved fires
  /// when it is removed early, and OnTimeEnd fires when it expires.
  /// </summary>
  public class Pointer {
    public object m_Context;

    public Transform m_Anchor;
    public Vector3 m_AnchorOffset;
    public Camera m_SourceCamera;
    public Camera m_DestinationCamera;

    public Transform m_PointerTransform;

    private Vector3 m_CachedDestPoint = Vector3.zero;

    public event Action OnRemoved;
    public event Action OnTimeEnd;

    public void Remove() {
      if (OnRemoved != null) {
        OnRemoved();
      }
    }

    public void TimeEnd() {
      if (OnTimeEnd != null) {
        OnTimeEnd();
      }
    }

    public virtual void Update() {
      // Without a source camera no position can be worked out, so the pointer hides itself.
      if (m_SourceCamera == null) {
        GUIManager.Instance.m_Pointer.HideSelectedPointer(this);
        return;
      }

      // With no anchor, the offset on its own is treated as the world point.
      var anchorPoint = m_Anchor != null ? m_Anchor.position + m_AnchorOffset : m_AnchorOffset;
      // Projects the world point into screen space with the source camera, then back into the
      // world of the destination camera. The z value is zeroed so the pointer lies flat on the UI
      // plane.
      var sourcePoint = m_SourceCamera.WorldToScreenPoint(anchorPoint);
      var destPoint = m_DestinationCamera.ScreenToWorldPoint(sourcePoint);
      destPoint.z = 0.0f;

      // The transform is written only when the target point has moved.
      if (m_CachedDestPoint != destPoint) {
        m_PointerTransform.position = destPoint;
        m_CachedDestPoint = destPoint;
      }
    }
  }

  public const float DEFAULT_DISPLAY_DURATION = 5f;

  public event Action OnRemoveAllPointers;

  #region Internal
  [SerializeField]
  private Camera m_Camera;

  [SerializeField]
  private GameObject m_PointerObject;
  #endregion

  /// <summary>
  /// Every active pointer tracker, in creation order.
  /// </summary>
  private List<Pointer> m_Pointers = new List<Pointer>();

  /// <summary>
  /// Each call makes a new pointer object under this transform. The context is the key that
  /// HidePointer later looks up.
  /// </summary>
  public Pointer ShowPointer(Transform anchor, Vector3 anchorOffset, Camera sourceCamera, object context, float lifeTime = DEFAULT_DISPLAY_DURATION) {
    var pointer = Instantiate(m_PointerObject) as GameObject;

    pointer.transform.parent = transform;
    pointer.transform.localScale = Vector3.one;
    pointer.SetActive(true);

    var newPointer = new AutoRemovablePointer();
    newPointer.m_Context = context;
    newPointer.m_Anchor = anchor;
    newPointer.m_AnchorOffset = anchorOffset;
    newPointer.m_SourceCamera = sourceCamera;
    newPointer.m_DestinationCamera = m_Camera;
    newPointer.m_PointerTransform = pointer.transform;
    newPointer.m_LifetimeThreshold = lifeTime;
    m_Pointers.Add(newPointer);

    return newPointer;
  }

  public void HidePointer(object context) {
    // The two objects are compared by reference, so only the same context object matches. The
    // first match is the one removed.
    var pointer = m_Pointers.FirstOrDefault(p => p.m_Context == context);
    if (pointer != null) {
      var autoRemovablePointer = pointer as AutoRemovablePointer;
      // A timed pointer whose lifetime has run out raises OnTimeEnd. Any other hide raises
      // OnRemoved.
      if (autoRemovablePointer != null && autoRemovablePointer.m_LifetimeThreshold <= 0) {
        pointer.TimeEnd();
      }
      else {
        pointer.Remove();
      }
      Destroy(pointer.m_PointerTransform.gameObject);
      m_Pointers.Remove(pointer);
    }
  }

  /// <summary>
  /// Raises OnRemoveAllPointers before clearing, then removes every pointer.
  /// </summary>
  public void RemoveAllGuide() {
    if (OnRemoveAllPointers != null) {
      OnRemoveAllPointers();
    }
    RemoveAllPointers();
  }

  public void RemoveAllPointers() {
    // Removes from the front until the list is empty. Every pointer raises OnRemoved, including
    // expired ones.
    while (m_Pointers.Count() > 0) {
      m_Pointers[0].Remove();
      Destroy(m_Pointers[0].m_PointerTransform.gameObject);
      m_Pointers.RemoveAt(0);
    }
  }

  /// <summary>
  /// Works for pointers that are not in the list or whose object is already gone.
  /// </summary>
  public void HideSelectedPointer(Pointer pointer) {
    pointer.Remove();
    if (pointer.m_PointerTransform != null) {
      Destroy(pointer.m_PointerTransform.gameObject);
    }
    if (m_Pointers.Contains(pointer)) {
      m_Pointers.Remove(pointer);
    }
  }

  /// <summary>
  /// Pointers are moved in LateUpdate, so they follow anchors after those anchors have moved this
  /// frame.
  /// </summary>
  void LateUpdate() {
    for (var i = 0; i < m_Pointers.Count; i++) {
      if (m_Pointers[i] != null) {
        m_Pointers[i].Update();
      }
    }
  }
}
