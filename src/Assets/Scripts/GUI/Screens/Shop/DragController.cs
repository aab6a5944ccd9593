using System;
using UnityEngine;

/// <summary>
/// Листание перетаскиванием: сдвиг дальше порога вправо или влево сообщает о перелистывании.
/// </summary>
public class DragController : MonoBehaviour
{
    public float m_Threshold = 50f;

    private float m_DragDistance;

    public event Action OnMoveRight;
    public event Action OnMoveLeft;

    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            m_DragDistance = 0f;
        }
        else if (m_DragDistance <= -m_Threshold && OnMoveRight != null)
        {
            OnMoveRight();
        }
        else if (m_DragDistance >= m_Threshold && OnMoveLeft != null)
        {
            OnMoveLeft();
        }
    }

    private void OnDrag(Vector2 delta)
    {
        m_DragDistance += delta.x;
    }
}
