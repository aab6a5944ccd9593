/*
 * Mirrors a checkbox's state onto two sets of objects: those in m_ActiveGameObject show while it
 * is checked, and those in m_DeactiveGameObject show while it is unchecked. Start looks for the
 * checkbox on the same object if none is assigned, applies its starting state, then follows each
 * state change.
 */
using UnityEngine;

public class UICheckboxAssistance : MonoBehaviour
{
    public UICheckbox m_Checkbox;
    public GameObject[] m_ActiveGameObject;
    public GameObject[] m_DeactiveGameObject;

    private void Start()
    {
        if (m_Checkbox == null)
        {
            m_Checkbox = gameObject.GetComponent<UICheckbox>();
        }

        if (m_Checkbox != null)
        {
            m_Checkbox.OnStateChangeAction += HandleOnStateChangeAction;
            UpdateState(m_Checkbox.startsChecked);
        }
    }

    private void UpdateState(bool state)
    {
        if (m_ActiveGameObject!=null)
        {
            foreach(var go in m_ActiveGameObject)
            {
                go.SetActive(state);
            }
        }

        if (m_DeactiveGameObject != null)
        {
            foreach (var go in m_DeactiveGameObject)
            {
                go.SetActive(!state);
            }
        }
    }

    private void HandleOnStateChangeAction(UICheckbox arg1, bool state)
    {
        UpdateState(state);
    }
}
