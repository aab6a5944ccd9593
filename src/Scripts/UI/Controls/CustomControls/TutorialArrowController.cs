/*
 * Pools tutorial arrows copied from a prefab. Show takes an arrow from the inactive stack, or
 * makes one if the stack is empty, points it at a target seen through a camera and marks it
 * active. The two Hide overloads clear an arrow's tracking data and push it back onto the stack
 * for reuse. This class itself never destroys an arrow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Контроллер для работы со стрелками в туториале. Обеспечивает по необходимости реинстанцентизацию префаба стрелки
/// и её контроль
/// </summary>
public class TutorialArrowController : MonoBehaviour
{
    [SerializeField] private UITutorialArrow m_ArrowPrefab;
    private Stack<UITutorialArrow> m_InactiveArrows = new Stack<UITutorialArrow>();
    private List<UITutorialArrow> m_ActiveArrows = new List<UITutorialArrow>();

    public void Show(Transform trackingTarget, Camera trackingCamera, object userdata, TutorialArrowStyle arrowStyle = TutorialArrowStyle.Down, Vector2 viewportOffset = default(Vector2))
    {
        // Style None shows nothing, so no arrow is registered, and a later Hide(userdata) finds
        // nothing to hide.
        if (arrowStyle != TutorialArrowStyle.None)
        {
            if (m_InactiveArrows.Count <= 0)
            {
                m_InactiveArrows.Push(CreateArrow());
            }
            UITutorialArrow arrow = m_InactiveArrows.Pop();
            arrow.TrackingObject = trackingTarget;
            arrow.TrackingCamera = trackingCamera;
            arrow.Userdata = userdata;
            arrow.Style = arrowStyle;
            arrow.ViewportOffset = viewportOffset;
            arrow.gameObject.SetActive(true);
            m_ActiveArrows.Add(arrow);
        }
    }

    public void Show(Transform trackingTarget, Camera trackingCamera)
    {
        Show(trackingTarget, trackingCamera, null, TutorialArrowStyle.Down, default(Vector2));
    }

    public void Hide()
    {
        foreach (UITutorialArrow arrow in m_ActiveArrows)
        {
            arrow.TrackingObject = null;
            arrow.TrackingCamera = null;
            arrow.Userdata = null;
            arrow.gameObject.SetActive(false);
            m_InactiveArrows.Push(arrow);
        }
        m_ActiveArrows.Clear();
    }

    public void Hide(object userdata)
    {
        // Userdata is matched by reference, because == on object compares references. A boxed
        // value type passed again will not match, and null matches the first arrow shown without
        // userdata.
        UITutorialArrow arrow = m_ActiveArrows.FirstOrDefault(a => a.Userdata == userdata);
        if (arrow != null)
        {
            arrow.TrackingObject = null;
            arrow.TrackingCamera = null;
            arrow.Userdata = null;
            arrow.gameObject.SetActive(false);
            m_ActiveArrows.Remove(arrow);
            m_InactiveArrows.Push(arrow);
        }
    }

    private UITutorialArrow CreateArrow()
    {
        GameObject arrowGo = GameObject.Instantiate(m_ArrowPrefab.gameObject) as GameObject;
        // The copy is parented to this controller at its local origin with unit scale.
        arrowGo.transform.parent = transform;
        arrowGo.transform.localPosition = Vector3.zero;
        arrowGo.transform.localScale = Vector3.one;
        return arrowGo.GetComponent<UITutorialArrow>();
    }

}
