/*
 * Shows the scroll up and scroll down buttons, when assigned, only if the panel on this object can
 * move vertically, checked once at Start.
 */
using UnityEngine;

[RequireComponent(typeof(UIDraggablePanel))]
public class UIDraggablePanelScrollButtons : MonoBehaviour
{
    public GameObject m_ScrollUpButton;
    public GameObject m_ScrollDownButton;

    void Start()
    {
        var panel = GetComponent<UIDraggablePanel>();

        if (m_ScrollUpButton != null)
            m_ScrollUpButton.SetActive(panel.shouldMoveVertically);

        if (m_ScrollDownButton != null)
            m_ScrollDownButton.SetActive(panel.shouldMoveVertically);
    }
}
