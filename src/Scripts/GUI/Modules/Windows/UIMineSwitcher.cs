/*
 * Turns a long horizontal swipe into a request for the next mine. A press starts a drag total,
 * each drag adds to it, and the release fires OnNextMine when the horizontal total is more than
 * half the screen width, in either direction.
 */
using System;
using UnityEngine;

public class UIMineSwitcher : MonoBehaviour
{
    public event Action OnNextMine;

    bool m_DragStart;
    Vector2 m_DragDelta;

    void OnPress (bool isDown)
    {
        if (isDown)
        {
            // A repeated press is ignored while a drag is already being tracked.
            if (m_DragStart == false)
            {
                m_DragStart = true;
                m_DragDelta = Vector3.zero;
            }
        }
        else
        {
            if(m_DragStart == true)
            {
                m_DragStart = false;

                // For example, on a 1280-pixel-wide screen the swipe must move more than 640
                // pixels sideways; vertical movement is ignored.
                if (Mathf.Abs(m_DragDelta.x) > (Screen.width / 2.0f))
                {
                    if (OnNextMine != null)
                        OnNextMine();
                }
            }
        }
    }

    void OnDrag (Vector2 delta)
    {
        m_DragDelta += delta;
    }
}
